/*
 * Holds the ordered tokens of a PDF array and offers an indexer and a count over them. It also
 * builds a readable text form and writes itself through WriterHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal class ArrayToken : IDataToken<IList<IToken>>
    {
        internal ArrayToken(IList<IToken> data)
        {
            // The list is stored as given, not copied, so later changes the caller makes to it
            // show through Data.
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        internal ArrayToken(params IToken[] tokens)
        {
            // Because of params, ArrayToken() gives an empty array, while passing a null array
            // explicitly throws.
            Data = tokens ?? throw new ArgumentNullException(nameof(tokens));
        }

        public IList<IToken> Data { get; }

        internal IToken this[int index] => Data[index];

        internal int Length => Data.Count;

        public override string ToString()
        {
            var builder = new StringBuilder("[ ");
            if (Data.Count > 0)
            {
                foreach (var item in Data)
                {
                    builder.Append(item);
                    builder.Append(", ");
                }
                // Removes the comma of the last ", " and keeps the space. Items 1 and 2 give "[ 1,
                // 2 ]", and no items give "[ ]".
                builder = builder.Remove(builder.Length - 2, 1);
            }
            builder.Append("]");

            return builder.ToString();
        }

        public void Write(Stream stream)
        {
            WriterHelper.WriteArray(stream, this.Data);
        }
    }
}
