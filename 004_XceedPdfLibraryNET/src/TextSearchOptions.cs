/*
 * Holds the criteria for a text search: the required non-empty text, plus optional filters on
 * area, brush, font name, size, bold and italic that are ignored when unset. A candidate match is
 * checked by passing its characters, each paired with a matrix, to IsTextStyleMatching and
 * IsAreaMatching. Both return false for a null sequence and true only when every character passes.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public sealed class TextSearchOptions
  {
    public TextSearchOptions(string text)
    {
      // Empty text also throws ArgumentNullException.
      if (string.IsNullOrEmpty(text))
      {
        throw new ArgumentNullException("text");
      }

      Text = text;
      Area = Rectangle.Empty;
    }

    // Required. Text to find in the page or document.
    public string Text { get; }

    // Optional. Area to match the text within. Empty to ignore area.
    public Rectangle Area { get; set; }

    // Optional. Brush to match. Null to ignore text color.
    public Brush Brush { get; set; }

    // Optional. Font name to match. Null to ignore font.
    public string FontName { get; set; }

    // Optional. Font size to match. Null to ignore font size.
    public double? FontSize { get; set; }

    // Optional. Flag to match bold property. Null to ignore.
    public bool? IsBold { get; set; }

    // Optional. Flag to match italic property. Null to ignore.
    public bool? IsItalic { get; set; }

    // Optional. Flag to match case of the text.
    public bool MatchCase { get; set; }

    /// <summary>
    /// When no style filter is set, any non-null sequence passes, even an empty one. Otherwise, the
    /// first character that fails any set filter returns false.
    /// </summary>
    internal bool IsTextStyleMatching(IEnumerable<Tuple<PageCharacter, Xceed.PdfLibrary.NET.Matrix>> matchPageCharacters)
    {
      if (matchPageCharacters == null)
      {
        return false;
      }

      if (!IsAnyTextStylePropertySet(this))
      {
        return true;
      }

      foreach (var pageCharacterMatrix in matchPageCharacters)
      {
        var textStyle = pageCharacterMatrix.Item1.TextStyle;

        // Names must be equal as exact strings, and a character without a font fails a set name.
        if (!string.IsNullOrEmpty(FontName) && FontName != textStyle.Font?.Name)
        {
          return false;
        }

        if ((FontSize != null) && (FontSize.Value != textStyle.FontSize))
        {
          return false;
        }

        if ((Brush != null) && (Brush != textStyle.Brush))
        {
          return false;
        }

        if (IsBold != null)
        {
          // Bold holds when the descriptor says so or the name contains "Bold", case-sensitively,
          // as in Sans-Bold. Setting IsBold to false rejects bold characters rather than ignoring
          // them.
          var isBoldStyle = (textStyle.Font?.FontDescriptor?.IsBold ?? false) || textStyle.Font.Name.Contains("Bold");

          if (IsBold.Value && !isBoldStyle)
          {
            return false;
          }
          else if (!IsBold.Value && isBoldStyle)
          {
            return false;
          }
        }

        if (IsItalic != null)
        {
          var transform = pageCharacterMatrix.Item2;

          // Italic also holds when the paired matrix has a positive SkewX, which covers slanted
          // text drawn with an upright font.
          var isItalicStyle = (textStyle.Font?.FontDescriptor?.IsItalic ?? false)
                                || textStyle.Font.Name.Contains("Oblique") || textStyle.Font.Name.Contains("Italic") || (transform.SkewX > 0);

          if (IsItalic.Value && !isItalicStyle)
          {
            return false;
          }
          else if (!IsItalic.Value && isItalicStyle)
          {
            return false;
          }
        }
      }

      return true;
    }

    internal bool IsAreaMatching(IEnumerable<Tuple<PageCharacter, Xceed.PdfLibrary.NET.Matrix>> matchPageCharacters)
    {
      if (matchPageCharacters == null)
      {
        return false;
      }

      if (Area.IsEmpty)
      {
        return true;
      }

      foreach (var pageCharacterMatrix in matchPageCharacters)
      {
        var pageCharacterBounds = pageCharacterMatrix.Item1.Bounds;

        // A character's bounds must lie fully inside Area; overlapping it is not enough.
        if (!Area.Contains(pageCharacterBounds))
        {
          return false;
        }
      }

      return true;
    }

    private static bool IsAnyTextStylePropertySet(TextSearchOptions options)
    {
      if (options == null)
      {
        return true;
      }

      return (options.Brush != null) || !string.IsNullOrEmpty(options.FontName) || (options.FontSize != null) || (options.IsBold != null) || (options.IsItalic != null);
    }
  }
}
