/*
 * Reads a PDF name after '/'. It takes regular bytes until a non-regular byte or the end of input,
 * decodes '#xx' escapes into single bytes, and turns the collected bytes into a string as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal static class NameTokenizer
    {
        internal static NameToken GetNextToken(byte[] inputBytes, ref long inputBytesPosition)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");

            // A position that is not on '/' gives null with the position unchanged.
            if (inputBytes[inputBytesPosition] != ScannerHelper.Slash)
                return null;

            inputBytesPosition++;

            var tokenBytes = new List<byte>();

            // A '/' followed directly by a non-regular byte, or by the end of input, yields a name
            // with no characters.
            while (inputBytesPosition < inputBytes.Length && ScannerHelper.IsRegular(inputBytes[inputBytesPosition]))
            {
                var currentByte = inputBytes[inputBytesPosition];

                if (currentByte == ScannerHelper.NumberSign)
                {
                    tokenBytes.Add(ReadNameByteAtNumberSign(inputBytes, ref inputBytesPosition));
                }
                else
                {
                    tokenBytes.Add(currentByte);

                    inputBytesPosition++;
                }
            }

            // Encoding.UTF8 replaces invalid byte sequences with the replacement character instead
            // of throwing.
            return new NameToken(Encoding.UTF8.GetString(tokenBytes.ToArray()));
        }

        /// <summary>
        /// Returns the byte for a '#' escape and advances the position. A decoded '#xx' moves it
        /// three bytes. An escape that is cut short, malformed or zero moves it one byte and keeps
        /// '#' itself, so the following bytes are read as ordinary name bytes. For example, '#20'
        /// gives 0x20, while '#4G' gives '#' followed by '4' and 'G'.
        /// </summary>
        private static byte ReadNameByteAtNumberSign(byte[] inputBytes, ref long inputBytesPosition)
        {
            // Illegal, but keep reading.
            if (inputBytesPosition + 2 >= inputBytes.Length)
            {
                inputBytesPosition++;
                return ScannerHelper.NumberSign;
            }

            var digit1 = inputBytes[inputBytesPosition + 1];
            var digit2 = inputBytes[inputBytesPosition + 2];

            if (!ScannerHelper.IsHexadecimal(digit1) || !ScannerHelper.IsHexadecimal(digit2))
            {
                inputBytesPosition++;
                return ScannerHelper.NumberSign;
            }

            // The first digit's value fills the high nibble: '4' and '1' give 0x41.
            var hexadecimalCharacter = (byte)((HexadecimalToken.GetNumericValue(digit1) << 4) |
                                               HexadecimalToken.GetNumericValue(digit2));

            // '#00' is not decoded into a zero byte; the '#' stays literal.
            if (hexadecimalCharacter == 0)
            {
                inputBytesPosition++;
                return ScannerHelper.NumberSign;
            }

            inputBytesPosition += 3;

            return hexadecimalCharacter;
        }
    }
}
