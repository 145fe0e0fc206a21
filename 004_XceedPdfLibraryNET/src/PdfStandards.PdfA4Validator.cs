/*
 * Validates PDF/A-4 by checking that the document uses PDF version 2.0 and then running the
 * PDF/A-2U checks.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA4Validator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            ValidatePdfVersion(context, 2.0);
            PdfA2UValidator.Validate(context);
        }

        internal static void ValidatePdfVersion(PdfStandardValidationContext context, double expectedVersion)
        {
            // Versions are doubles, so they are compared with a 0.0001 tolerance; 2.0 passes,
            // while 1.7 adds an error.
            if (Math.Abs(context.PdfVersion - expectedVersion) > 0.0001)
            {
                context.AddError(string.Format(
                    "PDF/A-4 documents must use PDF version {0:0.0}, but the document uses PDF {1:0.0}.",
                    expectedVersion,
                    context.PdfVersion));
            }
        }
    }
}
