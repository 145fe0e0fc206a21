/*
 * Base for TrueType tables that are written out. Each keeps the directory record it came from plus
 * the offset and length it gets in the output, and subclasses supply Write. ComputeTableChecksum
 * sums a byte range as big-endian 32-bit words.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal abstract class TrueTypeTable
  {

    internal TrueTypeTable( TrueTypeFontTableRecord tableRecord )
    {
      if( tableRecord == null )
        throw ( new ArgumentNullException( "tableRecord" ) );

      this.TableRecord = tableRecord;
    }

    internal uint OutputStartOffset
    {
      get; set;
    }

    internal uint OutputLength
    {
      get; set;
    }

    internal TrueTypeFontTableRecord TableRecord
    {
      get; set;
    }

    internal static uint ComputeTableChecksum( byte[] buffer, long offset, long length )
    {
      uint sum = 0;
      long oSum = offset + length;
      long i = offset;

      // Each full four-byte group is read big-endian: bytes 00 00 00 01 00 00 00 02 add 1 and 2
      // for a sum of 3. In an unchecked context, sums wrap past 2^32.
      for( ; i + 3 < oSum; i += 4 )
      {
        uint val = (uint)buffer[ i ] << 24 | (uint)buffer[ i + 1 ] << 16 | (uint)buffer[ i + 2 ] << 8 | buffer[ i + 3 ];
        sum = sum + val;
      }

      // whatever bytes is left, 'go through the motion' of adding it with shift left
      long left = oSum - i;
      // A tail of 1 to 3 bytes is padded on the right with zeros, so a single trailing byte 02
      // adds 0x02000000.
      if( left > 0 )
      {
        uint val = 0;
        if( left >= 1 ) val |= (uint)buffer[ i ] << 24;
        if( left >= 2 ) val |= (uint)buffer[ i + 1 ] << 16;
        if( left >= 3 ) val |= (uint)buffer[ i + 2 ] << 8;
        sum = sum + val;
      }
      return sum;
    }

    internal abstract void Write( Stream stream );
  }
}
