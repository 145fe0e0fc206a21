/*
 * Reads a PDF dictionary that starts at '<<'. Tokens are collected through TokenScanner until it
 * reports no more, comments are dropped, and the flat list is then paired into name keys and
 * values. A value is either a single token or a "number number R" triple, which becomes an
 * indirect object reference. No closing delimiter is consumed in this method; the position is left
 * where TokenScanner stopped.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal static class DictionaryTokenizer
    {
        internal static DictionaryToken GetNextToken(byte[] inputBytes,
                                                     ref long inputBytesPosition,
                                                     int depth = 1,
                                                     bool captureFileOffsets = false)
        {
            if (inputBytes == null)
                throw new ArgumentNullException(nameof(inputBytes));
            if (inputBytes.Length == 0)
                throw new ArgumentException("inputBytes must not be empty.", nameof(inputBytes));
            if (inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length)
                throw new ArgumentOutOfRangeException(nameof(inputBytesPosition), inputBytesPosition, "inputBytesPosition must be within the input bytes.");

            // Both bytes must be '<'. A single '<', as in a hexadecimal string, returns null with
            // the position unchanged.
            if (inputBytes[inputBytesPosition] != ScannerHelper.OpeningAngleBracket ||
                inputBytesPosition + 1 >= inputBytes.Length ||
                inputBytes[inputBytesPosition + 1] != ScannerHelper.OpeningAngleBracket)
                return null;

            var dictionary = new Dictionary<NameToken, IToken>();
            inputBytesPosition += 2;

            var tokens = new List<IToken>();

            while (TokenScanner.TryMoveNext(inputBytes, ref inputBytesPosition, out var token, true, depth, captureFileOffsets))
            {
                // Skip comments...
                if (token is CommentToken)
                    continue;

                tokens.Add(token);
            }

            FillDictionaryWithTokens(ref dictionary, tokens);

            return new DictionaryToken(dictionary);
        }

        /// <summary>
        /// Walks the tokens in order. A name becomes the key when no key is pending. A name that
        /// follows a key which already has values first stores that entry. A name that directly
        /// follows a key with no values becomes that key's value. Example: /Type /Page /Parent 3 0
        /// R gives Type=Page and Parent=reference 3 0.
        /// </summary>
        internal static void FillDictionaryWithTokens(ref Dictionary<NameToken, IToken> dictionary, IList<IToken> tokens)
        {
            NameToken key = null;
            var values = new List<IToken>();

            foreach (var token in tokens)
            {
                if (token is NameToken nameToken)
                {
                    if (key != null && values.Count > 0)
                    {
                        UpdateDictionary(ref dictionary, key, values);
                        key = null;
                        values.Clear();
                    }

                    if (key == null)
                    {
                        key = nameToken;
                        continue;
                    }
                }

                values.Add(token);
            }

            // Trailing values with no key throw. A key left with no values at the end is dropped
            // without error.
            if (values.Count > 0)
            {
                if (key == null)
                    throw new InvalidDataException("Can't set Dictionary with no key.");
                UpdateDictionary(ref dictionary, key, values);
            }
        }

        /// <summary>
        /// Only value lists of one or three tokens are stored; other counts, such as two, leave the
        /// key unset. Existing keys are overwritten, so a repeated key keeps its last value.
        /// </summary>
        private static void UpdateDictionary(ref Dictionary<NameToken, IToken> dictionary, NameToken key, List<IToken> values)
        {
            if (values.Count == 0)
                throw new InvalidDataException("Can't set Dictionary with no value.");

            // A regular value.
            if (values.Count == 1)
                dictionary[key] = values[0];
            // An indirect object reference.
            else if (values.Count == 3)
            {
                // The three values must be a number, a number and the operator R, in that order,
                // or the whole dictionary read fails with InvalidDataException.
                if (!(values[0] is NumberToken objectNumberToken))
                    throw new InvalidDataException("Unknown Dictionary value.");
                if (!(values[1] is NumberToken generationNumberToken))
                    throw new InvalidDataException("Unknown Dictionary value.");
                if (!(values[2] is OperatorToken stopToken) ||
                    stopToken.Data != "R")
                    throw new InvalidDataException("Unknown Dictionary value.");

                dictionary[key] = new IndirectObjectReferenceToken(new IndirectObjectReference((long)objectNumberToken.Data, (ushort)generationNumberToken.Data));
            }
        }
    }
}
