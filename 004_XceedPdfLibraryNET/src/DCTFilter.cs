/*
 * Implements the filter interface with a decode that returns the input array as it is and an
 * encode that returns a new empty array.
 */
using System.IO.Compression;

namespace Xceed.PdfLibrary.NET
{
    internal class DCTFilter : IFilter
    {
        #region Fields
        #endregion Fields

        #region IFilter members
        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            return input;
        }

        public byte[] Encode( byte[] bytes )
        {
            return new byte[0];
        }
        #endregion
    }
}
