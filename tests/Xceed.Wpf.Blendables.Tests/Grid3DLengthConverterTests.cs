/*
 * Tests Grid3DLengthConverter.ConvertFrom. A lone '*' means one star share. Number text is parsed
 * in the culture passed in. A numeric value that is not text gives a Pixel length. Text that is no
 * length is refused with an ArgumentException naming the value parameter.
 */
using System;
using System.Globalization;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;
using Xunit;

namespace Xceed.Wpf.Blendables.Tests
{
  // The grid layout's length text: a plain number is a fixed length, a number with '*' a star share.
  public class Grid3DLengthConverterTests
  {
    private static Grid3DLength Convert( string text )
    {
      // The type descriptor context is null; the invariant culture makes '.' the decimal separator
      // for these tests.
      return ( Grid3DLength )new Grid3DLengthConverter().ConvertFrom( null, CultureInfo.InvariantCulture, text );
    }

    [Fact]
    public void NumberIsFixedLength()
    {
      Grid3DLength length = Convert( "2" );

      Assert.Equal( Grid3DLengthType.Pixel, length.LengthType );
      Assert.Equal( 2d, length.Value );
    }

    [Fact]
    public void StarNumberIsStarShare()
    {
      Grid3DLength length = Convert( "3*" );

      Assert.Equal( Grid3DLengthType.Star, length.LengthType );
      Assert.Equal( 3d, length.Value );
    }

    [Fact]
    public void LoneStarIsOneStarShare()
    {
      Grid3DLength length = Convert( "*" );

      Assert.Equal( Grid3DLengthType.Star, length.LengthType );
      Assert.Equal( 1d, length.Value );
    }

    [Fact]
    public void NumberIsReadInTheGivenCulture()
    {
      // In de-DE the comma is the decimal separator, so "2,5" reads as 2.5.
      Grid3DLength length = ( Grid3DLength )new Grid3DLengthConverter().ConvertFrom( null, new CultureInfo( "de-DE" ), "2,5" );

      Assert.Equal( Grid3DLengthType.Pixel, length.LengthType );
      Assert.Equal( 2.5d, length.Value );
    }

    [Fact]
    public void NumericValueIsFixedLength()
    {
      // An int, not a string, is passed, and it becomes a Pixel length of 4.
      Grid3DLength length = ( Grid3DLength )new Grid3DLengthConverter().ConvertFrom( null, CultureInfo.InvariantCulture, 4 );

      Assert.Equal( Grid3DLengthType.Pixel, length.LengthType );
      Assert.Equal( 4d, length.Value );
    }

    [Fact]
    public void TextThatIsNoLengthIsRefused()
    {
      ArgumentException e = Assert.Throws<ArgumentException>( () => Convert( "wide" ) );

      Assert.Equal( "value", e.ParamName );
      // StartsWith is used because ArgumentException adds the parameter name to its Message when
      // ParamName is set.
      Assert.StartsWith( "The Grid3DLength format is invalid.", e.Message );
    }
  }
}
