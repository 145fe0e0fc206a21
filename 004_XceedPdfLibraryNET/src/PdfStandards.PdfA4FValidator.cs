/*
 * Validates PDF/A-4F by requiring PDF version 2.0, running the PDF/A-3U checks, and then requiring
 * at least one embedded file. A document counts as having one if its attachment list is non-empty
 * or its catalog's /Names dictionary has an /EmbeddedFiles entry.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfA4FValidator
    {
        internal static void Validate(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            PdfA4Validator.ValidatePdfVersion(context, 2.0);
            PdfA3UValidator.Validate(context);

            if (!HasEmbeddedFiles(context))
                context.AddError("PDF/A-4F requires at least one embedded file.");
        }

        private static bool HasEmbeddedFiles(PdfStandardValidationContext context)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            if (context.Document.Attachments.Any())
                return true;

            IToken namesToken;
            // A /Names entry that is not a direct dictionary, such as an indirect reference, is
            // not followed and counts as no embedded files.
            if (context.Document.Catalog.RootDictionary.TryGetValue(NameToken.Names, out namesToken)
                && namesToken is DictionaryToken namesDictionary)
            {
                return namesDictionary.Data.ContainsKey(NameToken.EmbeddedFiles);
            }

            return false;
        }
    }
}
