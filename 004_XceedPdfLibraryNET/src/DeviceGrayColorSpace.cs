/*
 * Converts a single DeviceGray operand into a color or a paint through a shared singleton.
 * GrayFromParameters checks the token list and extracts the number, and both the Color overloads
 * and GetPaint reuse it.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class DeviceGrayColorSpace : ColorSpace
  {
    #region Constants

    internal static readonly DeviceGrayColorSpace Instance = new DeviceGrayColorSpace( );

    internal const string Name = "DeviceGray";

    #endregion

    #region Constructors

    private DeviceGrayColorSpace( )
    {
    }

    #endregion

    #region Methods

    internal static Color ColorFromParameters( IList<IToken> parameters )
    {
      return ColorFromParameters( GrayFromParameters( parameters ) );
    }

    /// <summary>
    /// Requires exactly one NumberToken; the value is returned without clamping.
    /// </summary>
    internal static double GrayFromParameters( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new ArgumentException( "DeviceGrayColorSpace parameters must contain 1 item.", "parameters" );

      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new ArgumentException( "A DeviceGrayColorSpace must have 1 NumberToken parameter.", "parameters" );

      return numberToken.Data;
    }

    internal static Color ColorFromParameters( IList<double> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new ArgumentException( "DeviceGrayColorSpace parameters must contain 1 item.", "parameters" );

      return ColorFromParameters( parameters[ 0 ] );
    }

    /// <summary>
    /// Passes the gray level straight to the Color constructor; no clamping happens here.
    /// </summary>
    internal static Color ColorFromParameters( double gray )
    {
      return new Color( gray );
    }

    /// <summary>
    /// Unlike the CMYK and RGB device spaces, painting yields a GrayPaint of the raw value rather
    /// than an RGBPaint.
    /// </summary>
    internal override Paint GetPaint( IList<IToken> parameters )
    {
      double gray = GrayFromParameters( parameters );
      return new GrayPaint( gray );
    }

    internal override string GetName()
    {
      return Name;
    }
    #endregion
  }
}
