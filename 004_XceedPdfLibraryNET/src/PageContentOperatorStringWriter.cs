/*
 * Builds PDF page-content text from drawing instructions by acting as an operator visitor. Write
 * passes this writer to each operator's Accept, the hook through which the Visit methods below are
 * reached. Only gray fill, RGB fill, graphics state selection, and font with size produce text;
 * every other Visit method throws NotSupportedException. Each supported visit checks its argument
 * and opens with a space, then appends its operands and finally the operator keyword, separated by
 * spaces. All visits append to one shared StringBuilder, which keeps growing across calls until
 * ToString reads it out.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// A writer holds its own builder and never clears it, so all text written through one instance
  /// ends up in a single result.
  /// </summary>
  internal sealed class PageContentOperatorStringWriter : IPageContentOperatorVisitor
  {
    /// <summary>
    /// Returns everything appended so far, or an empty string if nothing was written. Each
    /// operation starts with a space, so a non-empty result begins with one. For example, gray 0.5
    /// followed by RGB 1, 0, 0 yields " 0.5 g 1 0 0 rg".
    /// </summary>
    public override string ToString()
    {
      return m_builder.ToString();
    }

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over this method and go straight into the Visit
    /// method that handles the operator.
    /// </summary>
    [DebuggerStepThrough]
    internal void Write( PageContentOperator op )
    {
      op.Accept( this );
    }

    [DebuggerStepThrough]
    internal void WriteAll( IEnumerable<PageContentOperator> ops )
    {
      // Operators are written in enumeration order. If an unsupported one throws, the loop stops
      // there, but the text already appended for earlier operators stays in the builder.
      foreach( PageContentOperator op in ops )
      {
        this.Write( op );
      }
    }

    private void CheckOperator<T>(T op)
      where T : PageContentOperator
    {
      // Rejects a null operator before anything is appended, so a failed call leaves the output
      // unchanged.
      if (op == null)
        throw new ArgumentNullException("op");
    }

    private void StartOperation()
    {
      // The separator goes before the operation rather than after it. Consecutive operations are
      // therefore space-separated, with no trailing space, and the first carries a leading space.
      this.AppendSeparator();
    }

    /// <summary>
    /// Deliberately empty. Every supported Visit method still calls it after StartOperation,
    /// bracketing its appends.
    /// </summary>
    private void EndOperation()
    {
    }

    private void AppendSeparator()
    {
      m_builder.Append( ' ' );
    }

    private void AppendValue(double value)
    {
      // Invariant culture keeps the decimal point as '.' whatever the thread's locale. Under a
      // comma-decimal culture, 0.5 would otherwise come out as "0,5", which the content syntax
      // would split into separate tokens.
      m_builder.Append(value.ToString(CultureInfo.InvariantCulture));
    }

    private void AppendValue(char value)
    {
      // Appends the character as-is. The visits use it for the '/' that turns the following text
      // into a PDF name.
      m_builder.Append(value);
    }

    private void AppendValue(string value)
    {
      // Appends the string exactly as given, with no escaping or quoting. It is used both for
      // names and for operator keywords.
      m_builder.Append(value);
    }

    void IPageContentOperatorVisitor.VisitBeginMarkedContentOperator( BeginMarkedContentOperator op )
    {
      // Every unsupported operator kind throws the same parameterless NotSupportedException before
      // touching the builder, so callers cannot tell which kind failed from the message alone.
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitBeginPropertiesMarkedContentOperator( BeginPropertiesMarkedContentOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitBeginTextOperator( BeginTextOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitCharacterSpacingOperator( CharacterSpacingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorFillCMYK( ColorFillCMYK op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorFillColorSpace( ColorFillColorSpace op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorFillFromColorSpace( ColorFillFromColorSpace op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorFillFromColorSpaceComplex( ColorFillFromColorSpaceComplex op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorFillGray(ColorFillGray op)
    {
      // Writes the gray level followed by the "g" keyword, operands first as in all content
      // operators. A Gray of 0.5 produces " 0.5 g".
      this.CheckOperator<ColorFillGray>(op);
      this.StartOperation();
      {
        // The value is written as stored, with no clamping to the 0 to 1 range.
        this.AppendValue(op.Gray);
        this.AppendSeparator();
        this.AppendValue("g");
      }
      this.EndOperation();
    }

    void IPageContentOperatorVisitor.VisitColorFillRGB(ColorFillRGB op)
    {
      this.CheckOperator<ColorFillRGB>(op);
      // Writes the three components in red, green, blue order, then "rg". Red 1, Green 0.5 and
      // Blue 0 produce " 1 0.5 0 rg".
      this.StartOperation();
      {
        this.AppendValue(op.Red);
        this.AppendSeparator();
        this.AppendValue(op.Green);
        this.AppendSeparator();
        this.AppendValue(op.Blue);
        this.AppendSeparator();
        this.AppendValue("rg");
      }
      this.EndOperation();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeCMYK( ColorStrokeCMYK op )
    {
      // Only fill colours are written; every stroke colour form, including the gray and RGB ones
      // below, is refused.
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeColorSpace( ColorStrokeColorSpace op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpace( ColorStrokeFromColorSpace op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpaceComplex( ColorStrokeFromColorSpaceComplex op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeGray( ColorStrokeGray op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitColorStrokeRGB( ColorStrokeRGB op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitConcatenateMatrixOperator( ConcatenateMatrixOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitDrawObjectOperator( DrawObjectOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitEndMarkedContentOperator( EndMarkedContentOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitEndTextOperator( EndTextOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitGraphicsStateParameterOperator(GraphicsStateParameterOperator op)
    {
      // Selects a named graphics state parameter dictionary. A Name of "GS1" produces " /GS1 gs".
      this.CheckOperator<GraphicsStateParameterOperator>(op);
      this.StartOperation();
      {
        // The slash is added here, so op.Name is expected without one; a name already carrying a
        // slash would come out doubled.
        this.AppendValue('/');
        this.AppendValue(op.Name);
        this.AppendSeparator();
        this.AppendValue("gs");
      }
      this.EndOperation();
    }

    void IPageContentOperatorVisitor.VisitHorizontalScalingOperator( HorizontalScalingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitInlineImageOperator( InlineImageOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMarkedContentPointOperator( MarkedContentPointOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMoveTextPositionAndSetLeadingOperator( MoveTextPositionAndSetLeadingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMoveTextPositionOperator( MoveTextPositionOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineOperator( MoveToNextLineOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextOperator( MoveToNextLineShowTextOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithDualControlPointOperator( PathBezierCurveWithDualControlPointOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithEndControlPointOperator( PathBezierCurveWithEndControlPointOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithStartControlPointOperator( PathBezierCurveWithStartControlPointOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathClippingOperator( PathClippingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathCloseAndStrokeOperator( PathCloseAndStrokeOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathCloseFillAndStrokeOperator( PathCloseFillAndStrokeOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathCloseOperator( PathCloseOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathFillAndStrokeOperator( PathFillAndStrokeOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathFillOperator( PathFillOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathLineCapStyleOperator( PathLineCapStyleOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathLineDashPatternOperator( PathLineDashPatternOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathLineJoinStyleOperator( PathLineJoinStyleOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathLineMiterLimitOperator( PathLineMiterLimitOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathLineToOperator( PathLineToOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathMoveToOperator( PathMoveToOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathNoStrokeNoFillOperator( PathNoStrokeNoFillOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathRectOperator( PathRectOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathStrokeOperator( PathStrokeOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPathStrokeWidthOperator( PathStrokeWidthOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitPropertiesMarkedContentPointOperator( PropertiesMarkedContentPointOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitRestoreGraphicStateOperator( RestoreGraphicStateOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitSaveGraphicStateOperator( SaveGraphicStateOperator op )
    {
      // Save and restore of the graphics state are both refused, so output built here cannot
      // bracket its settings with them.
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitShowTextOperator( ShowTextOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitShowTextWithPositioningOperator( ShowTextWithPositioningOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitTextFontAndSizeOperator(TextFontAndSizeOperator op)
    {
      // Writes the font resource name, then the size, then "Tf". FontObjectName "F1" with FontSize
      // 12 produces " /F1 12 Tf".
      this.CheckOperator<TextFontAndSizeOperator>(op);
      this.StartOperation();
      {
        this.AppendValue('/');
        this.AppendValue(op.FontObjectName);
        this.AppendSeparator();
        // The size goes through the invariant-culture double overload, so 10.5 is written as
        // "10.5".
        this.AppendValue(op.FontSize);
        this.AppendSeparator();
        this.AppendValue("Tf");
      }
      this.EndOperation();
    }

    void IPageContentOperatorVisitor.VisitTextLeadingOperator( TextLeadingOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitTextMatrixOperator( TextMatrixOperator op )
    {
      // Text positioning and matrix operators are refused as well, so among text-related operators
      // only font selection can be written.
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitTextRenderingModeOperator( TextRenderingModeOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitTextRiseOperator( TextRiseOperator op )
    {
      throw new NotSupportedException();
    }

    void IPageContentOperatorVisitor.VisitWordSpacingOperator( WordSpacingOperator op )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The single buffer that every supported visit appends to. It is created once per writer and
    /// never reset.
    /// </summary>
    readonly StringBuilder m_builder = new StringBuilder();
  }
}
