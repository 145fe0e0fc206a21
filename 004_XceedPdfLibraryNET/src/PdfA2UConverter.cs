/*
 * Adds ToUnicode map generation on top of the PDF/A-2b preparation. The base call comes first, so
 * its null check on saveOptions throws before this method reads saveOptions.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA2UConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      var conversionResult = PdfA2BConverter.PrepareForConversion(document, saveOptions);

      if (saveOptions.AllowStandardConversionRepairs())
        saveOptions.PdfWriteCleanupOptions.GenerateMissingToUnicodeMaps = true;

      return conversionResult;
    }
  }
}
