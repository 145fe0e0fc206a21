/*
 * The legacy indexed colour palette (SpreadsheetML indexedColors, entries 0 to 63) and the colour
 * names used by the legacy (VML) drawing, where a fill colour is written as "name [index]".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static partial class ColorHelper
  {
    /// <summary>
    /// The palette as "#RRGGBB" text, by index. Entries 0-7 repeat as 8-15; VML and Excel refer to
    /// the colours through the later copies.
    /// </summary>
    internal static readonly IList<string> rgbIndexedColorValue = Array.AsReadOnly( new string[]
    {
      "#000000", "#FFFFFF", "#FF0000", "#00FF00", "#0000FF", "#FFFF00", "#FF00FF", "#00FFFF",
      "#000000", "#FFFFFF", "#FF0000", "#00FF00", "#0000FF", "#FFFF00", "#FF00FF", "#00FFFF",
      "#800000", "#008000", "#000080", "#808000", "#800080", "#008080", "#C0C0C0", "#808080",
      "#9999FF", "#993366", "#FFFFCC", "#CCFFFF", "#660066", "#FF8080", "#0066CC", "#CCCCFF",
      "#000080", "#FF00FF", "#FFFF00", "#00FFFF", "#800080", "#800000", "#008080", "#0000FF",
      "#00CCFF", "#CCFFFF", "#CCFFCC", "#FFFF99", "#99CCFF", "#FF99CC", "#CC99FF", "#FFCC99",
      "#3366FF", "#33CCCC", "#99CC00", "#FFCC00", "#FF9900", "#FF6600", "#666699", "#969696",
      "#003366", "#339966", "#003300", "#333300", "#993300", "#993366", "#333399", "#333333"
    } );

    // The sixteen colour names VML understands, by RGB.
    private static readonly Dictionary<int, string> VmlColorNames = new Dictionary<int, string>()
    {
      { 0x000000, "black" }, { 0xC0C0C0, "silver" }, { 0x808080, "gray" }, { 0xFFFFFF, "white" },
      { 0x800000, "maroon" }, { 0xFF0000, "red" }, { 0x800080, "purple" }, { 0xFF00FF, "fuchsia" },
      { 0x008000, "green" }, { 0x00FF00, "lime" }, { 0x808000, "olive" }, { 0xFFFF00, "yellow" },
      { 0x000080, "navy" }, { 0x0000FF, "blue" }, { 0x008080, "teal" }, { 0x00FFFF, "aqua" }
    };

    /// <summary>
    /// Throws ArgumentOutOfRangeException for an index outside 0-63.
    /// </summary>
    internal static Color FromIndexedColor( int index )
    {
      return ToColor( rgbIndexedColorValue[ index ].Substring( 1 ) );
    }

    /// <summary>
    /// Reads a VML colour: one of the sixteen names ("red"), "#rrggbb" or "#rgb". Anything else,
    /// such as the system name "infoBackground", gives the empty colour Color.FromArgb( 0 ), whose
    /// Name is "0".
    /// </summary>
    internal static Color FromColorName( string colorName )
    {
      string name = ( colorName ?? string.Empty ).Trim();
      foreach( var pair in VmlColorNames )
      {
        if( string.Equals( pair.Value, name, StringComparison.OrdinalIgnoreCase ) )
          return Color.FromArgb( unchecked( (int)0xFF000000 ) | pair.Key );
      }

      if( name.StartsWith( "#" ) )
      {
        string hex = name.Substring( 1 );
        if( hex.Length == 3 )
          hex = new string( hex.SelectMany( c => new char[] { c, c } ).ToArray() );

        uint rgb;
        if( ( hex.Length == 6 ) && uint.TryParse( hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rgb ) )
          return ToColor( hex );
      }

      return Color.FromArgb( 0 );
    }

    /// <summary>
    /// "#RRGGBB"; the alpha channel is dropped.
    /// </summary>
    internal static string ToHtmlColor( Color color )
    {
      return "#" + ToHex( color, false );
    }

    /// <summary>
    /// The first palette index from 8 on with the same RGB (red gives 10), or -1 when the colour is
    /// not in the palette.
    /// </summary>
    internal static int ToIndexColor( Color color )
    {
      string htmlColor = ToHtmlColor( color );
      for( int i = 8; i < rgbIndexedColorValue.Count; i++ )
      {
        if( rgbIndexedColorValue[ i ] == htmlColor )
          return i;
      }

      return -1;
    }

    /// <summary>
    /// The VML name of the colour ("red") when it has one, otherwise its "#rrggbb" text.
    /// </summary>
    internal static string GetColorName( int argb )
    {
      string name;
      if( VmlColorNames.TryGetValue( argb & 0xFFFFFF, out name ) )
        return name;

      return ToHtmlColor( Color.FromArgb( argb ) ).ToLowerInvariant();
    }
  }
}
