/*
 * Maps an InstallAction to a bool for two-way binding, where true means Install, and maps a bool
 * back to Install or DoNotInstall; one shared Singleton instance serves the bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class NotInstalledPacakgeConfigurationActionToBoolValueConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
    {
      if( value == null )
        return null;

      // A value that matches no InstallAction member yields null rather than false, so the target
      // gets no bool at all.
      if( !Enum.IsDefined( typeof( InstallAction ), value ) )
        return null;

      return ( ( InstallAction ) value ) == InstallAction.Install;
    }

    public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
    {
      // Only a boxed bool converts back; null or any other type yields null.
      if( ( value == null ) || ( value.GetType() != typeof( bool ) ) )
        return null;

      if( ( bool ) value )
      {
        return InstallAction.Install;
      }
      else
      {
        return InstallAction.DoNotInstall;
      }
    }

    #endregion

    public static readonly NotInstalledPacakgeConfigurationActionToBoolValueConverter Singleton = new NotInstalledPacakgeConfigurationActionToBoolValueConverter();
  }
}
