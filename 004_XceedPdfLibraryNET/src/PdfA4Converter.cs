/*
 * Prepares PDF/A-4 conversion with the PDF/A-2u steps, so embedded files are removed.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA4Converter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      return PdfA2UConverter.PrepareForConversion(document, saveOptions);
    }
  }
}
