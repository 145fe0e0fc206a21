/*
 * Works out where the glyphs and numeric offsets of a text run fall and how the text matrix moves
 * after each one. The values that stay fixed for a run are computed once into
 * GlyphLayoutConstants: font metrics, size, horizontal scale and rise. FindGlyphBounds then
 * measures each character or offset against the current text matrix. The advanced matrix it
 * returns becomes the starting point for the next step. Iterator yields one result per step, and
 * LayoutTextString folds those results into a single pair of inner and outer rectangles.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  // Utility class to compute the text and text line matrices for text drawing operators.
  internal static class TextRenderer
  {
    /// <summary>
    /// For an identity line matrix and a leading of 12, the result is translated by -12 on y.
    /// FindGlyphBounds uses this to find where the next line starts.
    /// </summary>
    internal static Matrix MoveToNextLine(Matrix textLineMatrix, double leading)
    {
      return Matrix.Translate(0, -leading).Multiply(textLineMatrix);
    }

    /// <summary>
    /// Gives ascent and descent as fractions of the em, the glyph-space unit that the layout
    /// constants use.
    /// </summary>
    internal static void GetNormalizedFontMetrics(Font font, out double ascent, out double descent)
    {
      if (font == null)
      {
        throw new ArgumentNullException("font");
      }

      // A zero ascent is treated as missing metrics. The glyph box is then one text space unit
      // tall, starting at the baseline, and units per em is never read.
      if (font.Ascent == 0)
      {
        ascent = 1; // 1 glyph space unit is equal to a text space unit.
        descent = 0;
      }
      else
      {
        var unitsPerEm = font.GetUnitsPerEm();
        ascent = font.Ascent / unitsPerEm;
        descent = font.Descent / unitsPerEm;
      }
    }

    /// <summary>
    /// Handles a numeric offset between strings. It has no glyph, so only its width moves the
    /// matrix. For example, a width of -250 gives a glyphWidth of 0.25; with font size 12 and
    /// horizontal scale 1, the matrix moves 3 units along x. A positive width moves the matrix the
    /// other way.
    /// </summary>
    internal static LayoutResult LayoutSpace(Font font, double? width, double fontSize, double horizontalScale, double textRise, double leading, Matrix textMatrix)
    {
      if (font == null)
      {
        throw new ArgumentNullException("font");
      }
      else if (textMatrix == null)
      {
        throw new ArgumentNullException("textMatrix");
      }

      if (width == null)
      {
        return new LayoutResult(TextBounds.Empty, textMatrix);
      }

      // Width is expressed in 1000ths of a Text Space unit. A negative value indicates that an advance is to be made in the writing direction.
      var glyphWidth = -width.Value / 1000;

      var constants = GlyphLayoutConstants.Create(font, fontSize, horizontalScale, textRise);
      // Bounds are measured from the matrix before the advance, with character and word spacing
      // set to zero because no character is drawn.
      var bounds = FindGlyphBounds(glyphWidth, fontSize, characterSpacing: 0, wordSpacing: 0, leading, constants, textMatrix);

      var translateX = glyphWidth * fontSize * horizontalScale;
      // The shift is placed in an identity matrix and then combined with the text matrix. This
      // keeps it in text space, so it follows any rotation or scaling held by the text matrix.
      var adjustedTextMatrix = Matrix.Identity.SetTranslateX(translateX).Multiply(textMatrix);
      
      return new LayoutResult(bounds, adjustedTextMatrix);
    }

    /// <summary>
    /// HorizontalScaling is stored as a percentage, so a value of 100 becomes a scale of 1.0.
    /// </summary>
    internal static LayoutResult LayoutSpace(double? width, TextStyle textStyle, Matrix textMatrix)
    {
      if (textStyle == null)
      {
        throw new ArgumentNullException("textStyle");
      }

      return LayoutSpace(textStyle.Font, width, textStyle.FontSize, horizontalScale: textStyle.HorizontalScaling / 100, textStyle.TextRise, textStyle.Leading, textMatrix);
    }

    /// <summary>
    /// Every result is folded into one inner and one outer rectangle, and the matrix after the last
    /// result is returned. A string with no offset and no codes returns empty bounds and the
    /// unchanged matrix.
    /// </summary>
    internal static LayoutResult LayoutTextString(TextStringObject textString, TextStyle textStyle, Matrix textMatrix)
    {
      var innerBounds = PdfRectangle.Empty;
      var outerBounds = PdfRectangle.Empty;
      var adjustedTextMatrix = textMatrix;

      foreach (var layoutResult in Iterator.LayoutTextString(textString, textStyle, adjustedTextMatrix))
      {
        // The out argument overwrites adjustedTextMatrix on each pass, so after the loop it holds
        // the position after the final item.
        if (layoutResult.IsBlankSpace(out var bounds, out adjustedTextMatrix))
        {
          innerBounds = innerBounds.Union(bounds.InnerBounds);
          outerBounds = outerBounds.Union(bounds.OuterBounds);
        }
        else if (layoutResult.IsCharacter(out _, out _, out _, out bounds, out adjustedTextMatrix))
        {
          innerBounds = innerBounds.Union(bounds.InnerBounds);
          outerBounds = outerBounds.Union(bounds.OuterBounds);
        }
        else
        {
          throw new NotSupportedException();
        }
      }

      var textBounds = new TextBounds(innerBounds, outerBounds);

      return new LayoutResult(textBounds, adjustedTextMatrix);
    }

    /// <summary>
    /// These sequences are lazy: nothing is measured until enumeration. Each result's matrix is the
    /// start of the next one, so results only make sense when consumed in order.
    /// </summary>
    internal static class Iterator
    {
      internal static IEnumerable<TextStringCharacterCodeLayoutResult> LayoutCharacterCodes(FontCharacterCodes characterCodes, int startAt, TextStyle textStyle, Matrix textMatrix)
      {
        if (textStyle == null)
        {
          throw new ArgumentNullException("textStyle");
        }

        return LayoutCharacterCodes(characterCodes, startAt, textStyle.Font, textStyle.FontSize, textStyle.CharacterSpacing, textStyle.WordSpacing, horizontalScale: textStyle.HorizontalScaling / 100, textStyle.TextRise, textStyle.Leading, textMatrix);
      }

      internal static IEnumerable<TextStringCharacterCodeLayoutResult> LayoutTextString(TextStringObject textString, TextStyle textStyle, Matrix textMatrix)
      {
        if (textStyle == null)
        {
          throw new ArgumentNullException("textStyle");
        }

        return LayoutTextString(textString, textStyle.Font, textStyle.FontSize, textStyle.CharacterSpacing, textStyle.WordSpacing, horizontalScale: textStyle.HorizontalScaling / 100, textStyle.TextRise, textStyle.Leading, textMatrix);
      }

      /// <summary>
      /// Because this method uses yield, the null-font check and all the work run only when
      /// enumeration begins. The constants are built once, since they do not depend on the
      /// character.
      /// </summary>
      internal static IEnumerable<TextStringCharacterCodeLayoutResult> LayoutCharacterCodes(FontCharacterCodes characterCodes, int startAt, Font font, double fontSize, double characterSpacing, double wordSpacing, double horizontalScale, double textRise, double leading, Matrix textMatrix)
      {
        if (font == null)
        {
          throw new ArgumentNullException("font");
        }

        var adjustedTextMatrix = textMatrix;
        var data = characterCodes.Data;

        var constants = GlyphLayoutConstants.Create(font, fontSize, horizontalScale, textRise);

        int length;

        // A code can span several bytes, and the decoded length moves the index forward. For
        // example, two-byte codes in six bytes starting at 0 give results at 0, 2 and 4. A decoded
        // length of zero makes the result constructor throw rather than loop forever.
        for (var charIndex = startAt; charIndex < data.Length; charIndex += length)
        {
          var characterCode = font.GetCharacterFromBytes(data, charIndex, out length);

          var layoutResult = LayoutCharacterCode(
                            characterCode,
                            font,
                            fontSize,
                            characterSpacing,
                            wordSpacing,
                            horizontalScale,
                            leading,
                            constants,
                            adjustedTextMatrix);
          // The matrix is updated before the yield, so each result carries the position after its
          // character.
          adjustedTextMatrix = layoutResult.TextMatrix;

          yield return new TextStringCharacterCodeLayoutResult(characterCode, charIndex, length, layoutResult.Bounds, adjustedTextMatrix);
        }
      }

      internal static IEnumerable<TextStringCharacterCodeLayoutResult> LayoutTextString(TextStringObject textString, Font font, double fontSize, double characterSpacing, double wordSpacing, double horizontalScale, double textRise, double leading, Matrix textMatrix)
      {
        if (textString == null)
        {
          throw new ArgumentNullException("textString");
        }

        var adjustedTextMatrix = textMatrix;

        // Only a non-null double matches this pattern. When it matches, a blank-space result comes
        // first and the characters start from the shifted matrix.
        if (textString.Offset is double offset)
        {
          var layoutResult = LayoutSpace(font, offset, fontSize, horizontalScale, textRise, leading, adjustedTextMatrix);
          adjustedTextMatrix = layoutResult.TextMatrix;
          yield return new TextStringCharacterCodeLayoutResult(layoutResult.Bounds, adjustedTextMatrix);
        }

        foreach (var layoutResult in LayoutCharacterCodes(textString.CharacterCodes, startAt: 0, font, fontSize, characterSpacing, wordSpacing, horizontalScale, textRise, leading, adjustedTextMatrix))
        {
          yield return layoutResult;
        }
      }
    }

    /// <summary>
    /// Length 0 marks a blank-space offset and comes from the two-argument constructor. The
    /// five-argument constructor rejects any length below 1, so IsBlankSpace and IsCharacter never
    /// both return true.
    /// </summary>
    internal readonly struct TextStringCharacterCodeLayoutResult
    {
      internal TextStringCharacterCodeLayoutResult(TextBounds bounds, Matrix textMatrix)
      {
        if (textMatrix == null)
        {
          throw new ArgumentNullException("textMatrix");
        }

        Bounds = bounds;
        CharacterCode = 0;
        StartAt = 0;
        Length = 0;
        TextMatrix = textMatrix;
      }

      internal TextStringCharacterCodeLayoutResult(int characterCode, int startAt, int length, TextBounds bounds, Matrix textMatrix)
      {
        if (textMatrix == null)
        {
          throw new ArgumentNullException("textMatrix");
        }
        else if (length <= 0)
        {
          throw new ArgumentException("The length is expected to be greater than zero.", "length");
        }

        Bounds = bounds;
        CharacterCode = characterCode;
        StartAt = startAt;
        Length = length;
        TextMatrix = textMatrix;
      }

      private TextBounds Bounds { get; }

      private int CharacterCode { get; }

      private int StartAt { get; }

      private int Length { get; }

      private Matrix TextMatrix { get; }

      internal bool IsBlankSpace(out TextBounds bounds, out Matrix textMatrix)
      {
        bounds = Bounds;
        textMatrix = TextMatrix;
        return Length <= 0;
      }

      internal bool IsCharacter(out int characterCode, out int startAt, out int length, out TextBounds bounds, out Matrix textMatrix)
      {
        bounds = Bounds;
        characterCode = CharacterCode;
        startAt = StartAt;
        length = Length;
        textMatrix = TextMatrix;
        return Length > 0;
      }
    }

    internal readonly struct LayoutResult
    {
      internal LayoutResult(TextBounds bounds, Matrix textMatrix)
      {
        Bounds = bounds;
        TextMatrix = textMatrix;
      }

      internal TextBounds Bounds { get; }

      internal Matrix TextMatrix { get; }
    }

    /// <summary>
    /// InnerBounds covers the glyph from descent to ascent. OuterBounds runs from the glyph's
    /// ascent on this line to the ascent on the next line, so it includes the leading.
    /// </summary>
    internal readonly struct TextBounds
    {
      internal static TextBounds Empty { get => new TextBounds(innerBounds: PdfRectangle.Empty, outerBounds: PdfRectangle.Empty); }

      internal TextBounds(PdfRectangle innerBounds, PdfRectangle outerBounds)
      {
        InnerBounds = innerBounds;
        OuterBounds = outerBounds;
      }

      internal PdfRectangle InnerBounds { get; }

      internal PdfRectangle OuterBounds { get; }
    }

    /// <summary>
    /// Maps the corners of the glyph cell through the line matrix and the text matrix, then takes
    /// axis-aligned boxes. Spacing is divided by the font size to put it in em fractions. For
    /// example, a glyph width of 0.5, character spacing of 1 and font size 10 give 0.6.
    /// </summary>
    private static TextBounds FindGlyphBounds(double glyphWidth, double fontSize, double characterSpacing, double wordSpacing, double leading, GlyphLayoutConstants constants, Matrix textMatrix)
    {
      if (textMatrix == null)
      {
        throw new ArgumentNullException("textMatrix");
      }

      // Adjust the original glyph width by the character and word spacing.
      if (fontSize != 0)
      { 
        // Avoids zero division.
        glyphWidth = glyphWidth + ((characterSpacing + wordSpacing) / fontSize);
      }

      var glyphAscent = constants.GlyphAscent;
      var glyphHeight = constants.GlyphHeight;

      var textLineMatrix = constants.TextLineMatrix;
      var adjustedTextMatrix = textLineMatrix.Multiply(textMatrix);

      var corner1 = adjustedTextMatrix.Multiply(new Point(0, glyphAscent));
      var corner2 = adjustedTextMatrix.Multiply(new Point(glyphWidth, glyphAscent));
      // Ascent minus height equals descent, so these two corners lie on the descent line.
      var corner3 = adjustedTextMatrix.Multiply(new Point(0, -glyphHeight + glyphAscent));
      var corner4 = adjustedTextMatrix.Multiply(new Point(glyphWidth, -glyphHeight + glyphAscent));

      var innerBounds = FindBoundingBox(corner1, corner2, corner3, corner4);

      // Determine the outer glyph bounding box after the text matrix is updated.
      var nextLineMatrix = textLineMatrix.Multiply(TextRenderer.MoveToNextLine(textMatrix, leading));

      corner1 = adjustedTextMatrix.Multiply(new Point(0, glyphAscent));
      corner2 = adjustedTextMatrix.Multiply(new Point(glyphWidth, glyphAscent));
      // The outer box shares its top edge with the inner box. Its other edge is the ascent line
      // after the text matrix moves by the leading.
      corner3 = nextLineMatrix.Multiply(new Point(0, glyphAscent));
      corner4 = nextLineMatrix.Multiply(new Point(glyphWidth, glyphAscent));

      var outerBounds = FindBoundingBox(corner1, corner2, corner3, corner4);

      return new TextBounds(innerBounds, outerBounds);
    }

    /// <summary>
    /// Taking the minimum and maximum over all four corners keeps the box right under rotation,
    /// flips or skew. For example, x values 2, 5, 2, 5 and y values 10, 10, 4, 4 give left 2,
    /// bottom 4, width 3 and height 6.
    /// </summary>
    private static PdfRectangle FindBoundingBox(Point corner1, Point corner2, Point corner3, Point corner4)
    {
      var left = Math.Min(Math.Min(corner1.X, corner2.X), Math.Min(corner3.X, corner4.X));
      var right = Math.Max(Math.Max(corner1.X, corner2.X), Math.Max(corner3.X, corner4.X));

      var bottom = Math.Min(Math.Min(corner1.Y, corner2.Y), Math.Min(corner3.Y, corner4.Y));
      var top = Math.Max(Math.Max(corner1.Y, corner2.Y), Math.Max(corner3.Y, corner4.Y));

      var width = right - left;
      var height = top - bottom;

      return new PdfRectangle(left, bottom, width, height);
    }

    private readonly struct GlyphLayoutConstants
    {
      private GlyphLayoutConstants(Matrix textLineMatrix, double glyphAscent, double glyphHeight)
      {
        TextLineMatrix = textLineMatrix;
        GlyphAscent = glyphAscent;
        GlyphHeight = glyphHeight;
      }

      internal Matrix TextLineMatrix { get; }

      internal double GlyphAscent { get; }

      internal double GlyphHeight { get; }

      internal static GlyphLayoutConstants Create(Font font, double fontSize, double horizontalScale, double textRise)
      {
        TextRenderer.GetNormalizedFontMetrics(font, out var ascent, out var descent);

        var glyphAscent = ascent;
        // With a normalized ascent of 0.8 and descent of -0.2, the height is 1.0, so the inner box
        // runs from 0.8 to -0.2.
        var glyphHeight = glyphAscent - descent;

        var textLineMatrix = new Matrix(fontSize * horizontalScale, fontSize, 0, 0, 0, textRise);

        return new GlyphLayoutConstants(textLineMatrix, glyphAscent, glyphHeight);
      }
    }

    /// <summary>
    /// The code's width divided by units per em gives the glyph width. The advance is ((glyphWidth
    /// × size) + character spacing + word spacing) × horizontal scale. For example, 0.5, size 12,
    /// spacing 1 and a space with word spacing 2 give 6 + 1 + 2 = 9. Bounds use the matrix before
    /// the advance.
    /// </summary>
    private static LayoutResult LayoutCharacterCode(int characterCode, Font font, double fontSize, double characterSpacing, double wordSpacing, double horizontalScale, double leading, GlyphLayoutConstants constants, Matrix textMatrix)
    {
      if (font == null)
      {
        throw new ArgumentNullException("font");
      }
      else if (textMatrix == null)
      {
        throw new ArgumentNullException("textMatrix");
      }

      // Word spacing applies only to a code that maps to exactly one space; a code with no mapping
      // gets none.
      var wordSpacingIsEnabled = font.TryGetUnicode(characterCode, out var unicode) && (unicode == " ");

      var extraWordSpacing = wordSpacingIsEnabled ? wordSpacing : 0;

      var width = font.GetCharacterWidth(characterCode);

      var glyphWidth = width / font.GetUnitsPerEm();

      var translateX = ((glyphWidth * fontSize) + characterSpacing + extraWordSpacing) * horizontalScale;
      var adjustedTextMatrix = Matrix.Identity.SetTranslateX(translateX).Multiply(textMatrix);

      return new LayoutResult(FindGlyphBounds(glyphWidth, fontSize, characterSpacing, extraWordSpacing, leading, constants, textMatrix), adjustedTextMatrix);
    }
  }
}
