/*
 * Declares one Visit method per content-stream operator class. The methods are grouped as marked
 * content, color, XObjects and inline images, graphics state parameters, path construction and
 * painting, line style, and text. An implementation handles each parsed operator kind in its own
 * method. A new operator kind needs a method here, which every implementing class must then
 * provide.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 4.4 Content Streams, "PDF Reference, Fifth Edition, Version 1.6".
  internal interface IPageContentOperatorVisitor
  {
    // 4.8.2 Marked-Content Elements.
    void VisitBeginMarkedContentOperator( BeginMarkedContentOperator op );
    /// <summary>
    /// BDC differs from BMC by carrying a property list, given either inline or as a name in the
    /// Properties resources.
    /// </summary>
    void VisitBeginPropertiesMarkedContentOperator( BeginPropertiesMarkedContentOperator op );
    void VisitEndMarkedContentOperator( EndMarkedContentOperator op );
    /// <summary>
    /// MP and DP mark a single point rather than opening a scope, so no end operator pairs with
    /// them.
    /// </summary>
    void VisitMarkedContentPointOperator( MarkedContentPointOperator op );
    void VisitPropertiesMarkedContentPointOperator( PropertiesMarkedContentPointOperator op );

    // 4.4.1 Color Operators.
    void VisitColorFillColorSpace( ColorFillColorSpace op );
    /// <summary>
    /// Fill and stroke methods come in pairs; in the operator strings, lowercase names set the fill
    /// color and uppercase names set the stroke color, for example k versus K.
    /// </summary>
    void VisitColorFillCMYK( ColorFillCMYK op );
    void VisitColorFillFromColorSpace( ColorFillFromColorSpace op );
    /// <summary>
    /// scn, unlike sc, also accepts Pattern, Separation, DeviceN and ICCBased color spaces, and can
    /// end with a pattern name.
    /// </summary>
    void VisitColorFillFromColorSpaceComplex( ColorFillFromColorSpaceComplex op );
    void VisitColorFillGray( ColorFillGray op );
    void VisitColorFillRGB( ColorFillRGB op );
    void VisitColorStrokeColorSpace( ColorStrokeColorSpace op );
    void VisitColorStrokeCMYK( ColorStrokeCMYK op );
    void VisitColorStrokeFromColorSpace( ColorStrokeFromColorSpace op );
    void VisitColorStrokeFromColorSpaceComplex( ColorStrokeFromColorSpaceComplex op );
    void VisitColorStrokeGray( ColorStrokeGray op );
    void VisitColorStrokeRGB( ColorStrokeRGB op );

    // 4.4.2 Drawing Objects (XObjects) and In-line Images.
    void VisitDrawObjectOperator( DrawObjectOperator op );
    /// <summary>
    /// Covers the whole BI, ID, EI sequence; the interface has no separate method for ID or EI.
    /// </summary>
    void VisitInlineImageOperator( InlineImageOperator op );

    // 4.3.3 Graphics State Parameter Dictionaries.
    void VisitGraphicsStateParameterOperator( GraphicsStateParameterOperator op );

    //  4.3.1 Graphics State Operators, 4.3.6 Path Construction Operators
    void VisitConcatenateMatrixOperator( ConcatenateMatrixOperator op );
    void VisitPathBezierCurveWithDualControlPointOperator( PathBezierCurveWithDualControlPointOperator op );
    void VisitPathBezierCurveWithEndControlPointOperator( PathBezierCurveWithEndControlPointOperator op );
    void VisitPathBezierCurveWithStartControlPointOperator( PathBezierCurveWithStartControlPointOperator op );
    void VisitPathCloseAndStrokeOperator( PathCloseAndStrokeOperator op );
    /// <summary>
    /// This single clipping method serves both W and W* from PageContentOperatorType; the clip
    /// takes effect after the next path-painting operator, such as n.
    /// </summary>
    void VisitPathClippingOperator( PathClippingOperator op );
    void VisitPathCloseFillAndStrokeOperator( PathCloseFillAndStrokeOperator op );
    void VisitPathCloseOperator( PathCloseOperator op );
    void VisitPathFillAndStrokeOperator( PathFillAndStrokeOperator op );
    void VisitPathFillOperator( PathFillOperator op );
    void VisitPathLineToOperator( PathLineToOperator op );
    void VisitPathMoveToOperator( PathMoveToOperator op );
    void VisitPathNoStrokeNoFillOperator( PathNoStrokeNoFillOperator op );
    void VisitPathRectOperator( PathRectOperator op );
    void VisitPathStrokeOperator( PathStrokeOperator op );
    /// <summary>
    /// Q pops the state pushed by the matching q, and the two must balance within a content stream.
    /// </summary>
    void VisitRestoreGraphicStateOperator( RestoreGraphicStateOperator op );
    void VisitSaveGraphicStateOperator( SaveGraphicStateOperator op );

    //  4.3.2 Special Graphics State Operators, 4.3.4 Line Style Operators, 4.3.5 Graphics State Parameter Dictionaries.
    void VisitHorizontalScalingOperator( HorizontalScalingOperator op );
    void VisitPathLineCapStyleOperator( PathLineCapStyleOperator op );
    void VisitPathLineDashPatternOperator( PathLineDashPatternOperator op );
    void VisitPathLineJoinStyleOperator( PathLineJoinStyleOperator op );
    void VisitPathLineMiterLimitOperator( PathLineMiterLimitOperator op );
    void VisitPathStrokeWidthOperator( PathStrokeWidthOperator op );

    // 4.3.2 Text Object Operators, 4.3.3 Text State Parameters
    void VisitBeginTextOperator( BeginTextOperator op );
    void VisitCharacterSpacingOperator( CharacterSpacingOperator op );
    void VisitEndTextOperator( EndTextOperator op );
    void VisitMoveTextPositionAndSetLeadingOperator( MoveTextPositionAndSetLeadingOperator op );
    void VisitMoveTextPositionOperator( MoveTextPositionOperator op );
    void VisitMoveToNextLineOperator( MoveToNextLineOperator op );
    /// <summary>
    /// The ' operator is T* followed by Tj; the " operator also sets word and character spacing
    /// before doing the same.
    /// </summary>
    void VisitMoveToNextLineShowTextOperator( MoveToNextLineShowTextOperator op );
    void VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op );
    void VisitShowTextOperator( ShowTextOperator op );
    /// <summary>
    /// TJ takes an array that mixes strings and numbers; each number is in thousandths of a text
    /// space unit and is subtracted from the position of the next glyph.
    /// </summary>
    void VisitShowTextWithPositioningOperator( ShowTextWithPositioningOperator op );
    void VisitTextFontAndSizeOperator( TextFontAndSizeOperator op );
    void VisitTextLeadingOperator( TextLeadingOperator op );
    /// <summary>
    /// Tm replaces both the text matrix and the text line matrix instead of concatenating onto
    /// them.
    /// </summary>
    void VisitTextMatrixOperator( TextMatrixOperator op );
    void VisitTextRenderingModeOperator( TextRenderingModeOperator op );
    void VisitTextRiseOperator( TextRiseOperator op );
    void VisitWordSpacingOperator( WordSpacingOperator op );
  }
}
