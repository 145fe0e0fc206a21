/*
 * Reads a PDF stream body after its dictionary has been parsed. It consumes the "stream" keyword
 * and the line end after it. The data is then taken from the dictionary's Length, either a direct
 * number or a caller-resolved indirect value, when "endstream" is confirmed right after that many
 * bytes. Otherwise it searches forward for "endstream" and trims one line end before it. An
 * optional probe is told of each length check, confirmed terminator and data size. After a failure
 * past the keyword the position jumps to the end of input; on success it sits just past
 * "endstream".
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal static class StreamTokenizer
    {
        /// <summary>
        /// Outcome of reading Length. Absent means searching for the terminator, Present means
        /// trying the declared count first, and Invalid ends the read with no stream.
        /// </summary>
        private enum DeclaredLength
        {
            Absent,
            Present,
            Invalid
        }

        // Skip table used when searching for the "endstream" keyword: indexed by the byte found
        // under the last character of the current candidate, it gives how far the candidate may move.
        private static readonly byte[] EndStreamSkipDistances = BuildEndStreamSkipDistances();

        /// <summary>
        /// Shorthand that passes no probe and no resolved indirect length.
        /// </summary>
        internal static StreamToken GetNextToken(byte[] inputBytes,
                                                 ref long inputBytesPosition,
                                                 Dictionary<NameToken, IToken> streamDictionary)
        {
            return GetNextToken(inputBytes, ref inputBytesPosition, streamDictionary, null);
        }

        internal static StreamToken GetNextToken(byte[] inputBytes,
                                                 ref long inputBytesPosition,
                                                 Dictionary<NameToken, IToken> streamDictionary,
                                                 IStreamTokenizerProbe probe)
        {
            return GetNextToken(inputBytes, ref inputBytesPosition, streamDictionary, null, probe);
        }

        /// <summary>
        /// resolvedIndirectLength is read only when Length is an indirect reference. When it is
        /// missing, such a Length is treated as absent, and the data is found by searching.
        /// </summary>
        internal static StreamToken GetNextToken(byte[] inputBytes,
                                                 ref long inputBytesPosition,
                                                 Dictionary<NameToken, IToken> streamDictionary,
                                                 long? resolvedIndirectLength,
                                                 IStreamTokenizerProbe probe)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");
            if (streamDictionary == null)
                throw new ArgumentNullException(nameof(streamDictionary));

            // When the bytes are not "stream", this returns null with the position unchanged,
            // because ConsumeTag moves only on a full match.
            if (!IsStartingWithStream(inputBytes, ref inputBytesPosition))
                return null;

            if (!TryReadStreamToken(inputBytes, ref inputBytesPosition, streamDictionary, resolvedIndirectLength, probe, out var streamToken))
            {
                // Once "stream" has been consumed, any later failure moves the position to the end
                // of input rather than back to the keyword.
                inputBytesPosition = inputBytes.Length;
                return null;
            }

            return streamToken;
        }

        private static bool TryReadStreamToken(byte[] inputBytes,
                                               ref long inputBytesPosition,
                                               Dictionary<NameToken, IToken> streamDictionary,
                                               long? resolvedIndirectLength,
                                               IStreamTokenizerProbe probe,
                                               out StreamToken streamToken)
        {
            streamToken = null;

            if (!ConsumeMarkerAfterStream(inputBytes, ref inputBytesPosition))
                return false;

            byte[] streamData;

            // Declared length
            var bytesRemaining = inputBytes.Length - inputBytesPosition;
            // bytesRemaining is measured after the line end, so a valid declared Length cannot
            // reach past the input.
            var declaredLength = ReadDeclaredLength(streamDictionary, bytesRemaining, resolvedIndirectLength, probe, out var declaredCount);
            if (declaredLength == DeclaredLength.Invalid)
                return false;

            if (declaredLength == DeclaredLength.Present)
            {
                // If the declared count does not land on "endstream", the search fallback starts
                // from the same data start, because the failed attempt leaves the position
                // untouched.
                if (!TryReadExtentFromDeclaredCount(inputBytes, ref inputBytesPosition, declaredCount, probe, out streamData) &&
                    !TryReadExtentFromTerminator(inputBytes, ref inputBytesPosition, probe, out streamData))
                    return false;
            }
            else if (!TryReadExtentFromTerminator(inputBytes, ref inputBytesPosition, probe, out streamData))
                return false;

            streamToken = new StreamToken(streamDictionary, streamData);
            return true;
        }

        private static bool IsStartingWithStream(byte[] inputBytes, ref long inputBytesPosition)
        {
            return ConsumeTag(inputBytes, ref inputBytesPosition, StreamToken.BeginTag);
        }

        private static bool IsEndingWithEndStream(byte[] inputBytes, ref long inputBytesPosition)
        {
            return ConsumeTag(inputBytes, ref inputBytesPosition, StreamToken.EndTag);
        }

        /// <summary>
        /// Skips whitespace that is not a line-end byte, then requires one end-of-line marker. For
        /// example, "stream" followed by a space and CR LF is accepted, while "stream" followed
        /// directly by a letter is not.
        /// </summary>
        private static bool ConsumeMarkerAfterStream(byte[] inputBytes, ref long inputBytesPosition)
        {
            // Lenient: allow other whitespace than CR/LF (non-compliant) before the data
            while (inputBytesPosition < inputBytes.Length &&
                   ScannerHelper.IsWhitespace(inputBytes[inputBytesPosition]) &&
                   !ScannerHelper.IsEndOfLine(inputBytes[inputBytesPosition]))
            {
                inputBytesPosition++;
            }

            if (inputBytesPosition >= inputBytes.Length)
                return false;

            return ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref inputBytesPosition);
        }

        /// <summary>
        /// Compares each byte with the tag's characters and advances only on a full match. A tag
        /// that would run past the end fails without reading any byte.
        /// </summary>
        private static bool ConsumeTag(byte[] inputBytes, ref long inputBytesPosition, string tag)
        {
            if (inputBytesPosition + tag.Length > inputBytes.Length)
                return false;

            for (var index = 0; index < tag.Length; index++)
            {
                if (inputBytes[inputBytesPosition + index] != tag[index])
                    return false;
            }

            inputBytesPosition += tag.Length;

            return true;
        }

        private static DeclaredLength ReadDeclaredLength(Dictionary<NameToken, IToken> streamDictionary,
                                                          long bytesRemaining,
                                                          long? resolvedIndirectLength,
                                                          IStreamTokenizerProbe probe,
                                                          out long declaredCount)
        {
            declaredCount = 0;

            // Length may be a direct number or a reference; any other token type makes the stream
            // invalid.
            if (!streamDictionary.TryGetValue(NameToken.Length, out var lengthValue))
                return DeclaredLength.Absent;

            if (lengthValue is IndirectObjectReferenceToken)
            {
                if (!resolvedIndirectLength.HasValue)
                    return DeclaredLength.Absent;

                return TryCheckDeclaredLength(resolvedIndirectLength.Value, bytesRemaining, probe, out declaredCount)
                    ? DeclaredLength.Present
                    : DeclaredLength.Invalid;
            }

            if (!(lengthValue is NumberToken lengthNumber))
                return DeclaredLength.Invalid;

            return TryCheckDeclaredLength(lengthNumber.Data, bytesRemaining, probe, out declaredCount)
                ? DeclaredLength.Present
                : DeclaredLength.Invalid;
        }

        /// <summary>
        /// A length is valid only when it is a non-negative whole number no larger than the bytes
        /// left. With 500 bytes left, 120.0 gives 120, while 12.5, -1 and 600 fail. The probe sees
        /// every checked value, valid or not.
        /// </summary>
        private static bool TryCheckDeclaredLength(double declaredLength, long bytesRemaining, IStreamTokenizerProbe probe, out long byteCount)
        {
            var isValid = declaredLength >= 0 &&
                          declaredLength == Math.Floor(declaredLength) &&
                          declaredLength <= bytesRemaining;

            probe?.DeclaredLengthChecked(declaredLength, bytesRemaining);

            byteCount = isValid ? (long)declaredLength : 0;
            return isValid;
        }

        private static bool TryReadExtentFromDeclaredCount(byte[] inputBytes, ref long inputBytesPosition, long declaredCount, IStreamTokenizerProbe probe, out byte[] streamData)
        {
            var dataStart = inputBytesPosition;

            // The declared data must be followed by "endstream", with an optional line-end marker
            // between. For example, with the data starting at 100 and Length 20, the bytes from
            // 120 on must hold that marker and then the keyword.
            if (!TryConfirmTerminator(inputBytes, dataStart + declaredCount, probe, out var positionAfterEndStream))
            {
                streamData = null;
                return false;
            }

            streamData = CopyStreamData(inputBytes, dataStart, declaredCount, probe);
            inputBytesPosition = positionAfterEndStream;

            return true;
        }

        /// <summary>
        /// Starts at the first byte after the data and consumes an end-of-line marker if there is
        /// one; the call's result is ignored, so the marker is optional. It then requires
        /// "endstream" and reports the data end to the probe.
        /// </summary>
        private static bool TryConfirmTerminator(byte[] inputBytes, long dataEndPosition, IStreamTokenizerProbe probe, out long positionAfterKeyword)
        {
            positionAfterKeyword = dataEndPosition;

            // A Length that ends the data exactly at the end of input leaves no room for
            // "endstream", so the check fails.
            if (positionAfterKeyword >= inputBytes.Length)
                return false;

            ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref positionAfterKeyword);

            if (!IsEndingWithEndStream(inputBytes, ref positionAfterKeyword))
                return false;

            probe?.TerminatorConfirmed(dataEndPosition);
            return true;
        }

        /// <summary>
        /// Used when Length is absent or does not check out. The data runs from its start up to the
        /// first "endstream" found, minus one line-end marker directly before the keyword.
        /// </summary>
        private static bool TryReadExtentFromTerminator(byte[] inputBytes, ref long inputBytesPosition, IStreamTokenizerProbe probe, out byte[] streamData)
        {
            var dataStart = inputBytesPosition;

            if (!TryFindEndStreamKeyword(inputBytes, dataStart, out var keywordPosition))
            {
                streamData = null;
                return false;
            }

            var dataEnd = TrimMarkerBeforeKeyword(inputBytes, dataStart, keywordPosition);

            streamData = CopyStreamData(inputBytes, dataStart, dataEnd - dataStart, probe);
            // The position ends just past the keyword, the same place the declared-count path
            // leaves it.
            inputBytesPosition = keywordPosition + StreamToken.EndTag.Length;

            return true;
        }

        /// <summary>
        /// Searches for "endstream" with a skip table. Each failing candidate moves forward by the
        /// table entry for the byte under the candidate's last position, and that entry is at least
        /// 1, so the loop always ends. The result is -1 when the keyword is absent.
        /// </summary>
        private static bool TryFindEndStreamKeyword(byte[] inputBytes, long searchStart, out long keywordPosition)
        {
            var keywordLengthMinusOne = StreamToken.EndTag.Length - 1;

            var searchPosition = searchStart;

            while (searchPosition + StreamToken.EndTag.Length <= inputBytes.Length)
            {
                var candidatePosition = searchPosition;
                if (ConsumeTag(inputBytes, ref candidatePosition, StreamToken.EndTag))
                {
                    keywordPosition = searchPosition;
                    return true;
                }

                // Jump to the next candidate instead of sliding one byte at a time.
                searchPosition += EndStreamSkipDistances[inputBytes[searchPosition + keywordLengthMinusOne]];
            }

            keywordPosition = -1;
            return false;
        }

        /// <summary>
        /// Tries a two-byte marker first, then a one-byte marker. A length is accepted only if an
        /// end-of-line marker starting there ends exactly at the keyword. Data ending in CR LF
        /// before "endstream" loses the CR LF, data ending in LF loses the LF, and data with no
        /// marker keeps every byte.
        /// </summary>
        private static long TrimMarkerBeforeKeyword(byte[] inputBytes, long dataStart, long keywordPosition)
        {
            for (var length = 2; length >= 1; length--)
            {
                var candidateDataEnd = keywordPosition - length;
                if (candidateDataEnd < dataStart)
                    continue;

                // The marker is consumed through a copy of the candidate end, so a failed test
                // moves nothing else.
                var probe = candidateDataEnd;
                if (ScannerHelper.ConsumeEndOfLineMarker(inputBytes, ref probe) && probe == keywordPosition)
                    return candidateDataEnd;
            }

            return keywordPosition;
        }

        /// <summary>
        /// Allocates byteCount bytes and reports that size to the probe before copying. A count of
        /// 0 gives an empty array.
        /// </summary>
        private static byte[] CopyStreamData(byte[] inputBytes, long dataStart, long byteCount, IStreamTokenizerProbe probe)
        {
            var streamData = new byte[byteCount];
            probe?.StreamDataSized(byteCount);

            Array.Copy(inputBytes, dataStart, streamData, 0, byteCount);

            return streamData;
        }

        /// <summary>
        /// Every one of the 256 entries starts at 9. Each of the keyword's first eight characters
        /// then gets its distance from the final character. A later occurrence overwrites an
        /// earlier one, so 'e' gets 2 (from index 6) rather than 8, and 'a' gets 1.
        /// </summary>
        private static byte[] BuildEndStreamSkipDistances()
        {
            // A byte that does not occur in "endstream" (before its last character) lets the search
            // jump the full keyword length. Any other byte moves the candidate so that its last
            // occurrence in the keyword, excluding the final character, lines up with it.
            var distances = new byte[256];

            for (var index = 0; index < distances.Length; index++)
                distances[index] = (byte)StreamToken.EndTag.Length;

            for (var index = 0; index < StreamToken.EndTag.Length - 1; index++)
                distances[(byte)StreamToken.EndTag[index]] = (byte)(StreamToken.EndTag.Length - 1 - index);

            return distances;
        }
    }
}
