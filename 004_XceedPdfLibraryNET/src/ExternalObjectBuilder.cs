/*
 * Serves as a base for processors whose only extension point is Build: every operator hook it
 * overrides is sealed and returns exactly what the base class returns for the same operator and
 * state, so a subclass cannot intercept or change how any of these operators is processed. The
 * constructor forwards all seven arguments unchanged to PageContentOperatorProcessorBase. Nothing
 * in this class calls Build, so when it runs is up to the caller.
 */
namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Abstract, so it is used only through subclasses, which inherit the sealed hooks below and must
  /// implement Build.
  /// </summary>
  internal abstract class ExternalObjectBuilder : PageContentOperatorProcessorBase
  {
    /// <summary>
    /// Takes no arguments and returns nothing, so a subclass works from what it was constructed
    /// with and exposes any result through its own members.
    /// </summary>
    internal abstract void Build();

    /// <summary>
    /// No argument is checked here; each is passed to the base constructor in the same position.
    /// </summary>
    protected ExternalObjectBuilder( PdfDocument document, IResourceProvider resourceProvider, IPageSpace pageSpace, IndirectObjectReference context, IGraphicsState state, MarkedContentScope markedContentScope, Page page )
        : base( document, resourceProvider, pageSpace, context, state, markedContentScope, page )
    {
    }

    /// <summary>
    /// Marked-content opening hooks, in the plain and the property-list form, are sealed
    /// pass-throughs, so marked-content handling is exactly the base class's for every subclass.
    /// </summary>
    protected sealed override IGraphicsState OnBeginMarkedContentOperator( BeginMarkedContentOperator op, IGraphicsState state )
    {
      return base.OnBeginMarkedContentOperator( op, state );
    }

    protected sealed override IGraphicsState OnBeginPropertiesMarkedContentOperator( BeginPropertiesMarkedContentOperator op, IGraphicsState state )
    {
      return base.OnBeginPropertiesMarkedContentOperator( op, state );
    }

    /// <summary>
    /// Opening a text object goes straight to the base; no subclass can add its own step to it.
    /// </summary>
    protected sealed override IGraphicsState OnBeginTextOperator( BeginTextOperator op, IGraphicsState state )
    {
      return base.OnBeginTextOperator( op, state );
    }

    /// <summary>
    /// Text-state hooks such as this one and the scaling, leading, rise and word spacing hooks
    /// further down return the base result unchanged.
    /// </summary>
    protected sealed override IGraphicsState OnCharacterSpacingOperator( CharacterSpacingOperator op, IGraphicsState state )
    {
      return base.OnCharacterSpacingOperator( op, state );
    }

    /// <summary>
    /// Fill colour hooks, whether device CMYK, gray or RGB, a named colour space or operand tokens,
    /// all defer to the base, so a subclass sees fill colour only through the state the base
    /// returns.
    /// </summary>
    protected sealed override IGraphicsState OnColorFillCMYK( ColorFillCMYK op, IGraphicsState state )
    {
      return base.OnColorFillCMYK( op, state );
    }

    protected sealed override IGraphicsState OnColorFillColorSpace( ColorFillColorSpace op, IGraphicsState state )
    {
      return base.OnColorFillColorSpace( op, state );
    }

    protected sealed override IGraphicsState OnColorFillFromColorSpace( ColorFillFromColorSpace op, IGraphicsState state )
    {
      return base.OnColorFillFromColorSpace( op, state );
    }

    protected sealed override IGraphicsState OnColorFillFromColorSpaceComplex( ColorFillFromColorSpaceComplex op, IGraphicsState state )
    {
      return base.OnColorFillFromColorSpaceComplex( op, state );
    }

    protected sealed override IGraphicsState OnColorFillGray( ColorFillGray op, IGraphicsState state )
    {
      return base.OnColorFillGray( op, state );
    }

    protected sealed override IGraphicsState OnColorFillRGB( ColorFillRGB op, IGraphicsState state )
    {
      return base.OnColorFillRGB( op, state );
    }

    /// <summary>
    /// The stroke colour hooks mirror the fill ones and are sealed the same way, keeping stroke and
    /// fill handling symmetric for every subclass.
    /// </summary>
    protected sealed override IGraphicsState OnColorStrokeCMYK( ColorStrokeCMYK op, IGraphicsState state )
    {
      return base.OnColorStrokeCMYK( op, state );
    }

    protected sealed override IGraphicsState OnColorStrokeColorSpace( ColorStrokeColorSpace op, IGraphicsState state )
    {
      return base.OnColorStrokeColorSpace( op, state );
    }

    protected sealed override IGraphicsState OnColorStrokeFromColorSpace( ColorStrokeFromColorSpace op, IGraphicsState state )
    {
      return base.OnColorStrokeFromColorSpace( op, state );
    }

    protected sealed override IGraphicsState OnColorStrokeFromColorSpaceComplex( ColorStrokeFromColorSpaceComplex op, IGraphicsState state )
    {
      return base.OnColorStrokeFromColorSpaceComplex( op, state );
    }

    protected sealed override IGraphicsState OnColorStrokeGray( ColorStrokeGray op, IGraphicsState state )
    {
      return base.OnColorStrokeGray( op, state );
    }

    protected sealed override IGraphicsState OnColorStrokeRGB( ColorStrokeRGB op, IGraphicsState state )
    {
      return base.OnColorStrokeRGB( op, state );
    }

    /// <summary>
    /// Concatenation with the transformation matrix is left to the base; a subclass cannot alter
    /// the matrix order or skip the update.
    /// </summary>
    protected sealed override IGraphicsState OnConcatenateMatrixOperator( ConcatenateMatrixOperator op, IGraphicsState state )
    {
      return base.OnConcatenateMatrixOperator( op, state );
    }

    /// <summary>
    /// The object-drawing hook also passes through unchanged, so a subclass cannot substitute its
    /// own handling of it.
    /// </summary>
    protected sealed override IGraphicsState OnDrawObjectOperator( DrawObjectOperator op, IGraphicsState state )
    {
      return base.OnDrawObjectOperator( op, state );
    }

    /// <summary>
    /// Closing marked content is likewise a sealed pass-through, pairing with the opening hooks
    /// above.
    /// </summary>
    protected sealed override IGraphicsState OnEndMarkedContentOperator( EndMarkedContentOperator op, IGraphicsState state )
    {
      return base.OnEndMarkedContentOperator( op, state );
    }

    /// <summary>
    /// Ending a text object returns the base state with no extra step.
    /// </summary>
    protected sealed override IGraphicsState OnEndTextOperator( EndTextOperator op, IGraphicsState state )
    {
      return base.OnEndTextOperator( op, state );
    }

    protected sealed override IGraphicsState OnHorizontalScalingOperator( HorizontalScalingOperator op, IGraphicsState state )
    {
      return base.OnHorizontalScalingOperator( op, state );
    }

    /// <summary>
    /// The marked-content point hook, with its property-list counterpart further down, forwards to
    /// the base like the opening and closing hooks.
    /// </summary>
    protected sealed override IGraphicsState OnMarkedContentPointOperator( MarkedContentPointOperator op, IGraphicsState state )
    {
      return base.OnMarkedContentPointOperator( op, state );
    }

    /// <summary>
    /// Text positioning and next-line hooks, including the two that also show a string, are sealed
    /// so line movement follows the base class only.
    /// </summary>
    protected sealed override IGraphicsState OnMoveTextPositionAndSetLeadingOperator( MoveTextPositionAndSetLeadingOperator op, IGraphicsState state )
    {
      return base.OnMoveTextPositionAndSetLeadingOperator( op, state );
    }

    protected sealed override IGraphicsState OnMoveTextPositionOperator( MoveTextPositionOperator op, IGraphicsState state )
    {
      return base.OnMoveTextPositionOperator( op, state );
    }

    protected sealed override IGraphicsState OnMoveToNextLineOperator( MoveToNextLineOperator op, IGraphicsState state )
    {
      return base.OnMoveToNextLineOperator( op, state );
    }

    protected sealed override IGraphicsState OnMoveToNextLineShowTextOperator( MoveToNextLineShowTextOperator op, IGraphicsState state )
    {
      return base.OnMoveToNextLineShowTextOperator( op, state );
    }

    protected sealed override IGraphicsState OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op, IGraphicsState state )
    {
      return base.OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( op, state );
    }

    /// <summary>
    /// The three Bézier hooks cover the c, v and y forms; each hands its operator to the base
    /// unchanged.
    /// </summary>
    protected sealed override IGraphicsState OnPathBezierCurveWithDualControlPointOperator( PathBezierCurveWithDualControlPointOperator op, IGraphicsState state )
    {
      return base.OnPathBezierCurveWithDualControlPointOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathBezierCurveWithEndControlPointOperator( PathBezierCurveWithEndControlPointOperator op, IGraphicsState state )
    {
      return base.OnPathBezierCurveWithEndControlPointOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathBezierCurveWithStartControlPointOperator( PathBezierCurveWithStartControlPointOperator op, IGraphicsState state )
    {
      return base.OnPathBezierCurveWithStartControlPointOperator( op, state );
    }

    /// <summary>
    /// Clipping, for both the non-zero and the even-odd instance, is handled by the base.
    /// </summary>
    protected sealed override IGraphicsState OnPathClippingOperator( PathClippingOperator op, IGraphicsState state )
    {
      return base.OnPathClippingOperator( op, state );
    }

    /// <summary>
    /// The painting hooks that close, fill or stroke the path, and the one that ends it with no
    /// painting, all return the base result.
    /// </summary>
    protected sealed override IGraphicsState OnPathCloseAndStrokeOperator( PathCloseAndStrokeOperator op, IGraphicsState state )
    {
      return base.OnPathCloseAndStrokeOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathCloseFillAndStrokeOperator( PathCloseFillAndStrokeOperator op, IGraphicsState state )
    {
      return base.OnPathCloseFillAndStrokeOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathCloseOperator( PathCloseOperator op, IGraphicsState state )
    {
      return base.OnPathCloseOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathFillAndStrokeOperator( PathFillAndStrokeOperator op, IGraphicsState state )
    {
      return base.OnPathFillAndStrokeOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathFillOperator( PathFillOperator op, IGraphicsState state )
    {
      return base.OnPathFillOperator( op, state );
    }

    /// <summary>
    /// Line cap, dash, join and miter limit hooks pass through; the miter limit operator handed to
    /// the base already carries a value of at least 1.
    /// </summary>
    protected sealed override IGraphicsState OnPathLineCapStyleOperator( PathLineCapStyleOperator op, IGraphicsState state )
    {
      return base.OnPathLineCapStyleOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathLineDashPatternOperator( PathLineDashPatternOperator op, IGraphicsState state )
    {
      return base.OnPathLineDashPatternOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathLineJoinStyleOperator( PathLineJoinStyleOperator op, IGraphicsState state )
    {
      return base.OnPathLineJoinStyleOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathLineMiterLimitOperator( PathLineMiterLimitOperator op, IGraphicsState state )
    {
      return base.OnPathLineMiterLimitOperator( op, state );
    }

    /// <summary>
    /// Path construction by line, move and rectangle is left to the base in the same way as the
    /// curve hooks.
    /// </summary>
    protected sealed override IGraphicsState OnPathLineToOperator( PathLineToOperator op, IGraphicsState state )
    {
      return base.OnPathLineToOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathMoveToOperator( PathMoveToOperator op, IGraphicsState state )
    {
      return base.OnPathMoveToOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathNoStrokeNoFillOperator( PathNoStrokeNoFillOperator op, IGraphicsState state )
    {
      return base.OnPathNoStrokeNoFillOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathRectOperator( PathRectOperator op, IGraphicsState state )
    {
      return base.OnPathRectOperator( op, state );
    }

    protected sealed override IGraphicsState OnPathStrokeOperator( PathStrokeOperator op, IGraphicsState state )
    {
      return base.OnPathStrokeOperator( op, state );
    }

    /// <summary>
    /// Line width likewise comes from the base's handling.
    /// </summary>
    protected sealed override IGraphicsState OnPathStrokeWidthOperator( PathStrokeWidthOperator op, IGraphicsState state )
    {
      return base.OnPathStrokeWidthOperator( op, state );
    }

    protected sealed override IGraphicsState OnPropertiesMarkedContentPointOperator( PropertiesMarkedContentPointOperator op, IGraphicsState state )
    {
      return base.OnPropertiesMarkedContentPointOperator( op, state );
    }

    /// <summary>
    /// Restore and save are sealed pass-throughs, so any saved-state bookkeeping is solely the base
    /// class's.
    /// </summary>
    protected sealed override IGraphicsState OnRestoreGraphicStateOperator( RestoreGraphicStateOperator op, IGraphicsState state )
    {
      return base.OnRestoreGraphicStateOperator( op, state );
    }

    protected sealed override IGraphicsState OnSaveGraphicStateOperator( SaveGraphicStateOperator op, IGraphicsState state )
    {
      return base.OnSaveGraphicStateOperator( op, state );
    }

    /// <summary>
    /// Showing text, plain or with positioning adjustments, is done by the base; a subclass gets no
    /// hook here to observe individual strings.
    /// </summary>
    protected sealed override IGraphicsState OnShowTextOperator( ShowTextOperator op, IGraphicsState state )
    {
      return base.OnShowTextOperator( op, state );
    }

    protected sealed override IGraphicsState OnShowTextWithPositioningOperator( ShowTextWithPositioningOperator op, IGraphicsState state )
    {
      return base.OnShowTextWithPositioningOperator( op, state );
    }

    /// <summary>
    /// Font and size selection is forwarded as is.
    /// </summary>
    protected sealed override IGraphicsState OnTextFontAndSizeOperator( TextFontAndSizeOperator op, IGraphicsState state )
    {
      return base.OnTextFontAndSizeOperator( op, state );
    }

    protected sealed override IGraphicsState OnTextLeadingOperator( TextLeadingOperator op, IGraphicsState state )
    {
      return base.OnTextLeadingOperator( op, state );
    }

    /// <summary>
    /// Setting the text matrix, rendering mode and rise are further text-state hooks, each
    /// returning the base result.
    /// </summary>
    protected sealed override IGraphicsState OnTextMatrixOperator( TextMatrixOperator op, IGraphicsState state )
    {
      return base.OnTextMatrixOperator( op, state );
    }

    protected sealed override IGraphicsState OnTextRenderingModeOperator( TextRenderingModeOperator op, IGraphicsState state )
    {
      return base.OnTextRenderingModeOperator( op, state );
    }

    protected sealed override IGraphicsState OnTextRiseOperator( TextRiseOperator op, IGraphicsState state )
    {
      return base.OnTextRiseOperator( op, state );
    }

    /// <summary>
    /// Word spacing closes the set of sealed hooks and, like the rest, returns what the base
    /// returns.
    /// </summary>
    protected sealed override IGraphicsState OnWordSpacingOperator( WordSpacingOperator op, IGraphicsState state )
    {
      return base.OnWordSpacingOperator( op, state );
    }
  }
}
