/*
 * Represents one code space range as a byte length plus start and end codes converted to integers,
 * and tests whether a code's leading bytes have that length and fall within the inclusive range.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class CodeSpaceRange
    {
        internal CodeSpaceRange( byte[] start, byte[] end )
        {
            // The byte length is taken from the start bytes only.
            this.ByteLength = ( ushort )start.Length;
            this.Start = Font.ConvertBytesToInt( start );
            this.End = Font.ConvertBytesToInt( end );
        }

        internal ushort ByteLength
        {
            get;
        }

        internal int End
        {
            get;
        }

        internal int Start
        {
            get;
        }

        /// <summary>
        /// Returns false unless activeBytesLength equals the range's byte length; only that many
        /// leading bytes are converted and compared, inclusively, with Start and End, and null
        /// bytes throw.
        /// </summary>
        internal bool AreBytesValid( byte[] bytes, int activeBytesLength )
        {
            if( bytes == null )
            {
                throw new ArgumentNullException( "bytes" );
            }

            if( activeBytesLength != this.ByteLength )
            {
                return false;
            }

            byte[] activeBytes = bytes.Take( activeBytesLength ).ToArray();
            int input = Font.ConvertBytesToInt( activeBytes );
            if( input < this.Start || input > this.End )
            {
                return false;
            }

            return true;
        }
    }
}
