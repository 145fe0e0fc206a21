/*
 * Reads a literal string that starts at '(' and ends at the parenthesis that balances it, turning
 * each byte into one char. Unescaped nested parentheses are kept, backslash escapes are resolved
 * in ReadEscape, and a raw line end becomes a single line feed. The position is left just past the
 * closing parenthesis. If that parenthesis never comes, the position ends at the end of input and
 * the text read so far is still returned.
 */
using System;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Tokenizes a literal string enclosed in parentheses, resolving escape sequences,
    /// balanced nested parentheses and end-of-line markers.
    /// </summary>
    internal static class StringTokenizer
    {
        internal static StringToken GetNextToken(byte[] inputBytes, ref long inputBytesPosition)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");

            if (inputBytes[inputBytesPosition] != ScannerHelper.OpeningParenthesis)
                return null;

            inputBytesPosition++;

            var tokenValue = new StringBuilder();
            // The depth starts at 1 for the opening parenthesis just consumed. In "(a(b)c)" it
            // goes to 2 and back to 1, and it stops at 0 after the final ')', which gives "a(b)c".
            var bracketDepth = 1;

            while (inputBytesPosition < inputBytes.Length)
            {
                var currentByte = inputBytes[inputBytesPosition];

                switch (currentByte)
                {
                    case ScannerHelper.OpeningParenthesis:
                        // The opening bracket is part of the string.
                        tokenValue.Append((char)currentByte);
                        bracketDepth++;
                        inputBytesPosition++;
                        break;
                    case ScannerHelper.ClosingParenthesis:
                        bracketDepth--;
                        // The closing bracket is part of the string.
                        if (bracketDepth > 0)
                            tokenValue.Append((char)currentByte);

                        inputBytesPosition++;
                        break;
                    case ScannerHelper.BackSlash:
                        // Escaped parentheses are handled in ReadEscape and leave bracketDepth
                        // unchanged, so "(a\)b)" gives "a)b".
                        ReadEscape(inputBytes, ref inputBytesPosition, tokenValue);
                        break;
                    default:
                        if (ScannerHelper.IsEndOfLine(currentByte))
                        {
                            // An end-of-line marker is read as a Line Feed.
                            tokenValue.Append('\n');

                            // The whole marker is consumed, but only one '\n' is added for it.
                            ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref inputBytesPosition);
                        }
                        else
                        {
                            // Each byte is cast straight to a char from 0 to 255, so no text
                            // encoding is applied here.
                            tokenValue.Append((char)currentByte);

                            inputBytesPosition++;
                        }
                        break;
                }

                if (bracketDepth <= 0)
                    break;
            }

            return new StringToken(tokenValue.ToString());
        }

        /// <summary>
        /// Called with the position on the backslash and leaves it past the whole escape. A
        /// backslash that is the last byte of the input adds nothing.
        /// </summary>
        private static void ReadEscape(byte[] inputBytes, ref long inputBytesPosition, StringBuilder builder)
        {
            // Consume the backslash.
            inputBytesPosition++;

            if (inputBytesPosition >= inputBytes.Length)
                return;

            var afterBackslash = inputBytes[inputBytesPosition];

            switch (afterBackslash)
            {
                case 0x6E: // Line Feed (LF)
                    builder.Append('\n');
                    inputBytesPosition++;
                    break;
                case 0x72: // Carriage Return (CR)
                    builder.Append('\r');
                    inputBytesPosition++;
                    break;
                case 0x74: // Horizontal Tab (HT)
                    builder.Append('\t');
                    inputBytesPosition++;
                    break;
                case 0x62: // Backspace (BS)
                    builder.Append('\b');
                    inputBytesPosition++;
                    break;
                case 0x66: // Form Feed (FF)
                    builder.Append('\f');
                    inputBytesPosition++;
                    break;
                case 0x30: // Character code, 1-3 octal digits.
                case 0x31:
                case 0x32:
                case 0x33:
                case 0x34:
                case 0x35:
                case 0x36:
                case 0x37:
                    // Reads up to three octal digits and stops early at a non-octal byte. '\101'
                    // gives 65 ('A'). '\53x' gives 43 ('+'), and the 'x' is then read as ordinary
                    // text. '\777' gives 511, which is masked to 255.
                    var characterValue = 0;
                    for (var digitCount = 0; digitCount < 3; digitCount++)
                    {
                        if (inputBytesPosition >= inputBytes.Length ||
                            inputBytes[inputBytesPosition] < 0x30 ||
                            inputBytes[inputBytesPosition] > 0x37)
                            break;

                        characterValue = characterValue * 8 + (inputBytes[inputBytesPosition] - 0x30);
                        inputBytesPosition++;
                    }
                    builder.Append((char)(characterValue & 0xFF));
                    break;
                default:
                    // A backslash before a line end joins the two lines: neither the backslash nor
                    // the marker is added to the text.
                    if (ScannerHelper.IsEndOfLine(afterBackslash))
                    {
                        // Ignored.
                        ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref inputBytesPosition);
                    }
                    else
                    {
                        // Any other character stands for itself.
                        builder.Append((char)afterBackslash);
                        inputBytesPosition++;
                    }
                    break;
            }
        }
    }
}
