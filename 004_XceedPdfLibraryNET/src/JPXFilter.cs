/*
 * Implements the filter interface as a pass-through in which decode and encode both return the
 * array they are given.
 */
using System.IO.Compression;

namespace Xceed.PdfLibrary.NET
{
    internal class JPXFilter : IFilter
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
            return bytes;
        }
        #endregion
    }
}
