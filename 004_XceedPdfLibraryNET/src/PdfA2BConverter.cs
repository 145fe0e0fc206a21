/*
 * Turns on the save-time cleanup flags for PDF/A-2b output and resolves font substitution,
 * returning its errors in a new validation result. When standard-conversion repairs are not
 * allowed, nothing is changed and an empty result comes back. The other PDF/A converters call this
 * first and adjust flags after it returns, so these settings act as defaults they may override.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfA2BConverter
  {
    internal static PdfStandardValidationResult PrepareForConversion(PdfDocument document, SaveOptions saveOptions)
    {
      if (saveOptions == null)
        throw new ArgumentNullException("saveOptions");

      var conversionResult = new PdfStandardValidationResult();
      if (!saveOptions.AllowStandardConversionRepairs())
        return conversionResult;

      saveOptions.PdfWriteCleanupOptions.RemoveExistingEncryption = true;
      saveOptions.PdfWriteCleanupOptions.ConvertLzwDecodeToFlateDecode = true;
      saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles = true;
      saveOptions.PdfWriteCleanupOptions.NormalizeAnnotations = true;
      saveOptions.PdfWriteCleanupOptions.GenerateMissingAnnotationAppearances = true;
      saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior = true;
      saveOptions.PdfWriteCleanupOptions.NormalizeRendering = true;
      saveOptions.PdfWriteCleanupOptions.RemoveDeviceDependentRendering = true;
      saveOptions.PdfWriteCleanupOptions.RemoveUnsupportedRenderingResources = true;
      saveOptions.PdfWriteCleanupOptions.RemoveExternalRenderingDependencies = true;
      saveOptions.PdfWriteCleanupOptions.NormalizeColorSpaces = true;
      saveOptions.PdfWriteCleanupOptions.RemoveUnusedFontResources = true;
      saveOptions.FontSubstitutionResult = PdfAFontSubstituter.CreateSubstitutionResult(document, saveOptions);

      // Each font substitution error is copied into the result returned to the caller.
      foreach (string error in saveOptions.FontSubstitutionResult.Errors)
      {
        conversionResult.AddError(error);
      }

      return conversionResult;
    }
  }
}
