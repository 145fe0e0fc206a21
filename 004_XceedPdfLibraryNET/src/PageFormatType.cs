/*
 * Named paper sizes, plus Custom for any other size.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum PageFormatType
  {
    A4,
    Letter,
    Legal,
    A3,
    A5,
    Tabloid,
    A6,
    Executive,
    B5,
    A2,
    Custom
  }
}
