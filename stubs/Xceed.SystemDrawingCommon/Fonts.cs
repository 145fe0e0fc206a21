/*
 * STAND-IN for the maker's Xceed.SystemDrawingCommon (font lookup and text measuring). Only what
 * the workbook code calls. TextMeasurer.Measure measures with System.Drawing (GDI+) on a Bitmap.
 */
using System;

namespace Xceed.SystemDrawingCommon.Fonts
{
  [Flags]
  public enum FontStyle
  {
    Regular = 0,
    Bold = 1,
    Italic = 2
  }

  public enum WordBreaking
  {
    Normal,
    BreakAll
  }

  public class FontFamily
  {
    internal FontFamily( string name )
    {
      this.Name = name;
    }

    public string Name { get; private set; }
  }

  public static class SystemFonts
  {
    public static FontFamily Get( string name )
    {
      return new FontFamily( name );
    }
  }

  public class Font
  {
    public Font( FontFamily family, float size )
      : this( family, size, FontStyle.Regular )
    {
    }

    public Font( FontFamily family, float size, FontStyle style )
    {
      this.Family = family;
      this.Size = size;
      this.Style = style;
    }

    public FontFamily Family { get; private set; }

    public float Size { get; private set; }

    public FontStyle Style { get; private set; }
  }

  public class TextOptions
  {
    public TextOptions( Font font )
    {
      this.Font = font;
    }

    public Font Font { get; private set; }

    public float Dpi { get; set; }

    public float WrappingLength { get; set; }

    public WordBreaking WordBreaking { get; set; }
  }

  public struct FontRectangle
  {
    public float Width { get; set; }

    public float Height { get; set; }
  }

  public static class TextMeasurer
  {
    public static FontRectangle Measure( string text, TextOptions options )
    {
      var font = options.Font;
      var style = System.Drawing.FontStyle.Regular;
      if( ( font.Style & FontStyle.Bold ) != 0 )
        style |= System.Drawing.FontStyle.Bold;
      if( ( font.Style & FontStyle.Italic ) != 0 )
        style |= System.Drawing.FontStyle.Italic;

      using( var bitmap = new System.Drawing.Bitmap( 1, 1 ) )
      {
        var dpi = ( options.Dpi > 0 ) ? options.Dpi : 72f;
        bitmap.SetResolution( dpi, dpi );
        using( var graphics = System.Drawing.Graphics.FromImage( bitmap ) )
        using( var drawingFont = new System.Drawing.Font( font.Family.Name, font.Size, style, System.Drawing.GraphicsUnit.Point ) )
        {
          // Sizes come from GDI+ MeasureString, whose default format pads the result a little, and
          // a wrapping length is rounded up to whole units before wrapping.
          var size = ( options.WrappingLength > 0 )
                     ? graphics.MeasureString( text ?? string.Empty, drawingFont, ( int )Math.Ceiling( options.WrappingLength ) )
                     : graphics.MeasureString( text ?? string.Empty, drawingFont );
          return new FontRectangle() { Width = size.Width, Height = size.Height };
        }
      }
    }
  }
}
