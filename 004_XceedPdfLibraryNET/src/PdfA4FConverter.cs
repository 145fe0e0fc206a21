/*
 * Prepares PDF/A-4f conversion with the PDF/A-3u steps, so embedded files are kept and normalized.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA4FConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      return PdfA3UConverter.PrepareForConversion(document, saveOptions);
    }
  }
}
