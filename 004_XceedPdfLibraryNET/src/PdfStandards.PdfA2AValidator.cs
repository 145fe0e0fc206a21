/*
 * Validates PDF/A-2A by running the full PDF/A-2U checks, then the tagged-structure checks, which
 * are skipped during save validation.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA2AValidator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfA2UValidator.Validate(context);
            if (context.IsSaveValidation)
                return;

            PdfATaggedPdfValidator.Validate(context);
        }
    }
}
