/*
 * string.Replace with a StringComparison, which .NET Framework 4.8 lacks: replaces every
 * occurrence of oldValue found under that comparison. Example: "h:mm am/pm".Replace( "AM/PM",
 * "tt", OrdinalIgnoreCase ) gives "h:mm tt".
 */
using System;
using System.Text;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal static class StringExtensions
  {
    internal static string Replace( this string value, string oldValue, string newValue, StringComparison comparisonType )
    {
      var result = new StringBuilder();
      int position = 0;
      int index;
      while( ( index = value.IndexOf( oldValue, position, comparisonType ) ) >= 0 )
      {
        result.Append( value, position, index - position ).Append( newValue );
        position = index + oldValue.Length;
      }

      return result.Append( value, position, value.Length - position ).ToString();
    }
  }
}
