/*
 * A run of cell text with its own font; a null Font means the run uses the cell's style font.
 * A FormattedTextList is the rich text of one cell, its runs in order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class FormattedText
  {
    public FormattedText( string text, Font font )
    {
      this.Text = text;
      this.Font = font;
    }

    public string Text { get; set; }

    public Font Font { get; set; }

    /// <summary>
    /// True when the run has no font of its own.
    /// </summary>
    internal bool IsDefaultStyle()
    {
      return ( this.Font == null );
    }

    internal FormattedText Clone()
    {
      return new FormattedText( this.Text, this.Font?.Clone() );
    }

    public override bool Equals( object obj )
    {
      var other = obj as FormattedText;
      return ( other != null ) && ( other.Text == this.Text ) && object.Equals( other.Font, this.Font );
    }

    public override int GetHashCode()
    {
      return ( this.Text ?? string.Empty ).GetHashCode();
    }
  }

  /// <summary>
  /// Lists compare run by run, so equal rich texts share one shared-string entry.
  /// </summary>
  internal class FormattedTextList : List<FormattedText>
  {
    public FormattedTextList()
    {
    }

    public FormattedTextList( IEnumerable<FormattedText> formattedTexts )
      : base( formattedTexts )
    {
    }

    /// <summary>
    /// Gives the characters from startingIndex (length of them) the font, splitting runs at the
    /// range ends. Example: "Hello" with (bold, 1, 3) becomes "H", "ell" in bold, "o".
    /// </summary>
    internal FormattedTextList FormatText( Font font, int startingIndex, int length )
    {
      var result = new FormattedTextList();
      int endingIndex = startingIndex + length;
      int position = 0;
      foreach( var formattedText in this )
      {
        string text = formattedText.Text ?? string.Empty;
        int runStart = position;
        int runEnd = position + text.Length;
        position = runEnd;

        int from = System.Math.Max( runStart, startingIndex );
        int to = System.Math.Min( runEnd, endingIndex );
        if( from >= to )
        {
          result.Add( formattedText.Clone() );
          continue;
        }

        if( from > runStart )
          result.Add( new FormattedText( text.Substring( 0, from - runStart ), formattedText.Font?.Clone() ) );
        result.Add( new FormattedText( text.Substring( from - runStart, to - from ), font?.Clone() ) );
        if( to < runEnd )
          result.Add( new FormattedText( text.Substring( to - runStart ), formattedText.Font?.Clone() ) );
      }

      return result;
    }

    public override bool Equals( object obj )
    {
      var other = obj as FormattedTextList;
      return ( other != null ) && this.SequenceEqual( other );
    }

    public override int GetHashCode()
    {
      return this.Count;
    }
  }
}
