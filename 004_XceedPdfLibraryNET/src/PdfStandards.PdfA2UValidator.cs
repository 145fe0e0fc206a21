/*
 * Validates PDF/A-2U as every PDF/A-2B check followed by a check that used text maps to Unicode.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA2UValidator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfA2BValidator.Validate(context);
            PdfAFontValidator.ValidateUnicodeTextMappings(context);
        }
    }
}
