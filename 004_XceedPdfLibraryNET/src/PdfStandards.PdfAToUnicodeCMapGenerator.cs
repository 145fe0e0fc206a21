/*
 * Builds text-to-Unicode maps for fonts that have none, using the character codes that the
 * validation context recorded as used by each font. Each font is first resolved to its effective
 * font through the save options. That font is asked for the Unicode text of every used code, and
 * the resulting mappings are attached as a new map under a fresh indirect object reference. A code
 * that yields no text is reported as an error in the returned result, not thrown.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfAToUnicodeCMapGenerator
    {
        internal static PdfStandardValidationResult PrepareMissingToUnicodeCMapsForConversion(
            PdfDocument document,
            SaveOptions saveOptions,
            PdfStandardValidationContext validationContext)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            if (saveOptions == null)
                throw new ArgumentNullException("saveOptions");

            if (validationContext == null)
                throw new ArgumentNullException("validationContext");

            var result = new PdfStandardValidationResult();
            // Generation runs only during save validation with the cleanup option turned on; in
            // every other case an empty result with no errors is returned.
            if (!validationContext.IsSaveValidation)
                return result;

            if (!saveOptions.PdfWriteCleanupOptions.GenerateMissingToUnicodeMaps)
                return result;

            foreach (KeyValuePair<Font, ISet<int>> pair in validationContext.UsedCharacterCodesByFont)
            {
                Font effectiveFont = saveOptions.GetEffectiveFont(pair.Key);
                // Fonts that already carry a map, or cannot write a generated one, are skipped, so
                // an existing map is never replaced here.
                if (effectiveFont == null
                    || effectiveFont.ToUnicodeCMap != null
                    || !effectiveFont.CanWriteGeneratedToUnicodeCMap)
                    continue;

                var mappings = new Dictionary<int, string>();
                foreach (int characterCode in pair.Value)
                {
                    string unicodeText;
                    if (!effectiveFont.TryGetUnicode(characterCode, out unicodeText) || string.IsNullOrEmpty(unicodeText))
                    {
                        result.AddError(string.Format(
                            "PDF/A conversion cannot generate a Unicode mapping for character code {0} in font '{1}'.",
                            characterCode,
                            effectiveFont.Name));
                        continue;
                    }

                    mappings[characterCode] = unicodeText;
                }

                // A partial map is still attached; for example, used codes {65, 66} with only 65
                // resolvable give a one-entry map plus one error, while a font with no resolvable
                // code gets no map.
                if (mappings.Count > 0)
                {
                    effectiveFont.ToUnicodeCMap = new ToUnicodeCMap(
                        document.GetNewIndirectObjectReference(),
                        mappings,
                        effectiveFont.ToUnicodeSourceCodeByteLength);
                    effectiveFont.IsDirty = true;
                }
            }

            return result;
        }
    }
}
