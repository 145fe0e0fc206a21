/*
 * Prepares PDF/A-3a conversion by running exactly the PDF/A-3u preparation.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA3AConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      return PdfA3UConverter.PrepareForConversion(document, saveOptions);
    }
  }
}
