/*
 * Turns a non-empty list of positioned page characters into an immutable word. It keeps a private
 * copy of the characters and joins their string forms into Text. The bounds start at the top-left
 * of the first character, or of the last one when the text contains right-to-left characters. The
 * width is the sum of all character widths and the height is the tallest character.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// Wraps a collection of page characters representing one single "word" on a page.
/// Extrapolates bounds and text.
/// </summary>
public sealed class Word
{
  internal Word(List<PageCharacter> pageCharacters)
  {
    if (pageCharacters == null)
      throw new ArgumentNullException(nameof(pageCharacters));

    if (pageCharacters.Count == 0)
      throw new ArgumentException("New Word do not contains any page Characters.", nameof(pageCharacters));

    Characters = new ReadOnlyCollection<PageCharacter>(pageCharacters.ToList());
    // string.Concat over objects joins each PageCharacter's ToString result.
    Text = string.Concat(Characters);

    // With three characters and right-to-left text the anchor index is 2, the last character;
    // otherwise it is 0.
    int bounds = Bidi.HasRtlCharacters(Text) ? pageCharacters.Count - 1 : 0;
    // Rounding to 3 decimals removes floating-point noise; widths 1.1, 2.2 and 3.3 sum to
    // 6.6000000000000005 and round to 6.6.
    Bounds = new Rectangle(pageCharacters[bounds].Bounds.TopLeft,
                           new Size(Math.Round(pageCharacters.Select(c => c.Bounds.Width).Sum(), 3),
                                    pageCharacters.Select(c => c.Bounds.Height).Max()));
  }

  #region Public Properties

  public Rectangle Bounds { get; }

  public ReadOnlyCollection<PageCharacter> Characters { get; }

  public string Text { get; }

  /// <summary>
  /// Returns an existing TextStyle, but only if all characters in this Word shares it.
  /// Otherwise, returns null.
  /// </summary>
  public TextStyle TextStyle
  {
    get
    {
      if (Characters.Count <= 0)
        return null;

      TextStyle textStyle = Characters[0].TextStyle;
      // Every character after the first is compared with the first one's style, and any mismatch
      // makes the result null.
      if (!Characters.
        Skip(1).
        All(c => TextStyle.Equals(textStyle, c.TextStyle)))
      {
        return null;
      }
      
      return textStyle;
    }
  }

  #endregion

  #region Reflection methods

  public override string ToString() => Text;

  #endregion
}
