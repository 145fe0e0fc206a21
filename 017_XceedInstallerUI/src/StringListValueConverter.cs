/*
 * Turns an ObservableCollection of strings into one display string with a "- item" line per entry,
 * for one-way binding; converting back leaves the source untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace Xceed.Installer.UI
{
  [ValueConversion( typeof( ObservableCollection<string> ), typeof( string ) )]
  public class StringListValueConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Any other type, including other string collections such as a List, yields null.
      ObservableCollection<string> stringList = value as ObservableCollection<string>;
      if( stringList == null )
        return null;

      StringBuilder stringBuilder = new StringBuilder();

      foreach( string s in stringList )
      {
        // A line break goes before every item but the first, so {"a","b"} becomes "- a", a
        // newline, then "- b" with no trailing break; an empty list yields an empty string.
        if( stringBuilder.Length > 0 )
          stringBuilder.AppendLine();

        stringBuilder.Append( string.Format( "- {0}", s ) );
      }

      return stringBuilder.ToString();
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      return Binding.DoNothing;
    }

    #endregion

    public static readonly StringListValueConverter Singleton = new StringListValueConverter();
  }
}
