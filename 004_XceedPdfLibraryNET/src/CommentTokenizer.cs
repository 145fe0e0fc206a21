/*
 * Reads a PDF comment from '%' up to the next end-of-line byte or the end of input, and returns
 * the text without the '%'.
 */
using System;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal static class CommentTokenizer
    {
        internal static CommentToken GetNextToken(byte[] inputBytes, ref long inputBytesPosition)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");

            if (inputBytes[inputBytesPosition] != ScannerHelper.Percent)
                return null;
            inputBytesPosition++;

            var tokenValue = new StringBuilder();

            // The end-of-line byte is not consumed. For example, "%abc" followed by LF gives "abc"
            // and leaves the position on the line feed.
            while (inputBytesPosition < inputBytes.Length && !ScannerHelper.IsEndOfLine(inputBytes[inputBytesPosition]))
            {
                // Each byte becomes the char with the same code, so bytes above 127 become chars
                // 128 to 255 and are not decoded as text.
                tokenValue.Append((char)inputBytes[inputBytesPosition]);
                inputBytesPosition++;
            }

            return new CommentToken(tokenValue.ToString());
        }
    }
}
