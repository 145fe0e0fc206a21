/*
 * Describes paragraph formatting: horizontal alignment, a line-spacing choice and mutable left and
 * right indentation. LineSpacingValue turns the spacing choice into a multiplier. Clone yields an
 * independent copy, so changing its indentation or custom spacing leaves the source untouched.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Indentation
  {
    public double Left
    {
      get; set;
    }

    public double Right
    {
      get; set;
    }
  }

  public sealed class ParagraphStyle
  {
    internal const double DefaultLineSpacing = 1.2;
    internal const double SingleLineSpacing = 1.2;
    internal const double Line1_5LineSpacing = 1.5;
    internal const double DoubleLineSpacing = 2.0;

    public ParagraphStyle(
      ParagraphHorizontalAlignment alignment = ParagraphHorizontalAlignment.Left,
      LineSpacingType lineSpacing = LineSpacingType.Single )
    {
      this.Alignment = alignment;
      this.LineSpacingType = lineSpacing;
      this.Indentation = new Indentation();
    }

    public ParagraphHorizontalAlignment Alignment
    {
      get;
    }

    public LineSpacingType LineSpacingType
    {
      get;
    }

    public Indentation Indentation
    {
      get;
    }

    public double? CustomLineSpacingValue
    {
      get; set;
    }

    internal double LineSpacingValue
    {
      get
      {
        // Maps the spacing type to a multiplier: Single gives 1.2, Line1_5 gives 1.5 and Double
        // gives 2.0. Custom uses CustomLineSpacingValue, or 1.2 when it is null. A custom value
        // therefore has no effect unless the type is Custom.
        switch( this.LineSpacingType )
        {
          case LineSpacingType.Single:
            return ParagraphStyle.SingleLineSpacing;

          case LineSpacingType.Custom:
            return this.CustomLineSpacingValue ?? ParagraphStyle.SingleLineSpacing;

          case LineSpacingType.Line1_5:
            return ParagraphStyle.Line1_5LineSpacing;

          case LineSpacingType.Double:
            return ParagraphStyle.DoubleLineSpacing;

          default: // Fallback to single line spacing.
            return ParagraphStyle.SingleLineSpacing;
        }
      }
    }

    internal ParagraphStyle Clone()
    {
      // The nested Indentation initializer assigns Left and Right on the Indentation object that
      // the constructor just created. This is how the copy gets its own instance even though the
      // property has no setter.
      return new ParagraphStyle( this.Alignment, this.LineSpacingType )
      {
        CustomLineSpacingValue = this.CustomLineSpacingValue,
        Indentation =
        {
          Left = this.Indentation.Left,
          Right = this.Indentation.Right
        }
      };
    }
  }
}
