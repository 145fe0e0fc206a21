/*
 * Immutable JPEG 2000 width, height, bit depth and color type. The width and height must be
 * positive, or the constructor throws ArgumentOutOfRangeException.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal readonly struct Jpeg2000ImageHeader
  {
    internal Jpeg2000ImageHeader( int width, int height, byte bitDepth, Jpeg2000ColorType colorType )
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
    /// A value of 0 is accepted; in that case ImageImporter leaves BitsPerComponent out of the
    /// image dictionary.
    /// </summary>
    internal byte BitDepth
    {
      get;
    }

    internal Jpeg2000ColorType ColorType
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
