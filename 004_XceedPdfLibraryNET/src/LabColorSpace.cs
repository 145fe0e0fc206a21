/*
 * Converts colour values given in L*a*b* form into RGB paints. The constructor reads the colour
 * space's dictionary once: it requires a three-number white point, and it takes an optional black
 * point and an optional four-number range for the a and b components, which defaults to -100 to
 * 100. GetPaint clips each incoming component and derives X, Y and Z through GInverse. It then
 * scales them by the white point and hands the three results to DeviceRGBColorSpace as its
 * components.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class LabColorSpace : ColorSpace
  {
    #region Public Fields

    internal const string Name = "Lab";
    #endregion

    #region Private Fields

    private double[] m_whitePoint;
    private double[] m_blackPoint;
    /// <summary>
    /// Holds two entries: index 0 clips the a component and index 1 clips the b component, while L
    /// is always clipped to 0..100 on its own in GetPaint.
    /// </summary>
    private Range[] m_ranges;

    #endregion

    #region Constructors

    internal LabColorSpace( IList<IToken> data )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      // Expects exactly two entries: the Lab name token followed by its dictionary.
      if( data.Count != 2 )
        throw new ArgumentException( "A LabColorSpace must be initialized with 2 parameters.", "data" );

      var nameToken = data[ 0 ] as NameToken;
      if( nameToken == null || nameToken.Data != Name )
        throw new ArgumentException( "A LabColorSpace first parameter must be the LabColorSpace.Name.", "data" );

      var dataToken = data[ 1 ] as DictionaryToken;
      if( dataToken == null )
        throw new ArgumentException( "A LabColorSpace second parameter must be the DictionaryToken.", "data" );

      IToken whitePointToken;
      if( dataToken.Data.TryGetValue( NameToken.WhitePoint, out whitePointToken ) )
      {
        var whitePointArrayToken = whitePointToken as ArrayToken;
        // Any other shape is rejected, and so is a missing key below, because GetPaint indexes all
        // three white point entries.
        if( whitePointArrayToken != null && whitePointArrayToken.Length == 3 && whitePointArrayToken.Data.All( p => p is NumberToken ) )
        {
          m_whitePoint = whitePointArrayToken.Data.Select( p => ( (NumberToken)p ).Data ).ToArray();
        }
        else
        {
          throw new ArgumentException( "A LabColorSpace must contain a WhitePoint value and the content must be 3 NumberTokens.", "data" );
        }
      }
      else
      {
        throw new ArgumentException( "A LabColorSpace must contain a WhitePoint value and the content must be 3 NumberTokens.", "data" );
      }

      IToken blackPointToken;
      if( dataToken.Data.TryGetValue( NameToken.BlackPoint, out blackPointToken ) )
      {
        var blackPointArrayToken = blackPointToken as ArrayToken;
        if( blackPointArrayToken == null || blackPointArrayToken.Length != 3 || !blackPointArrayToken.Data.All( p => p is NumberToken ) )
          throw new ArgumentException( "A LabColorSpace BlackPoint's content must be 3 NumberTokens.", "data" );

        m_blackPoint = blackPointArrayToken.Data.Select( p => ( (NumberToken)p ).Data ).ToArray();
      }
      else
      {
        // Without a BlackPoint entry the default is three zeros.
        m_blackPoint = new double[ 3 ];
      }

      IToken rangeToken;
      if( dataToken.Data.TryGetValue( NameToken.Range, out rangeToken ) )
      {
        var rangeArrayToken = rangeToken as ArrayToken;
        if( rangeArrayToken == null || rangeArrayToken.Length != 4 || !rangeArrayToken.Data.All( p => p is NumberToken ) )
          throw new ArgumentException( "A LabColorSpace Range's content must be 4 NumberTokens.", "data" );

        // The four range numbers pair up in order as amin, amax, bmin, bmax.
        m_ranges = new[]
        {
          new Range( ((NumberToken)rangeArrayToken.Data[ 0 ]).Data, ((NumberToken)rangeArrayToken.Data[ 1 ]).Data ),
          new Range( ((NumberToken)rangeArrayToken.Data[ 2 ]).Data, ((NumberToken)rangeArrayToken.Data[ 3 ]).Data )
        };
      }
      else
      {
        m_ranges = new[]
        {
          new Range( -100d, 100d ),
          new Range( -100d, 100d )
        };
      }
    }

    #endregion

    #region Internal Methods

    internal override string GetName()
    {
      return Name;
    }

    internal override Paint GetPaint( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 3 )
        throw new ArgumentException( "LabColorSpace must contain 3 parameters.", "parameters" );

      // A parameter that is not a number fails the cast with InvalidCastException rather than an
      // ArgumentException.
      var lParam = new Range( 0, 100 ).ClipToRange( ( (NumberToken)parameters[ 0 ] ).Data );
      var aParam = m_ranges[ 0 ].ClipToRange( ( (NumberToken)parameters[ 1 ] ).Data );
      var bParam = m_ranges[ 1 ].ClipToRange( ( (NumberToken)parameters[ 2 ] ).Data );

      // Worked example: L=100, a=0, b=0 gives X=Y=Z=116/116=1, and GInverse(1)=1, so the result
      // equals the white point. L=0 gives 16/116≈0.138, which is below the threshold, so GInverse
      // returns 3·(6/29)²·(0.138−0.138)=0.
      var X = ( lParam + 16 ) / 116 + aParam / 500;
      var Y = ( lParam + 16 ) / 116;
      var Z = ( lParam + 16 ) / 116 - ( bParam / 200 );

      var rParam = m_whitePoint[ 0 ] * GInverse( X );
      var gParam = m_whitePoint[ 1 ] * GInverse( Y );
      var bParam2 = m_whitePoint[ 2 ] * GInverse( Z );

      var rgb = DeviceRGBColorSpace.ColorFromParameters( new[] { rParam, gParam, bParam2 } );
      return new RGBPaint( rgb );
    }

    #endregion

    #region Private Methods

    private static double GInverse( double value )
    {
      // Below 6/29 the cube is replaced by a straight line. Both branches give about 0.008856 at
      // 6/29, so the curve has no jump there.
      const double tresholdValue = 6d / 29d;

      return ( value > tresholdValue )
      ? value * value * value
      : 3d * tresholdValue * tresholdValue * ( value - 4d / 29d );
    }

    #endregion
  }
}
