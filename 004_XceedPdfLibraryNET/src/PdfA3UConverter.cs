/*
 * Adds ToUnicode map generation after the PDF/A-3b preparation, which keeps and normalizes
 * embedded files rather than removing them.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA3UConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      var conversionResult = PdfA3BConverter.PrepareForConversion(document, saveOptions);

      if (saveOptions.AllowStandardConversionRepairs())
        saveOptions.PdfWriteCleanupOptions.GenerateMissingToUnicodeMaps = true;

      return conversionResult;
    }
  }
}
