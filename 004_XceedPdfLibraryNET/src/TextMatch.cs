/*
 * Describes one text search hit on a page: its bounds, its text style and the page characters it
 * covers. Text is rebuilt on every read by joining the characters' values, and the character
 * sequence is kept exactly as passed to the constructor.
 */
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public sealed class TextMatch
  {
    #region +Bounds
    public Rectangle Bounds
    {
      get;
    }
    #endregion

    #region +Text
    public string Text
    {
      get
      {
        return ( string.Concat( PageCharacters.Select( pageChar => pageChar.Value ) ) );
      }
    }
    #endregion

    #region +TextStyle
    public TextStyle TextStyle
    {
      get;
    }
    #endregion

    #region +PageCharacters
    internal IEnumerable<PageCharacter> PageCharacters
    {
      get;
    }
    #endregion

    #region constructors
    internal TextMatch( IEnumerable<PageCharacter> pageCharacters, TextStyle textStyle, Rectangle bounds )
    {
      TextStyle = textStyle;
      Bounds = bounds;
      PageCharacters = pageCharacters;
    }
    #endregion
  }
}
