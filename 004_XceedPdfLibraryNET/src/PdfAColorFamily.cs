/*
 * PDF/A color families, with None as the zero default.
 */
namespace Xceed.PdfLibrary.NET
{
  // This is the PDF/A color family supported by this implementation.
  internal enum PdfAColorFamily
  {
    None,
    Gray,
    Rgb,
    Cmyk
  }
}
