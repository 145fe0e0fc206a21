/*
 * Validates PDF/A-3U as every PDF/A-3B check followed by a check that used text maps to Unicode.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA3UValidator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfA3BValidator.Validate(context);
            PdfAFontValidator.ValidateUnicodeTextMappings(context);
        }
    }
}
