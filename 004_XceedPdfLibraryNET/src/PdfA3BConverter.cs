/*
 * Reuses the PDF/A-2b preparation. Then, when repairs are allowed, it overrides the removal of
 * embedded files so they are kept and normalized instead.
 */
namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA3BConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      var conversionResult = PdfA2BConverter.PrepareForConversion(document, saveOptions);

      if (saveOptions.AllowStandardConversionRepairs())
      {
        saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles = false;
        saveOptions.PdfWriteCleanupOptions.NormalizeEmbeddedFiles = true;
      }

      return conversionResult;
    }
  }
}
