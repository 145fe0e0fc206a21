/*
 * Prepares PDF/A-2a conversion by running exactly the PDF/A-2u preparation.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA2AConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      return PdfA2UConverter.PrepareForConversion(document, saveOptions);
    }
  }
}
