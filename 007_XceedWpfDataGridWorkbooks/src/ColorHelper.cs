/*
 * Converts colours to and from the hexadecimal text used in the workbook XML: "RRGGBB" or
 * "AARRGGBB".
 */
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static partial class ColorHelper
  {
    /// <summary>
    /// "FF0000" gives opaque red, "80FF0000" half-transparent red.
    /// </summary>
    internal static Color ToColor( string hexColor )
    {
      if( ( hexColor == null ) || ( ( hexColor.Length != 6 ) && ( hexColor.Length != 8 ) ) )
        throw new InvalidDataException( "Color value must have 6 or 8 hexadecimal digits." );

      var argb = uint.Parse( hexColor, NumberStyles.HexNumber, CultureInfo.InvariantCulture );
      if( hexColor.Length == 6 )
        argb |= 0xFF000000;

      return Color.FromArgb( unchecked( (int)argb ) );
    }

    internal static string ToHex( Color color, bool includeAlpha )
    {
      var hex = color.R.ToString( "X2" ) + color.G.ToString( "X2" ) + color.B.ToString( "X2" );
      return includeAlpha ? color.A.ToString( "X2" ) + hex : hex;
    }
  }
}
