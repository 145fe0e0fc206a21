/*
 * Describes one character extracted from page text: its code, PDF location, bounds, point size,
 * style, and the text object, segment and string range it came from. Value turns the code into
 * Unicode through the style's font on first use and caches the result. The rotation flags come
 * from angle ranges on the style's rotation.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class PageCharacter
  {
    private string m_value;

    /// <summary>
    /// The style must have a font, because Value looks up the Unicode text through that font.
    /// </summary>
    internal PageCharacter( int characterCode, Point pdfLocation, Rectangle bounds, double pointSize, TextObject textObject, TextSegmentObject textSegment, TextStringObject textString, int startIndex, int endIndex, TextStyle textStyle )
    {
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      if( textStyle.Font == null )
        throw new ArgumentException( "The text style is expected to have a font.", "textStyle" );

      this.Bounds = bounds;
      this.CharacterCode = characterCode;
      this.PdfLocation = pdfLocation;
      this.PointSize = pointSize;
      this.TextObject = textObject;
      this.TextSegment = textSegment;
      this.TextString = textString;
      this.TextStringStartIndex = startIndex;
      this.TextStringEndIndex = endIndex;
      this.TextStyle = textStyle;
    }

    public Rectangle Bounds
    {
      get;
    }

    public TextStyle TextStyle
    {
      get;
    }

    public string Value
    {
      get
      {
        // The lookup runs once. A failed lookup is cached as an empty string, so it is not
        // retried, and ToString returns the same value.
        if( m_value == null && !this.TextStyle.Font.TryGetUnicode( this.CharacterCode, out m_value ) )
        {
          m_value = string.Empty;
        }

        return m_value;
      }
    }

    internal int CharacterCode
    {
      get;
    }

    internal double PointSize
    {
      get;
    }

    internal Point PdfLocation
    {
      get;
    }

    internal bool IsRotated
    {
      get
      {
        return this.IsRotatedDown || this.IsRotatedUp;
      }
    }

    internal bool IsRotatedDown
    {
      get
      {
        var angle = this.RotationAngle;
        // Both bounds are inclusive: an angle of 270 counts as rotated down, 90 as rotated up, and
        // 0 or 180 as neither.
        return ( angle >= 225.0 ) && ( angle <= 315.0 );
      }
    }

    internal bool IsRotatedUp
    {
      get
      {
        var angle = this.RotationAngle;
        return ( angle >= 45.0 ) && ( angle <= 135.0 );
      }
    }

    internal TextObject TextObject
    {
      get;
    }

    internal TextSegmentObject TextSegment
    {
      get;
    }

    internal TextStringObject TextString
    {
      get;
    }

    internal int TextStringStartIndex
    {
      get;
    }

    internal int TextStringEndIndex
    {
      get;
    }

    private double RotationAngle
    {
      get { return this.TextStyle.RotationAngle; }
    }

    public override string ToString()
    {
      return this.Value;
    }
  }
}
