/*
 * Holds the operator keywords of PDF content streams as string constants. Matching must be
 * case-sensitive, because pairs such as k and K, or b and B, name different operators.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 4.4 Content Streams, "PDF Reference, Fifth Edition, Version 1.6".
  internal static class PageContentOperatorType
  {
    /// <summary>
    /// An inline image is written as BI, its key-value pairs, ID, the raw data and then EI.
    /// </summary>
    internal const string BeginImageOperator = "BI";
    internal const string BeginMarkedContentOperator = "BMC";
    internal const string BeginPropertiesMarkedContentOperator = "BDC";
    internal const string BeginTextOperator = "BT";
    internal const string CharacterSpacingOperator = "Tc";
    internal const string ColorFillCMYK = "k";
    internal const string ColorFillColorSpace = "cs";
    internal const string ColorFillFromColorSpace = "sc";
    /// <summary>
    /// scn and SCN extend sc and SC to pattern and special color spaces.
    /// </summary>
    internal const string ColorFillFromColorSpaceComplex = "scn";
    internal const string ColorFillGray = "g";
    internal const string ColorFillRGB = "rg";
    internal const string ColorStrokeCMYK = "K";
    internal const string ColorStrokeColorSpace = "CS";
    internal const string ColorStrokeFromColorSpace = "SC";
    internal const string ColorStrokeFromColorSpaceComplex = "SCN";
    internal const string ColorStrokeGray = "G";
    internal const string ColorStrokeRGB = "RG";
    /// <summary>
    /// cm takes six numbers and concatenates them onto the current transformation matrix.
    /// </summary>
    internal const string ConcatenateMatrixOperator = "cm";
    internal const string DrawObjectOperator = "Do";
    internal const string EndImageOperator = "EI";
    internal const string EndMarkedContentOperator = "EMC";
    internal const string EndTextOperator = "ET";
    internal const string HorizontalScalingOperator = "Tz";
    internal const string ImageDataOperator = "ID";
    internal const string MarkedContentPointOperator = "MP";
    /// <summary>
    /// TD tx ty acts as Td after setting the leading to -ty; T* then moves down by that leading.
    /// </summary>
    internal const string MoveTextPositionAndSetLeadingOperator = "TD";
    internal const string MoveTextPositionOperator = "Td";
    internal const string MoveToNextLineOperator = "T*";
    internal const string MoveToNextLineShowTextOperator = "'";
    /// <summary>
    /// The constant is a single double-quote character, escaped for C#.
    /// </summary>
    internal const string MoveToNextLineShowTextWithCharacterAndWordSpacingOperator = "\"";
    internal const string PathBezierCurveWithDualControlPointOperator = "c";
    /// <summary>
    /// v takes four operands and uses the current point as the first control point; y also takes
    /// four and reuses the end point as the second control point.
    /// </summary>
    internal const string PathBezierCurveWithEndControlPointOperator = "v";
    internal const string PathBezierCurveWithStartControlPointOperator = "y";
    internal const string PathCloseAndStrokeOperator = "s";
    /// <summary>
    /// W and W* only mark the current path for clipping; the clip applies after the painting
    /// operator that follows.
    /// </summary>
    internal const string PathClippingUsingEvenOddRuleOperator = "W*";
    internal const string PathClippingUsingNonZeroWindingNumberRuleOperator = "W";
    internal const string PathCloseFillAndStrokeUsingEvenOddRuleOperator = "b*";
    internal const string PathCloseFillAndStrokeUsingNonZeroWindingNumberRuleOperator = "b";
    internal const string PathCloseOperator = "h";
    internal const string PathFillAndStrokeUsingEvenOddRuleOperator = "B*";
    internal const string PathFillAndStrokeUsingNonZeroWindingNumberRuleOperator = "B";
    /// <summary>
    /// F is the older spelling of f and fills using the non-zero winding rule.
    /// </summary>
    internal const string PathFillOperator = "F";
    internal const string PathFillUsingEvenOddRuleOperator = "f*";
    internal const string PathFillUsingNonZeroWindingNumberRuleOperator = "f";
    internal const string PathLineCapStyleOperator = "J";
    internal const string PathLineDashPatternOperator = "d";
    internal const string PathLineJoinStyleOperator = "j";
    internal const string PathLineMiterLimitOperator = "M";
    internal const string PathLineToOperator = "l";
    internal const string PathMoveToOperator = "m";
    internal const string PathNoStrokeNoFillOperator = "n";
    /// <summary>
    /// re takes x, y, width and height, and appends a closed rectangle subpath.
    /// </summary>
    internal const string PathRectOperator = "re";
    internal const string PathArcOperator = "arc";
    internal const string PathStrokeOperator = "S";
    internal const string PathStrokeWidthOperator = "w";
    internal const string PropertiesMarkedContentPointOperator = "DP";
    internal const string RestoreGraphicStateOperator = "Q";
    internal const string SaveGraphicStateOperator = "q";
    internal const string ShowTextOperator = "Tj";
    internal const string ShowTextWithPositioningOperator = "TJ";
    /// <summary>
    /// Tf takes a font resource name and a size; Tz, Ts and Tr set the horizontal scaling
    /// percentage, the rise and the rendering mode.
    /// </summary>
    internal const string TextFontAndSizeOperator = "Tf";
    internal const string TextLeadingOperator = "TL";
    internal const string TextMatrixOperator = "Tm";
    internal const string TextRenderingModeOperator = "Tr";
    internal const string TextRiseOperator = "Ts";
    internal const string WordSpacingOperator = "Tw";
    /// <summary>
    /// gs names an ExtGState resource, whose parameters are applied to the graphics state.
    /// </summary>
    internal const string GraphicsStateParameterOperator = "gs";
  }
}
