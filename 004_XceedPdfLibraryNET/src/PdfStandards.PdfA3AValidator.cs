/*
 * Validates PDF/A-3A by running the PDF/A-3U checks, then the tagged-structure checks, unless
 * validation is part of a save.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA3AValidator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfA3UValidator.Validate(context);
            if (context.IsSaveValidation)
                return;

            PdfATaggedPdfValidator.Validate(context);
        }
    }
}
