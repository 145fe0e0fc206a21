/*
 * Immutable JPEG width, height, bit depth and color type. The width and height must be positive,
 * or the constructor throws.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal readonly struct JpegImageHeader
  {
    internal JpegImageHeader( int width, int height, byte bitDepth, JpegColorType colorType )
    {
      if( width <= 0 )
        throw new ArgumentOutOfRangeException( "width", "The width must be greater than 0." );

      if( height <= 0 )
        throw new ArgumentOutOfRangeException( "height", "The height must be greater than 0." );

      Width = width;
      Height = height;
      BitDepth = bitDepth;
      ColorType = colorType;
    }

    /// <summary>
    /// Written straight into BitsPerComponent on import, with no check for zero.
    /// </summary>
    internal byte BitDepth
    {
      get;
    }

    internal JpegColorType ColorType
    {
      get;
    }

    internal int Height
    {
      get;
    }

    internal int Width
    {
      get;
    }
  }
}
