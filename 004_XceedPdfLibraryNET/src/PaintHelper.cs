/*
 * Translates the three supported paint kinds (pattern, RGB and gray) into either graphics-state
 * updates or content-stream colour operators, for fill and stroke alike. The state setters select
 * the colour space first and then set the colour tokens on the state that call returns. The
 * operator producers are lazy iterators, which the Append methods drain into the caller's list.
 * The default-appearance writer handles only RGB and gray. Any other paint, null included, ends in
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class PaintHelper
  {
    #region Internal Methods

    internal static IGraphicsState SetFillPaint( IGraphicsState state, Paint paint )
    {
      if( state == null )
        throw new ArgumentNullException( "state" );

      var pattern = paint as PatternPaint;
      if( pattern != null )
        return state.SetFillColorSpace( new PatternColorSpace( null ) ).SetFillColorTokens( pattern.Tokens );

      var rgb = paint as RGBPaint;
      if( rgb != null )
        return state.SetFillColorSpace( DeviceRGBColorSpace.Instance ).SetFillColorTokens( GetRgbColorTokens( rgb.Color ) );

      var gray = paint as GrayPaint;
      if( gray != null )
        return state.SetFillColorSpace( DeviceGrayColorSpace.Instance ).SetFillColorTokens( GetGrayColorTokens( gray.Gray ) );

      throw new NotSupportedException( "Unexpected paint type." );
    }

    internal static IGraphicsState SetStrokePaint( IGraphicsState state, Paint paint )
    {
      if( state == null )
        throw new ArgumentNullException( "state" );

      var pattern = paint as PatternPaint;
      if( pattern != null )
        return state.SetStrokeColorSpace( new PatternColorSpace( null ) ).SetStrokeColorTokens( pattern.Tokens );

      var rgb = paint as RGBPaint;
      if( rgb != null )
        return state.SetStrokeColorSpace( DeviceRGBColorSpace.Instance ).SetStrokeColorTokens( GetRgbColorTokens( rgb.Color ) );

      var gray = paint as GrayPaint;
      if( gray != null )
        return state.SetStrokeColorSpace( DeviceGrayColorSpace.Instance ).SetStrokeColorTokens( GetGrayColorTokens( gray.Gray ) );

      throw new NotSupportedException( "Unexpected paint type." );
    }

    internal static void AppendFillOperators( IList<PageContentOperator> operators, Paint paint )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      // GetFillOperators is an iterator, so an unsupported paint throws here during enumeration.
      // No operator has been added by then, because the throw comes before any yield.
      foreach( var item in GetFillOperators( paint ) )
      {
        operators.Add( item );
      }
    }

    internal static void AppendStrokeOperators( IList<PageContentOperator> operators, Paint paint )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      foreach( var item in GetStrokeOperators( paint ) )
      {
        operators.Add( item );
      }
    }

    internal static void WriteDefaultAppearanceFillOperators( PageContentOperatorStringWriter writer, Paint paint )
    {
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // Pattern paints are not accepted here and fall through to the exception.
      var rgb = paint as RGBPaint;
      if( rgb != null )
      {
        writer.Write( new ColorFillRGB( rgb.Color ) );
        return;
      }

      var gray = paint as GrayPaint;
      if( gray != null )
      {
        writer.Write( new ColorFillGray( gray.Gray ) );
        return;
      }

      throw new NotSupportedException( "Unexpected default appearance paint type." );
    }

    /// <summary>
    /// As an iterator, this method runs its type checks and its final throw only when the sequence
    /// is enumerated, not when it is called.
    /// </summary>
    internal static IEnumerable<PageContentOperator> GetFillOperators( Paint paint )
    {
      var pattern = paint as PatternPaint;
      if( pattern != null )
      {
        // The colour space operator must come first so that the following colour operator is read
        // against the Pattern space.
        yield return new ColorFillColorSpace( PatternColorSpace.Name );
        yield return new ColorFillFromColorSpaceComplex( pattern.Tokens );
        yield break;
      }

      var rgb = paint as RGBPaint;
      if( rgb != null )
      {
        yield return new ColorFillRGB( rgb.Color );
        yield break;
      }

      var gray = paint as GrayPaint;
      if( gray != null )
      {
        yield return new ColorFillGray( gray.Gray );
        yield break;
      }

      throw new NotSupportedException( "Unexpected paint type." );
    }

    internal static IEnumerable<PageContentOperator> GetStrokeOperators( Paint paint )
    {
      var pattern = paint as PatternPaint;
      if( pattern != null )
      {
        yield return new ColorStrokeColorSpace( PatternColorSpace.Name );
        yield return new ColorStrokeFromColorSpaceComplex( pattern.Tokens );
        yield break;
      }

      var rgb = paint as RGBPaint;
      if( rgb != null )
      {
        yield return new ColorStrokeRGB( rgb.Color );
        yield break;
      }

      var gray = paint as GrayPaint;
      if( gray != null )
      {
        yield return new ColorStrokeGray( gray.Gray );
        yield break;
      }

      throw new NotSupportedException( "Unexpected paint type." );
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Copies the component values unchanged into three number tokens, in R, G, B order.
    /// </summary>
    private static IToken[] GetRgbColorTokens( Color color )
    {
      return new IToken[]
      {
        new NumberToken( color.R ),
        new NumberToken( color.G ),
        new NumberToken( color.B ),
      };
    }

    private static IToken[] GetGrayColorTokens( double gray )
    {
      return new IToken[]
      {
        new NumberToken( gray ),
      };
    }

    #endregion
  }
}
