/*
 * Describes one edit to existing text as a replace, a remove or a restyle, and can only be built
 * through its three factory methods. Editing code asks whether the edit needs content write
 * access, then which string and style to write. Replace and remove write the request's text; a
 * restyle writes the original text. The style written is the request's own, or the caller's
 * default when it has none.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class TextEditRequest
    {
        private TextEditRequest(TextEditOperation operation, string replacementText, TextStyle textStyle)
        {
            Operation = operation;
            ReplacementText = replacementText;
            TextStyle = textStyle;
        }

        /// <summary>
        /// A restyle keeps the characters, so it is the only operation reported as not needing
        /// write access.
        /// </summary>
        internal bool RequiresContentWriteAccess => Operation == TextEditOperation.Replace || Operation == TextEditOperation.Remove;
        private TextEditOperation Operation { get; }
        private string ReplacementText { get; }
        private TextStyle TextStyle { get; }

        internal static TextEditRequest Replace(string replacementText, TextStyle replacementTextStyle = null)
        {
            if (replacementText == null)
                throw new ArgumentNullException(nameof(replacementText));

            return new TextEditRequest(TextEditOperation.Replace, replacementText, replacementTextStyle);
        }

        internal static TextEditRequest Remove()
        {
            // Removal is expressed as a replacement by an empty string that has no style of its
            // own.
            return new TextEditRequest(TextEditOperation.Remove, string.Empty, null);
        }

        internal static TextEditRequest UpdateStyle(TextStyle updatedTextStyle)
        {
            if (updatedTextStyle == null)
                throw new ArgumentNullException(nameof(updatedTextStyle));

            return new TextEditRequest(TextEditOperation.UpdateStyle, null, updatedTextStyle);
        }

        internal string GetTextToWrite(string originalText, bool isRTL)
        {
            if (originalText == null)
                throw new ArgumentNullException(nameof(originalText));

            switch (Operation)
            {
                case TextEditOperation.Replace:
                case TextEditOperation.Remove:
                    return ReplacementText;

                case TextEditOperation.UpdateStyle:
                    // Right-to-left text is reversed before it is written; e.g. "abc" is written
                    // as "cba".
                    if (isRTL)
                        return Reverse(originalText);
                    return originalText;

                default:
                    // Reached only for an operation value not handled above.
                    throw new NotSupportedException();
            }
        }

        internal TextStyle GetTextStyleToWrite(TextStyle defaultTextStyle)
        {
            if (defaultTextStyle == null)
                throw new ArgumentNullException(nameof(defaultTextStyle));

            // Remove, or Replace without a style, falls back to the default style.
            return TextStyle ?? defaultTextStyle;
        }

        private static string Reverse(string s)
        {
            if (s == null)
                throw new ArgumentNullException(nameof(s));

            char[] array = s.ToCharArray();
            Array.Reverse(array);
            return new string(array);
        }
    }
}
