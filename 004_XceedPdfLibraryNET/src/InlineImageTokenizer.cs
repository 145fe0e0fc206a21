/*
 * Parses one inline image from raw content-stream bytes that start at a two-byte begin marker.
 * GetNextToken scans parameter tokens until the operator that starts the image data. GetData then
 * copies the bytes up to the EI operator, which FindEiOperator accepts only when whitespace or a
 * buffer edge is on both sides. The parameters become the image dictionary, and inputBytesPosition
 * is left just past EI.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal static class InlineImageTokenizer
    {
        /// <summary>
        /// Returns null when the bytes at inputBytesPosition are not the begin marker, or when
        /// tokens run out before a data-start operator. In that second case the position has
        /// already moved past the marker. Throws InvalidDataException when the data is missing or
        /// no EI follows it.
        /// </summary>
        internal static InlineImageToken GetNextToken(
            byte[] inputBytes,
            ref long inputBytesPosition,
            int depth = 1)
        {
            if (inputBytes == null)
                throw new ArgumentNullException("inputBytes");

            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", "inputBytes");

            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(
                    "inputBytesPosition",
                    inputBytesPosition,
                    "inputBytesPosition must be within the input bytes.");

            if (inputBytes[inputBytesPosition] != 0x42 ||
                inputBytesPosition + 1 >= inputBytes.Length ||
                inputBytes[inputBytesPosition + 1] != 0x49)
            {
                return null;
            }

            var paramTokensWithValues = new Dictionary<NameToken, IToken>();
            inputBytesPosition += 2;

            var paramAndValueTokens = new List<IToken>();

            while (TokenScanner.TryMoveNext(
                inputBytes,
                ref inputBytesPosition,
                out IToken token,
                ignoreEndOfLines: true,
                depth: depth))
            {
                // Every token other than a comment or the data-start operator, including other
                // operators, goes into the parameter list, which DictionaryTokenizer later pairs
                // into keys and values.
                if (token is CommentToken)
                    continue;

                if (token is OperatorToken opToken &&
                    TryGetInlineImageDataStart(opToken, inputBytes, inputBytesPosition, out long dataStart))
                {
                    if (dataStart >= inputBytes.Length)
                        throw new InvalidDataException("Inline image data is missing after ID.");

                    inputBytesPosition = dataStart;

                    byte[] data = GetData(inputBytes, ref inputBytesPosition);

                    DictionaryTokenizer.FillDictionaryWithTokens(
                        ref paramTokensWithValues,
                        paramAndValueTokens);

                    return new InlineImageToken(paramTokensWithValues, data);
                }
                else
                {
                    paramAndValueTokens.Add(token);
                }
            }

            return null;
        }

        /// <summary>
        /// Copies the bytes from the current position up to EI, dropping one whitespace byte just
        /// before EI. For example, data starting at 10 with EI at 20 and a space at 19 gives 9
        /// bytes (10 to 18) and leaves the position at 22.
        /// </summary>
        private static byte[] GetData(byte[] inputBytes, ref long inputBytesPosition)
        {
            long eiPosition = FindEiOperator(inputBytes, inputBytesPosition);

            if (eiPosition < 0)
                throw new InvalidDataException("Inline image EI operator was not found.");

            // Remove the delimiter before EI.
            long dataEnd = eiPosition;

            if (dataEnd > inputBytesPosition && ScannerHelper.IsWhitespace(inputBytes[dataEnd - 1]))
                dataEnd--;

            long dataLength = dataEnd - inputBytesPosition;

            var data = new byte[dataLength];
            Array.Copy(inputBytes, inputBytesPosition, data, 0, dataLength);

            // Set the input position right after the EI operator.
            inputBytesPosition = eiPosition + 2;

            return data;
        }
        /// <summary>
        /// Returns the index of the first EI pair at or after startIndex that has a boundary on
        /// both sides, or -1 if there is none.
        /// </summary>
        private static long FindEiOperator(byte[] inputBytes, long startIndex)
        {
            for (long index = startIndex; index + 1 < inputBytes.Length; index++)
            {
                if (inputBytes[index] == 0x45 && inputBytes[index + 1] == 0x49 &&
                    IsOperatorBoundary(inputBytes, index, 2))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// A buffer edge counts as a boundary on either side; apart from that, only a whitespace
        /// byte counts.
        /// </summary>
        private static bool IsOperatorBoundary(byte[] inputBytes, long index, int length)
        {
            bool hasValidLeadingDelimiter = index == 0 || ScannerHelper.IsWhitespace(inputBytes[index - 1]);

            long nextIndex = index + length;
            bool hasValidTrailingDelimiter = nextIndex >= inputBytes.Length || ScannerHelper.IsWhitespace(inputBytes[nextIndex]);

            return hasValidLeadingDelimiter && hasValidTrailingDelimiter;
        }

        /// <summary>
        /// An exact ID operator starts the data at the current position, after one optional
        /// whitespace byte. When the scanner returned a longer operator that begins with ID, its
        /// extra characters are image data, so the start is moved back by their count. For example,
        /// operator IDxy with the position at 50 gives a data start of 48.
        /// </summary>
        private static bool TryGetInlineImageDataStart(OperatorToken opToken, byte[] inputBytes, long inputBytesPosition, out long dataStart)
        {
            dataStart = 0;

            if (opToken.Data == "ID")
            {
                dataStart = inputBytesPosition;

                // PDF allows an optional single whitespace character after ID.
                if (dataStart < inputBytes.Length && ScannerHelper.IsWhitespace(inputBytes[dataStart]))
                    dataStart++;

                return true;
            }

            if (opToken.Data.StartsWith("ID", StringComparison.Ordinal))
            {
                dataStart = inputBytesPosition - (opToken.Data.Length - "ID".Length);
                return true;
            }

            return false;
        }
    }
}
