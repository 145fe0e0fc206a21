/*
 * Validates PDF/A-2B as a fixed sequence of shared checks: encryption, an indirect-object scan, a
 * ban on embedded files, annotation appearances, content, Unicode map preparation, fonts and
 * dynamic behavior. The embedded-file references collected by the object scan feed the
 * embedded-file ban.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA2BValidator
    {
        private const PdfAContentValidationRules ContentRules =
            PdfAContentValidationRules.ColorSpaces
            | PdfAContentValidationRules.NoExternalRenderingDependencies
            | PdfAContentValidationRules.AllowedTransparency
            | PdfAContentValidationRules.NoDeviceDependentRendering
            | PdfAContentValidationRules.NoMissingRenderingResources;

        private const PdfAObjectValidationRules ObjectRules =
            PdfAObjectValidationRules.NoLzwDecode
            | PdfAObjectValidationRules.EmbeddedFileSpecifications;

        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfACommonValidator.ValidateNoEncryption(context);
            var objectRules = ObjectRules;
            // When cleanup is set to remove embedded files, the file-specification rule is cleared
            // from the object scan's rules, so those specifications are not collected or checked.
            if (context.SaveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles)
                objectRules &= ~PdfAObjectValidationRules.EmbeddedFileSpecifications;

            ISet<IndirectObjectReference> embeddedReferences = PdfACommonValidator.ValidateIndirectObjects(context, objectRules);
            PdfACommonValidator.ValidateNoEmbeddedFiles(
                context,
                embeddedReferences,
                "PDF/A output with embedded files is not supported by this profile.");
            PdfACommonValidator.ValidateAnnotationAppearanceStreams(context);
            PdfACommonValidator.ValidateContent(context, ContentRules);
            // Runs before ValidateFonts, so the font checks see any maps attached here.
            PdfACommonValidator.PrepareMissingToUnicodeCMapsForConversion(context);
            PdfACommonValidator.ValidateFonts(context);
            PdfACommonValidator.ValidateNoDynamicBehavior(context);
        }
    }
}
