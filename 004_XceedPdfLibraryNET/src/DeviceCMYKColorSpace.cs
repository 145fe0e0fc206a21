/*
 * Converts DeviceCMYK operands to RGB colors through a shared singleton. The token and double-list
 * overloads check for four operands and pass them to the four-double overload, which clamps and
 * converts; GetPaint wraps the result in an RGBPaint.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class DeviceCMYKColorSpace : ColorSpace
  {
    #region Constants

    internal static readonly DeviceCMYKColorSpace Instance = new DeviceCMYKColorSpace( );

    internal const string Name = "DeviceCMYK";

    #endregion

    #region Constructors

    private DeviceCMYKColorSpace( )
    {
    }

    #endregion

    #region Methods

    internal static Color ColorFromParameters( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 4 )
        throw new ArgumentException( "DeviceCMYKColorSpace parameters must contain 4 items", "parameters" );

      // This type check means the casts below cannot throw.
      if( !parameters.All( p => p is NumberToken ) )
        throw new ArgumentException( "A DeviceCMYKColorSpace must have 4 NumberToken parameters.", "parameters" );

      double cyan = ( ( NumberToken )parameters[ 0 ] ).Data;
      double magenta = ( ( NumberToken )parameters[ 1 ] ).Data;
      double yellow = ( ( NumberToken )parameters[ 2 ] ).Data;
      double black = ( ( NumberToken )parameters[ 3 ] ).Data;

      return ColorFromParameters( cyan, magenta, yellow, black );
    }

    internal static Color ColorFromParameters( IList<double> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 4 )
        throw new ArgumentException( "DeviceCMYKColorSpace parameters must contain 4 items.", "parameters" );

      return ColorFromParameters( parameters[ 0 ], parameters[ 1 ], parameters[ 2 ], parameters[ 3 ] );
    }

    /// <summary>
    /// Each ink is clamped to [0,1], and each channel is 255 times the missing ink times the
    /// missing black, rounded. Example: C=0.5, M=0, Y=1, K=0.2 gives R=255*0.5*0.8=102,
    /// G=255*1*0.8=204, B=0. An input of 1.3 clamps to 1, and Math.Round sends midpoints to the
    /// even value, so 127.5 becomes 128.
    /// </summary>
    internal static Color ColorFromParameters( double cyan, double magenta, double yellow, double black )
    {
      double cyanClamped = Math.Max( 0, Math.Min( 1, cyan ) );
      double magentaClamped = Math.Max( 0, Math.Min( 1, magenta ) );
      double yellowClamped = Math.Max( 0, Math.Min( 1, yellow ) );
      double blackClamped = Math.Max( 0, Math.Min( 1, black ) );

      return new Color( ( byte )Math.Round( 255 * ( 1 - cyanClamped ) * ( 1 - blackClamped ) ),
                        ( byte )Math.Round( 255 * ( 1 - magentaClamped ) * ( 1 - blackClamped ) ),
                        ( byte )Math.Round( 255 * ( 1 - yellowClamped ) * ( 1 - blackClamped ) ) );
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
