/*
 * Reads a hexadecimal string between '<' and '>'. Whitespace is skipped and the remaining bytes
 * are collected as the digits given to HexadecimalToken. File offsets of the whole token, both
 * brackets included, are kept only when they are requested and the closing bracket was found.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class HexadecimalTokenizer
    {
        internal static HexadecimalToken GetNextToken(byte[] inputBytes,
                                                      ref long inputBytesPosition,
                                                      bool captureFileOffsets = false)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");

            // A position that is not on '<' gives null with the position unchanged.
            if (inputBytes[inputBytesPosition] != ScannerHelper.OpeningAngleBracket)
                return null;

            // The start offset is the '<' itself, so the recorded range covers both brackets.
            var startByteIndex = (int)inputBytesPosition;
            inputBytesPosition++;

            var tokenBytes = new List<byte>();

            while (inputBytesPosition < inputBytes.Length && !ScannerHelper.IsClosingAngleBracket(inputBytes[inputBytesPosition]))
            {
                var currentByte = inputBytes[inputBytesPosition];

                if (!ScannerHelper.IsWhitespace(currentByte))
                {
                    tokenBytes.Add(currentByte);

                    // A non-hexadecimal byte makes this return null, with the position left on
                    // that byte rather than back at '<'.
                    if (!ScannerHelper.IsHexadecimal(currentByte))
                        return null;
                }

                inputBytesPosition++;
            }

            // Consumes the '>'. For example, "<4F 6B>" starting at offset 10 gives the digits 4F6B
            // and the offsets 10 to 17, with the end offset exclusive.
            if (inputBytesPosition < inputBytes.Length)
            {
                inputBytesPosition++;

                if (captureFileOffsets)
                    return new HexadecimalToken(tokenBytes, startByteIndex, (int)inputBytesPosition);
            }

            // Without a closing bracket, or when captureFileOffsets is false, both offsets are -1.
            return new HexadecimalToken(tokenBytes, -1, -1);
        }
    }
}
