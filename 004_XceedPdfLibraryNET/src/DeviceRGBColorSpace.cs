/*
 * Turns three DeviceRGB operands into a Color and an RGBPaint through a shared singleton. The
 * token and double-list overloads check the count, and every path ends in the three-double
 * overload.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class DeviceRGBColorSpace : ColorSpace
  {
    #region Constants

    internal static readonly DeviceRGBColorSpace Instance = new DeviceRGBColorSpace( );

    internal const string Name = "DeviceRGB";
    #endregion

    #region Constructors
    private DeviceRGBColorSpace( )
    {
      
    }

    #endregion

    #region Methods

    internal static Color ColorFromParameters( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 3 )
      {
        throw new ArgumentException( "DeviceRGBColorSpace parameters must contain 3 items.", "parameters" );
      }

      // Elements are cast without a type check, so a non-number operand throws
      // InvalidCastException rather than ArgumentException.
      double red = ( ( NumberToken )parameters[ 0 ] ).Data;
      double green = ( ( NumberToken )parameters[ 1 ] ).Data;
      double blue = ( ( NumberToken )parameters[ 2 ] ).Data;

      return ColorFromParameters( red, green, blue );
    }

    internal static Color ColorFromParameters( IList<double> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 3 )
      {
        throw new ArgumentException( "DeviceRGBColorSpace parameters must contain 3 numbers.", "parameters" );
      }

      return ColorFromParameters( parameters[ 0 ], parameters[ 1 ], parameters[ 2 ] );
    }

    /// <summary>
    /// Each component is passed through MathUtils.Clamp with bounds 0 and 1 and handed to Color as
    /// a double, unlike the CMYK path, which builds bytes.
    /// </summary>
    internal static Color ColorFromParameters( double red, double green, double blue )
    {
      return new Color( MathUtils.Clamp( red, 0, 1 ), MathUtils.Clamp( green, 0, 1 ), MathUtils.Clamp( blue, 0, 1 ) );
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      Color color = ColorFromParameters( parameters );
      return new RGBPaint( color );
    }

    internal override string GetName()
    {
      return Name;
    }
    #endregion
  }
}
