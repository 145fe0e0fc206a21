/*
 * Reads a PDF array that starts at '['. It asks TokenScanner for tokens at the given depth until
 * that scanner reports no more, drops comments, and folds each "number number R" run into an
 * indirect object reference. It then consumes a closing ']' if one sits under the position. The
 * position is left past everything read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal static class ArrayTokenizer
    {
        internal static ArrayToken GetNextToken(byte[] inputBytes,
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

            // When the current byte is not '[', this returns null without moving the position, so
            // a caller can try another tokenizer.
            if (inputBytes[inputBytesPosition] != '[')
                return null;

            inputBytesPosition++;

            var tokens = new List<IToken>();

            // Whatever byte TryMoveNext leaves under the position when it returns false is checked
            // for ']' after the loop.
            while (TokenScanner.TryMoveNext(inputBytes, ref inputBytesPosition, out var token, true, depth, captureFileOffsets))
            {
                // Skip comments.
                if (token is CommentToken)
                    continue;

                // When R follows two numbers, e.g. tokens 5 and 0 and then R, the two numbers are
                // replaced by one reference to object 5, generation 0. An R without two numbers
                // before it is kept as an ordinary token.
                if (token.Equals(OperatorToken.R) && tokens.Count >= 2)
                {
                    if (tokens.Last() is NumberToken genNumToken && tokens[tokens.Count - 2] is NumberToken numToken)
                    {
                        tokens.RemoveRange(tokens.Count - 2, 2);
                        // The object number is cast to long and the generation to ushort, so a
                        // fractional value such as 5.7 becomes 5.
                        tokens.Add(new IndirectObjectReferenceToken(new IndirectObjectReference((long)numToken.Data, (ushort)genNumToken.Data)));
                        continue;
                    }
                }

                tokens.Add(token);
            }
            
            // Input that ends before a ']' still yields the array read so far.
            if (inputBytesPosition < inputBytes.Length && inputBytes[inputBytesPosition] == ']')
            {
                inputBytesPosition++;
            }

            return new ArrayToken(tokens);
        }
    }
}
