/*
 * Converts between zero-based column ids and column letters: 0 is "A", 25 is "Z", 26 is "AA".
 */
using System.Text;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static class CellHelper
  {
    /// <summary>
    /// Returns -1 for text that is empty or holds a character other than A-Z (either case).
    /// </summary>
    internal static int ConvertLetterToNumber( string letters )
    {
      if( string.IsNullOrEmpty( letters ) )
        return -1;

      int number = 0;
      foreach( char c in letters.ToUpperInvariant() )
      {
        if( ( c < 'A' ) || ( c > 'Z' ) )
          return -1;

        number = ( number * 26 ) + ( c - 'A' + 1 );
      }

      return number - 1;
    }

    internal static string ConvertNumberToLetter( int columnId )
    {
      var sb = new StringBuilder();
      int number = columnId + 1;
      while( number > 0 )
      {
        int remainder = ( number - 1 ) % 26;
        sb.Insert( 0, (char)( 'A' + remainder ) );
        number = ( number - 1 ) / 26;
      }

      return sb.ToString();
    }
  }
}
