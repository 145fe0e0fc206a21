/*
 * Gives hyperlink borders a zero default width and their own way of reading and writing the border
 * color in an annotation dictionary. It also provides a copy helper used when a hyperlink is split
 * into pieces.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents the border of a <see cref="Hyperlink"/>.
  /// </summary>
  public class HyperlinkBorder : Border
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HyperlinkBorder"/> class.
    /// </summary>
    public HyperlinkBorder()
    {
      // Hyperlink borders start with no visible width, whatever default the Border base class
      // uses.
      m_width = 0;
    }

    internal override Color? ReadColorFromDictionary( IDictionary<NameToken, IToken> dict )
    {
      IToken colorToken;
      if( dict.TryGetValue( NameToken.Color, out colorToken ) )
      {
        // A Color entry that is not an array is ignored and yields null.
        var colorTokenAsArray = colorToken as ArrayToken;
        if( colorTokenAsArray != null )
        {
          Color color = default( Color );
          // The array length selects the color space: three numbers are RGB, four are CMYK and one
          // is gray. Any other length leaves the default color.
          if( colorTokenAsArray.Length == 3 )
          {
            color = DeviceRGBColorSpace.ColorFromParameters( colorTokenAsArray.Data );
          }
          else if( colorTokenAsArray.Length == 4 )
          {
            color = DeviceCMYKColorSpace.ColorFromParameters( colorTokenAsArray.Data );
          }
          else if( colorTokenAsArray.Length == 1 )
          {
            color = DeviceGrayColorSpace.ColorFromParameters( colorTokenAsArray.Data );
          }

          // A result equal to default(Color), whether from an unmatched length or from the
          // conversion itself, is reported as no color.
          if (!color.Equals(default(Color)))
          {
            return color;
          }
        }
      }

      return null;
    }

    internal override void WriteColorToDictionary( Dictionary<NameToken, IToken> dict )
    {
      if( this.Color == null )
        return;

      // Writes the color as three RGB numbers scaled from the 0 to 255 channel range to 0 to 1.
      // For example, R = 255, G = 128, B = 0 becomes 1, about 0.502, and 0.
      var colorToken = new ArrayToken(
          new List<IToken>
          {
            new NumberToken( ( this.Color.Value.R / 255.0 ) ),
            new NumberToken( ( this.Color.Value.G / 255.0 ) ),
            new NumberToken( ( this.Color.Value.B / 255.0 ) )
          } );

      dict[ NameToken.Color ] = colorToken;
    }

    /// <summary>
    /// Creates a shallow copy of the object.
    /// </summary>
    /// <returns><see cref="HyperlinkBorder"/>.</returns>
    internal HyperlinkBorder Clone()
    {
      // The dash array is copied, so the clone and the original can change their dash patterns
      // independently.
      return new HyperlinkBorder
      {
        Color = this.Color,
        Width = this.Width,
        Style = this.Style,
        Dash = (int[])this.Dash.Clone()
      };
    }
  }
}
