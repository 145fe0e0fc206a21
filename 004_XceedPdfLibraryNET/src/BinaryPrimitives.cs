/*
 * Reads 16-, 32- and 64-bit integers from the front of a byte list, most significant byte first.
 * The signed readers reuse the unsigned ones and cast the result, so under default unchecked
 * arithmetic the bytes FF FF FF FE give 4294967294 unsigned and -2 signed.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class BinaryPrimitives
  {
    internal static int ReadInt32BigEndian( IList<byte> source )
    {
      return ( int ) ReadUInt32BigEndian( source );
    }

    internal static uint ReadUInt32BigEndian( IList<byte> source )
    {
      // Only the first four bytes are read. Extra bytes are ignored, and fewer than four throw.
      if( source.Count < 4 )
      {
        throw new ArgumentOutOfRangeException( "source" );
      }

      return ( ( uint ) source[ 0 ] << 24 ) | ( ( uint ) source[ 1 ] << 16 ) | ( ( uint ) source[ 2 ] << 8 ) | source[ 3 ];
    }

    internal static long ReadInt64BigEndian( IList<byte> source )
    {
      return ( long ) ReadUInt64BigEndian( source );
    }

    internal static ulong ReadUInt64BigEndian( IList<byte> source )
    {
      if( source.Count < 8 )
      {
        throw new ArgumentOutOfRangeException( "source" );
      }

      // The top four bytes are shifted as ulong, and the low four are shifted as uint and widened
      // by the OR. For example, 00 00 00 01 00 00 00 02 gives 4294967296 + 2 = 4294967298.
      return ( ( ulong ) source[ 0 ] << 56 )
        | ( ( ulong ) source[ 1 ] << 48 )
        | ( ( ulong ) source[ 2 ] << 40 )
        | ( ( ulong ) source[ 3 ] << 32 )
        | ( ( uint ) source[ 4 ] << 24 )
        | ( ( uint ) source[ 5 ] << 16 )
        | ( ( uint ) source[ 6 ] << 8 )
        | source[ 7 ];
    }

    internal static short ReadInt16BigEndian( IList<byte> source )
    {
      return ( short ) ReadUInt16BigEndian( source );
    }


    internal static ushort ReadUInt16BigEndian( IList<byte> source )
    {
      if( source.Count < 2 )
      {
        throw new ArgumentOutOfRangeException( "source" );
      }

      // The shift promotes the bytes to int, so the cast back to ushort is required. For example,
      // 01 02 gives 256 + 2 = 258.
      return ( ushort ) ( ( source[ 0 ] << 8 ) | source[ 1 ] );
    }
  }
}
