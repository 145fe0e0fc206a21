/*
 * Describes one JPEG marker segment by byte offsets into the image data, keeping start, payload
 * and end positions for the parser.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal readonly struct JpegMarkerSegment
  {
    internal JpegMarkerSegment( int position, JpegMarker marker, int length )
    {
      if( length < 0 )
        throw new ArgumentOutOfRangeException( "length", length, "The length is must be greater than or equal to zero." );
      else if( length == 1 )
        throw new ArgumentException( "The marker segment length is required to be zero or greater than or equal to two.", "length" );

      Marker = marker;
      StartPosition = position;

      // The marker takes 2 bytes and is followed by a 2-byte length that counts itself. For
      // example, position 10 with length 18 gives a payload at 14 of 16 bytes, ending at 30. A
      // length of 0 means a marker without a length field, whose empty payload starts at
      // position+2. A length of 1 is rejected because it cannot cover its own 2 bytes.
      if( length > 0 )
      {
        PayloadPosition = position + 4;
        PayloadLength = length - 2;
      }
      else
      {
        PayloadPosition = position + 2;
        PayloadLength = 0;
      }

      EndPosition = PayloadPosition + PayloadLength;
    }

    internal int EndPosition
    {
      get;
    }

    internal JpegMarker Marker
    {
      get;
    }

    internal int PayloadLength
    {
      get;
    }

    internal int PayloadPosition
    {
      get;
    }

    internal int StartPosition
    {
      get;
    }
  }
}
