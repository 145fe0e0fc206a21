/*
 * Converts between the graphics state and the drawing objects callers use, in both directions. On
 * the reading side, GetPen, GetFillBrush, TryGetFont and TryGetTextStyle build a Pen, Brush, Font
 * or TextStyle from the color spaces, line settings, font resource name and text parameters stored
 * in the state. On the writing side, SetPen, SetFillBrush, SetFont, SetTextRenderingMode and
 * ApplyTextStyleAndRotation push those objects back into the state. Each of these returns the
 * state to continue with, so callers must keep the returned value. Rotation is read and written
 * through the private matrix helpers, which measure angles in degrees from 0 up to 360.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class GraphicsStateExtensions
  {
    /// <summary>
    /// Tolerance in degrees used by AreClose when comparing rotation angles; two angles within
    /// 0.001 of each other count as equal.
    /// </summary>
    private const double EqualityThreshold = 0.001;

    internal static Brush GetFillBrush( this IGraphicsState state )
    {
      CheckState( state );

      return new Brush( state.GetFillPaint(), state.FillAlpha );
    }

    /// <summary>
    /// The pen's thickness and dash pattern are scaled by the current transformation matrix through
    /// TransformPen, while the brush from GetFillBrush is left untransformed.
    /// </summary>
    internal static Pen GetPen( this IGraphicsState state )
    {
      CheckState( state );

      return TransformPen( new Pen( state.LineCap, state.LineDashPattern, state.LineJoin, state.MiterLimit, state.GetStrokePaint(), state.StrokeAlpha, state.LineWidth ), state.CurrentTransformationMatrix );
    }

    /// <summary>
    /// Throwing wrapper over TryGetFont for callers that require a font; a font that cannot be
    /// resolved becomes an InvalidOperationException.
    /// </summary>
    internal static Font GetFont( this IGraphicsState state, IFontProvider fontProvider, IndirectObjectReference context )
    {
      Font font;
      if (state.TryGetFont( fontProvider, context, out font ))
        return font;

      throw new InvalidOperationException( "Failed to retrieve the font." );
    }

    /// <summary>
    /// Throwing wrapper over TryGetTextStyle; a missing font size or an unresolved font ends in an
    /// InvalidOperationException.
    /// </summary>
    internal static TextStyle GetTextStyle ( this IGraphicsState state, IFontProvider fontProvider, IndirectObjectReference context )
    {
      TextStyle textStyle;
      if (state.TryGetTextStyle( fontProvider, context, out textStyle ))
        return textStyle;

      throw new InvalidOperationException("Failed to retrieve the text style.");
    }

    internal static bool TryGetFont( this IGraphicsState state, IFontProvider fontProvider, IndirectObjectReference context, out Font font )
    {
      CheckState( state );
      if (fontProvider == null)
        throw new ArgumentNullException( "fontProvider" );

      string fontObjctName = state.TextFontObjectName;

      // A null or empty resource name returns false without asking the provider.
      if (!String.IsNullOrEmpty( fontObjctName ) && fontProvider.TryGetFont( fontObjctName, context, out font ))
        return true;

      font = null;
      return false;
    }

    internal static bool TryGetTextStyle( this IGraphicsState state, IFontProvider fontProvider, IndirectObjectReference context, out TextStyle textStyle)
    {
      CheckState( state );
      double? fontSize = state.TextFontSize;
      Font font;
      // A style is built only when the state has a font size and the font resolves. The provider
      // null check sits inside TryGetFont, so a state without a font size returns false before
      // that check runs.
      if (fontSize != null && state.TryGetFont( fontProvider, context, out font))
      {
        // The state keeps horizontal scaling as a fraction while TextStyle uses a percentage, so
        // 1.0 becomes 100; ApplyTextStyleAndRotation divides by 100 on the way back.
        textStyle = TextStyle.WithFont( font, fontSize.Value )
                             .SetCharacterSpacing( state.TextCharacterSpacing )
                             .SetWordSpacing( state.TextWordSpacing )
                             .SetLeading( state.TextLeading )
                             .SetHorizontalScaling( state.TextHorizontalScaling * 100 )
                             .SetTextRise( state.TextRise )
                             .SetTextKnockout( state.TextKnockout )
                             .SetRotationAngle( state.TextRenderingMatrix.GetRotationAngle() );

        // Mirrors SetTextRenderingMode, where a null pen or brush selects a mode without that
        // part. The clip modes, and any mode not listed, throw NotSupportedException instead of
        // returning false.
        switch (state.TextRenderingMode)
        {
          case TextRenderingMode.Fill:
            textStyle = textStyle.SetPenAndBrush( null, state.GetFillBrush() );
            break;
          case TextRenderingMode.Stroke:
            textStyle = textStyle.SetPenAndBrush( state.GetPen(), null );
            break;
          case TextRenderingMode.FillThenStroke:
            textStyle = textStyle.SetPenAndBrush( state.GetPen(), state.GetFillBrush() );
            break;
          case TextRenderingMode.Neither:
            textStyle = textStyle.SetPenAndBrush( null, null );
            break;
          case TextRenderingMode.FillClip:
          case TextRenderingMode.StrokeClip:
          case TextRenderingMode.FillThenStrokeClip:
          case TextRenderingMode.NeitherClip:
            throw new NotSupportedException( String.Format( "The text rendering mode {0} for clipping is not supported.", state.TextRenderingMode ) );
          default:
            throw new NotSupportedException( String.Format( "The text rendering mode {0} is not supported.", state.TextRenderingMode ) );
        }

        return true;
      }

      textStyle = null;
      return false;
    }

    /// <summary>
    /// Only fill and stroke alpha are taken from the external graphics state; any value it leaves
    /// unset keeps the current state's value.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, ExternalGraphicsState externalGraphicsState )
    {
      CheckState( state );
      if (externalGraphicsState == null)
        throw new ArgumentNullException( "externalGraphicsState" );

      if (externalGraphicsState.FillAlpha.HasValue)
        state = state.SetFillAlpha( externalGraphicsState.FillAlpha.Value );

      if (externalGraphicsState.StrokeAlpha.HasValue)
        state = state.SetStrokeAlpha( externalGraphicsState.StrokeAlpha.Value );

      return state;
    }

    internal static IGraphicsState SetFillBrush( this IGraphicsState state, Brush brush )
    {
      if (brush == null )
        throw new ArgumentNullException ( "brush" );

      return PaintHelper.SetFillPaint( CheckState( state ), brush.Paint );
    }

    internal static IGraphicsState SetStrokeBrush( this IGraphicsState state, Brush brush )
    {
      if (brush == null )
        throw new ArgumentNullException( "brush" );

      return PaintHelper.SetStrokePaint( CheckState( state ), brush.Paint );
    }

    /// <summary>
    /// Copies each pen setting into the state's line parameters and uses the pen's opacity as
    /// stroke alpha. The stroke paint is set last, through PaintHelper.
    /// </summary>
    internal static IGraphicsState SetPen( this IGraphicsState state, Pen pen )
    {
      if (pen == null)
        throw new ArgumentNullException( "pen" );

      return PaintHelper.SetStrokePaint( CheckState( state ).SetLineCap( pen.LineCapStyle )
                                                            .SetLineDashPattern( pen.LineDashPattern )
                                                            .SetLineJoin( pen.LineJoinStyle )
                                                            .SetMiterLimit( pen.MiterLimit )
                                                            .SetLineWidth( pen.Thickness )
                                                            .SetStrokeAlpha( pen.Opacity ), pen.Paint );
    }

    /// <summary>
    /// The state stores only the resource name the provider maps the font to, not the Font itself;
    /// TryGetFont turns that name back into a font through a provider.
    /// </summary>
    internal static IGraphicsState SetFont( this IGraphicsState state, Font font, IFontProvider fontProvider, IndirectObjectReference context )
    {
      CheckState(state);
      if (font == null)
        throw new ArgumentNullException("font");
      if (fontProvider == null)
        throw new ArgumentNullException("fontProvider");

      string fontObjecName = fontProvider.MapFont(font, context);

      return state.SetTextFontObjectName(fontObjecName);
    }

    /// <summary>
    /// Chooses the rendering mode from which of pen and brush are present, writing them into the
    /// state first. Both present gives FillThenStroke, pen only gives Stroke, brush only gives
    /// Fill, and neither gives Neither. Each becomes its Clip variant when clip is true.
    /// </summary>
    internal static IGraphicsState SetTextRenderingMode( this IGraphicsState state, Pen pen, Brush brush, bool clip )
    {
      CheckState( state );
      if (pen != null && brush != null)
        return state.SetPen( pen )
                    .SetFillBrush( brush )
                    .SetTextRenderingMode( clip ? TextRenderingMode.FillThenStrokeClip : TextRenderingMode.FillThenStroke );
      if (pen != null)
        return state.SetPen( pen )
                    .SetTextRenderingMode( clip ? TextRenderingMode.StrokeClip : TextRenderingMode.Stroke );
      if (brush != null)
        return state.SetFillBrush( brush )
                    .SetTextRenderingMode( clip ? TextRenderingMode.FillClip : TextRenderingMode.Fill );

      return state.SetTextRenderingMode( clip ? TextRenderingMode.NeitherClip : TextRenderingMode.Neither );
    }

    /// <summary>
    /// Writes every text setting of the style into the state, then makes the resulting rotation
    /// match textStyle.RotationAngle. The effective angle is the sum of the CTM and text matrix
    /// angles modulo 360.
    /// </summary>
    internal static IGraphicsState ApplyTextStyleAndRotation( this IGraphicsState state, TextStyle textStyle, IFontProvider fontProvider, IndirectObjectReference context)
    {
      if (textStyle == null)
        throw new ArgumentNullException( "textStyle" );

      IGraphicsState newState = CheckState( state )
                                     .SetTextCharacterSpacing( textStyle.CharacterSpacing )
                                     .SetFont( textStyle.Font, fontProvider, context )
                                     .SetTextFontSize( textStyle.FontSize )
                                     .SetTextHorizontalScaling( textStyle.HorizontalScaling / 100 )
                                     .SetTextKnockout( textStyle.TextKnockout )
                                     .SetTextLeading( textStyle.Leading )
                                     .SetTextRenderingMode( textStyle.Pen, textStyle.Brush, false )
                                     .SetTextRise( textStyle.TextRise )
                                     .SetTextWordSpacing( textStyle.WordSpacing );

      double ctmRotationAngle = newState.CurrentTransformationMatrix.GetRotationAngle();
      double tmRotationAngle = newState.TextMatrix.GetRotationAngle();
      double totalRotationAngle = (ctmRotationAngle + tmRotationAngle) % 360;
      double headerFooterTextRotationAngle = textStyle.RotationAngle;

      // Nothing changes when the effective angle is already within 0.001 degree of the requested
      // one.
      if (!totalRotationAngle.AreClose( headerFooterTextRotationAngle ))
      {
        // With an unrotated CTM, the rotation goes onto both the text matrix and the text line
        // matrix so they stay in step. Otherwise the CTM rotation is adjusted so that it plus the
        // text matrix angle gives the requested angle.
        if (ctmRotationAngle.AreClose( 0.0 ))
        {
          newState = newState.SetTextLineMatrix( newState.TextLineMatrix.SetRotationAngle( headerFooterTextRotationAngle ) )
                             .SetTextMatrix( newState.TextMatrix.SetRotationAngle( headerFooterTextRotationAngle ) );
        }
        else
        {
          // Adding 360 before the modulo keeps the result between 0 and 360. For example, a
          // requested 90 with a text matrix at 120 gives (90 - 120 + 360) % 360 = 330.
          double newCTMRotationAngle = (headerFooterTextRotationAngle - tmRotationAngle + 360) % 360;
          newState = newState.SetCurrentTransformationMatrix( newState.CurrentTransformationMatrix.SetRotationAngle( newCTMRotationAngle ) );
        }
      }

      return newState;
    }

    /// <summary>
    /// Resolves the fill color tokens through the fill color space; GetStrokePaint does the same
    /// for stroking.
    /// </summary>
    private static Paint GetFillPaint( this IGraphicsState state )
    {
      return state.FillColorSpace.GetPaint( state.FillColorTokens );
    }

    private static Paint GetStrokePaint( this IGraphicsState state )
    {
      return state.StrokeColorSpace.GetPaint( state.StrokeColorTokens );
    }

    private static IGraphicsState CheckState( IGraphicsState state )
    {
      if (state == null)
        throw new ArgumentNullException( "state" );

      return state;
    }

    private static bool AreClose( this double x, double y )
    {
      return Math.Abs( x - y ) <= EqualityThreshold;
    }

    /// <summary>
    /// Returns the angle of the first column vector in degrees, mapped into 0 up to 360. SkewY 1
    /// with ScaleX 0 gives 90, while SkewY -1 with ScaleX 0 gives -90, which becomes 270. A null
    /// matrix counts as unrotated.
    /// </summary>
    private static double GetRotationAngle( this Matrix matrix )
    {
      if (matrix == null)
        return 0;

      var angle = Math.Atan2( matrix.SkewY, matrix.ScaleX ) * 180 / Math.PI;
      if (angle < 0.0)
      {
        angle += 360;
      }
      return angle;
    }

    /// <summary>
    /// Keeps the translation, scale and shear of the matrix and replaces only its rotation part; a
    /// null matrix is returned as is.
    /// </summary>
    private static Matrix SetRotationAngle( this Matrix matrix, double angleDegrees )
    {
      if (matrix == null)
        return matrix;

      // Take the matrix apart
      Matrix translationMatrix;
      Matrix scaleMatrix;
      Matrix shearMatrix;
      Matrix rotationMatrix;
      matrix.Decompose( out translationMatrix, out scaleMatrix, out shearMatrix, out rotationMatrix );

      // Create a new rotation matrix from the angle
      double angleRadians = angleDegrees * Math.PI / 180; // Convert to radians

      // Rounding to six decimals turns values such as the cosine of 90 degrees, about 6e-17 in
      // double arithmetic, into exactly 0.
      var newSinAngle = Math.Round( Math.Sin( angleRadians ), 6 );
      var newCosAngle = Math.Round( Math.Cos( angleRadians ), 6 );

      rotationMatrix = new Matrix( newCosAngle, newCosAngle, -newSinAngle, newSinAngle, 0, 0 );

      // Put the matrix back together
      return Matrix.Combine( translationMatrix, scaleMatrix, shearMatrix, rotationMatrix );
    }

    /// <summary>
    /// A null pen or an identity matrix leaves the pen unchanged; otherwise thickness and dash
    /// lengths grow with the matrix's uniform scale.
    /// </summary>
    private static Pen TransformPen( Pen pen, Matrix matrix )
    {
      if (pen == null || Matrix.IsIdentity( matrix ))
        return pen;

      double scaleFactor = matrix.GetScaleFactor();
      
      return pen.SetThickness( pen.Thickness * scaleFactor )
                .SetLineDashPattern( pen.LineDashPattern.TransformDashPattern( scaleFactor ) );
    }

    /// <summary>
    /// Takes the square root of the absolute determinant, the average linear scale of the matrix. A
    /// uniform scale of 2 has determinant 4 and gives 2, so a 1-unit pen becomes 2 units thick.
    /// Math.Abs covers reflections, which have a negative determinant.
    /// </summary>
    private static double GetScaleFactor( this Matrix matrix )
    {
      return Math.Sqrt( Math.Abs( matrix.ScaleX * matrix.ScaleY - matrix.SkewY * matrix.SkewX ) );
    }

    /// <summary>
    /// An empty dash array is returned unchanged. Otherwise each dash and gap length and the phase
    /// are multiplied, so [3, 1] with phase 0 at factor 2 becomes [6, 2].
    /// </summary>
    private static DashPattern TransformDashPattern( this DashPattern dashPattern, double scaleFactor )
    {
      if (dashPattern.Array.Length == 0)
        return dashPattern;

      return new DashPattern( dashPattern.Array.Select( value => value * scaleFactor ).ToArray(), dashPattern.Phase * scaleFactor );
    }
  }
}
