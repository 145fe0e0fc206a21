/*
 * Converts bytes to hex text and turns strings into font character codes for PDF output. Encode
 * accepts any text for an editable font. For a read-only font, which only holds glyphs already
 * used, every character must map to a Unicode value the font knows. ResolveFontForText and
 * ResolveFontForCharacter run the same check against a primary font and then a fallback font. They
 * pick the first that can encode the input and throw when neither can, with the check itself kept
 * in CharacterCanBeEncoded and TextCanBeEncoded.
 */
using System;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal static class StringHelper
    {
        internal static string ToHexString(this byte[] source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // BitConverter yields uppercase pairs joined by dashes, e.g. {0x0A, 0xFF} gives
            // "0A-FF", so removing the dashes leaves "0AFF"; an empty array gives an empty string.
            return BitConverter.ToString(source).Replace("-", string.Empty);
        }

        internal static FontCharacterCodes Encode(this string source, Font font)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            if (font == null)
                throw new ArgumentNullException("font");

            // A read-only font can only map characters it already has, so each one is looked up
            // first and the text is rejected on the first miss, before any bytes are produced.
            if (font.IsReadOnly)
            {
                int[] unicodes = new int[source.Length];
                int unicodeIndex = 0;
                // Each UTF-16 code unit is looked up on its own, so a character outside the Basic
                // Multilingual Plane is checked as two separate surrogates.
                foreach (char c in source)
                {
                    int unicode;
                    if (!font.TryGetUnicode(c.ToString(), out unicode))
                        throw new InvalidOperationException(String.Format("Font '{0}' in this PdfDocument is readonly and contains only the used glyphs. It can't be used to add new text with new glyphs like '{1}'. Please use a new Font.", font.Name, c));
                    unicodes[unicodeIndex++] = unicode;
                }
                return new FontCharacterCodes(font.GetBytesFromUnicodes(unicodes), false);
            }
            else
            {
                return new FontCharacterCodes(font.GetBytesFromString(source), false);
            }
        }

        internal static Font ResolveFontForText(string text, Font primaryFont, Font fallbackFont)
        {
            // The primary font wins whenever it can encode the whole text; for null or empty text
            // that check succeeds at once, so the primary font is returned as is.
            if (TextCanBeEncoded(text, primaryFont))
                return primaryFont;
            else if (fallbackFont != null && TextCanBeEncoded(text, fallbackFont))
                return fallbackFont;

            throw new InvalidOperationException("Font '" + primaryFont.Name + "' in this PdfDocument is readonly and contains only the used glyphs. It can't be used to add new text like " + text + " with new glyphs. Please use a new Font or a TextEditOption.FallbackFont containing all the glyphs.");
        }

        internal static Font ResolveFontForCharacter(char character, Font primaryFont, Font fallbackFont)
        {
            // A null fallback needs no guard here because CharacterCanBeEncoded returns false for
            // a null font.
            if (CharacterCanBeEncoded(character, primaryFont))
                return primaryFont;
            else if (CharacterCanBeEncoded(character, fallbackFont))
                return fallbackFont;

            throw new InvalidOperationException(String.Format("Font '{0}' in this PdfDocument is readonly and contains only the used glyphs. It can't be used to add new character like {1}. Please use a new Font or a TextEditOption.FallbackFont containing all the glyphs.", primaryFont.Name, character));
        }

        static bool CharacterCanBeEncoded(char character, Font font)
        {
            if (font == null)
                return false;

            // An editable font is treated as able to encode any character, so no lookup is made.
            if (!font.IsReadOnly)
                return true;

            int unicode;
            return font.TryGetUnicode(character.ToString(), out unicode);
        }

        static bool TextCanBeEncoded(string text, Font font)
        {
            if (String.IsNullOrEmpty(text))
                return true;

            if (font == null)
                return false;

            if (!font.IsReadOnly)
                return true;

            foreach (char c in text)
            {
                int unicode;
                if (!font.TryGetUnicode(c.ToString(), out unicode))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// ISO-8859-1 maps each character from 0 to 255 to a single byte of the same value; one
        /// instance is shared by all callers.
        /// </summary>
        internal static readonly Encoding Iso88591 = Encoding.GetEncoding("ISO-8859-1");
    }
}
