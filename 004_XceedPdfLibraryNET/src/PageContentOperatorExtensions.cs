/*
 * Applies page-content operators to a graphics state by chaining the state's setter calls and
 * returning the result of the last one, so a caller must carry the returned state forward.
 * Compound text operators are built from simpler ones applied in sequence: the leading-and-move
 * form becomes a leading change then a move, the next-line form becomes a move by the negated
 * leading, and the show-text forms reuse that next-line move. Device colour operators fix a device
 * colour space and wrap their components as number tokens. Named colour spaces and external
 * graphics states are looked up through the resource provider, with the given context passed
 * along. The private checks turn a null state, operator or provider into ArgumentNullException.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal static class PageContentOperatorExtensions
  {
    /// <summary>
    /// Resets both the text matrix and the text line matrix to identity, so text space coincides
    /// with user space at the start of every text object instead of keeping the matrices left by an
    /// earlier one.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, BeginTextOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state
        .SetTextMatrix( Matrix.Identity )
        .SetTextLineMatrix( Matrix.Identity );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, CharacterSpacingOperator op )
    {
      return CheckState( state ).SetTextCharacterSpacing( CheckOperator( op ).Spacing );
    }

    /// <summary>
    /// Components are stored in cyan, magenta, yellow, black order as number tokens, the same token
    /// form that the token-list overloads below pass through.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillCMYK op )
    {
      return CheckState( state )
        .SetFillColorSpace( DeviceCMYKColorSpace.Instance )
        .SetFillColorTokens( new IToken[] { new NumberToken( op.Cyan ), new NumberToken( op.Magenta ), new NumberToken( op.Yellow ), new NumberToken( op.Black ) } );
    }

    /// <summary>
    /// Only the fill colour space changes; the current fill tokens are not touched here. The name
    /// is resolved by the resource provider with the context passed along.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillColorSpace op, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      CheckState( state );
      CheckOperator( op );
      CheckResourceProvider( resourceProvider );

      return state.SetFillColorSpace( resourceProvider.GetColorSpace( op.ColorSpaceName, context ) );
    }

    /// <summary>
    /// Stores the operand tokens as given and leaves the fill colour space as previously set; the
    /// complex form below does exactly the same.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillFromColorSpace op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.SetFillColorTokens( op.Tokens );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillFromColorSpaceComplex op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.SetFillColorTokens( op.Tokens );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillGray op )
    {
      return CheckState( state )
        .SetFillColorSpace( DeviceGrayColorSpace.Instance )
        .SetFillColorTokens( new IToken[] { new NumberToken( op.Gray ) } );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorFillRGB op )
    {
      return CheckState( state )
        .SetFillColorSpace( DeviceRGBColorSpace.Instance )
        .SetFillColorTokens( new IToken[] { new NumberToken( op.Red ), new NumberToken( op.Green ), new NumberToken( op.Blue ) } );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeCMYK op )
    {
      return CheckState( state )
        .SetStrokeColorSpace( DeviceCMYKColorSpace.Instance )
        .SetStrokeColorTokens( new IToken[] { new NumberToken( op.Cyan ), new NumberToken( op.Magenta ), new NumberToken( op.Yellow ), new NumberToken( op.Black ) } );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeColorSpace op, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      CheckState( state );
      CheckOperator( op );
      CheckResourceProvider( resourceProvider );

      return state.SetStrokeColorSpace( resourceProvider.GetColorSpace( op.ColorSpaceName, context ) );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeFromColorSpace op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.SetStrokeColorTokens( op.Tokens );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeFromColorSpaceComplex op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.SetStrokeColorTokens( op.Tokens );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeGray op )
    {
      return CheckState( state )
        .SetStrokeColorSpace( DeviceGrayColorSpace.Instance )
        .SetStrokeColorTokens( new IToken[] { new NumberToken( op.Gray ) } );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, ColorStrokeRGB op )
    {
      return CheckState( state )
        .SetStrokeColorSpace( DeviceRGBColorSpace.Instance )
        .SetStrokeColorTokens( new IToken[] { new NumberToken( op.Red ), new NumberToken( op.Green ), new NumberToken( op.Blue ) } );
    }

    /// <summary>
    /// The operator's matrix is put on the left, op × CTM, which is the order the PDF cm operator
    /// defines, so the new transform acts inside the coordinate system already set up by the
    /// current matrix.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, ConcatenateMatrixOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.SetCurrentTransformationMatrix( op.Matrix.Multiply( state.CurrentTransformationMatrix ) );
    }

    /// <summary>
    /// Resolves the named parameter dictionary through the resource provider, then hands it to the
    /// Apply overload that takes that object, which decides which state entries change.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, GraphicsStateParameterOperator op, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      CheckState( state );
      CheckOperator( op );
      CheckResourceProvider( resourceProvider );

      var egs = resourceProvider.GetExternalGraphicsState( op.Name, context );
      return state.Apply( egs );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, HorizontalScalingOperator op )
    {
      return CheckState( state ).SetTextHorizontalScaling( CheckOperator( op ).Scale );
    }

    /// <summary>
    /// Sets the leading to the negated vertical offset, then moves; for 0 -14 the leading becomes
    /// 14 and the line moves down 14. The cast picks the plain move overload; without it overload
    /// resolution would choose this method again and recurse without end.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, MoveTextPositionAndSetLeadingOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state
        .Apply( new TextLeadingOperator( -op.Translation.Y ) )
        .Apply( (MoveTextPositionOperator)op );
    }

    /// <summary>
    /// The translation is put in front of the text line matrix and both matrices receive the
    /// product, so any advance left in the text matrix by earlier glyphs is discarded. Example:
    /// with a line matrix translating to (72, 700), an offset of (0, -14) gives a translation to
    /// (72, 686) for both.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, MoveTextPositionOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      Point translation = op.Translation;
      Matrix textLineMatrix = state.TextLineMatrix;
      Matrix translationMatrix = Matrix.Identity.SetTranslate( translation.X, translation.Y );

      return state
        .SetTextMatrix( translationMatrix.Multiply( textLineMatrix ) )
        .SetTextLineMatrix( translationMatrix.Multiply( textLineMatrix ) );
    }

    /// <summary>
    /// Moves by zero horizontally and by minus the current leading; with a leading of 14 this
    /// lowers the line by 14 units, and with a leading of 0 the position does not change.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, MoveToNextLineOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.Apply( new MoveTextPositionOperator( new Point( 0, -state.TextLeading ) ) );
    }

    /// <summary>
    /// Only the move to the next line changes state here; no text is read from the operator.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, MoveToNextLineShowTextOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.Apply( MoveToNextLineOperator.Instance );
    }

    /// <summary>
    /// Word spacing and character spacing are set before the move; the move itself does not depend
    /// on them.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state
        .Apply( new WordSpacingOperator( op.WordSpacing ) )
        .Apply( new CharacterSpacingOperator( op.CharacterSpacing ) )
        .Apply( MoveToNextLineOperator.Instance );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, PathLineCapStyleOperator op )
    {
      return CheckState( state ).SetLineCap( CheckOperator( op ).LineCapStyle );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, PathLineDashPatternOperator op )
    {
      return CheckState( state ).SetLineDashPattern( CheckOperator( op ).Pattern );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, PathLineJoinStyleOperator op )
    {
      return CheckState( state ).SetLineJoin( CheckOperator( op ).LineJoinStyle );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, PathLineMiterLimitOperator op )
    {
      return CheckState( state ).SetMiterLimit( CheckOperator( op ).MiterLimit );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, PathStrokeWidthOperator op )
    {
      return CheckState( state ).SetLineWidth( CheckOperator( op ).Width );
    }

    /// <summary>
    /// The result of Restore, not the input state, is the state to continue with.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, RestoreGraphicStateOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.Restore();
    }

    internal static IGraphicsState Apply( this IGraphicsState state, SaveGraphicStateOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state.Save();
    }

    /// <summary>
    /// Records the font resource name and size only; no font is resolved here.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, TextFontAndSizeOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state
        .SetTextFontObjectName( op.FontObjectName )
        .SetTextFontSize( op.FontSize );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, TextLeadingOperator op )
    {
      return CheckState( state ).SetTextLeading( CheckOperator( op ).Leading );
    }

    /// <summary>
    /// Replaces both matrices with the operand matrix rather than combining it with the current
    /// ones, unlike the move overloads.
    /// </summary>
    internal static IGraphicsState Apply( this IGraphicsState state, TextMatrixOperator op )
    {
      CheckState( state );
      CheckOperator( op );

      return state
        .SetTextMatrix( op.Matrix )
        .SetTextLineMatrix( op.Matrix );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, TextRenderingModeOperator op )
    {
      return CheckState( state ).SetTextRenderingMode( CheckOperator( op ).Mode );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, TextRiseOperator op )
    {
      return CheckState( state ).SetTextRise( CheckOperator( op ).Rise );
    }

    internal static IGraphicsState Apply( this IGraphicsState state, WordSpacingOperator op )
    {
      return CheckState( state ).SetTextWordSpacing( CheckOperator( op ).Spacing );
    }

    /// <summary>
    /// Returns the operator typed as its own class, so a call can check it and read a property in
    /// one expression, as in CheckOperator( op ).Spacing.
    /// </summary>
    private static T CheckOperator<T>( T op ) where T : PageContentOperator
    {
      return op ?? throw new ArgumentNullException( nameof( op ) );
    }

    private static IResourceProvider CheckResourceProvider( IResourceProvider resourceProvider )
    {
      return resourceProvider ?? throw new ArgumentNullException( nameof( resourceProvider ) );
    }

    private static IGraphicsState CheckState( IGraphicsState state )
    {
      return state ?? throw new ArgumentNullException( nameof( state ) );
    }
  }
}
