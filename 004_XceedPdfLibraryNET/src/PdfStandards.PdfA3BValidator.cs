/*
 * Validates PDF/A-3B by running shared checks in order: encryption, an indirect-object scan that
 * collects embedded file specifications, associated-file linking, annotation appearances, content,
 * Unicode map preparation, fonts and dynamic behavior. Unlike the PDF/A-2B sequence, embedded
 * files are not banned; the scan's references go to the associated-file check instead.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA3BValidator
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
            ISet<IndirectObjectReference> embeddedReferences = PdfACommonValidator.ValidateIndirectObjects(
                context,
                PdfAObjectValidationRules.NoLzwDecode | PdfAObjectValidationRules.EmbeddedFileSpecifications);
            // Must follow the object scan, because the set it returns is the list of embedded
            // specifications that the associated-file check requires to be linked.
            PdfACommonValidator.ValidateAssociatedFiles(context, embeddedReferences);
            PdfACommonValidator.ValidateAnnotationAppearanceStreams(context);
            PdfACommonValidator.ValidateContent(context, ContentRules);
            PdfACommonValidator.PrepareMissingToUnicodeCMapsForConversion(context);
            PdfACommonValidator.ValidateFonts(context);
            PdfACommonValidator.ValidateNoDynamicBehavior(context);
        }
    }
}
