/*
 * Loads the list control's Fluent Design implicit styles into a resource dictionary that
 * applications merge in. The constructor settles the theme licence key, then calls AssignSource.
 * The IsDark and AccentColor setters and UpdateResources call it again, and each call appends one
 * merged dictionary whose source points into this assembly's component resources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Xceed.Wpf.ListBox.Themes.FluentDesign
{
  public class FluentDesignResourceDictionary : Xceed.Wpf.Themes.FluentDesign.ThemeResourceDictionary
  {
    private bool _isDark = true;
    public bool IsDark
    {
      get { return _isDark; }
      set
      {
        _isDark = value;
        this.AssignSource( _isDark, this.AccentColor );
      }
    }

    private string _accentColor = "Blue";
    public string AccentColor
    {
      get { return _accentColor; }
      set
      {
        _accentColor = value;
        this.AssignSource( this.IsDark, _accentColor );
      }
    }

    public FluentDesignResourceDictionary()
    {
      // Copies only when the theme key is null or empty and the toolkit key is not, so a theme key
      // set earlier is kept.
      if( string.IsNullOrEmpty( Xceed.Wpf.Themes.FluentDesign.Licenser.LicenseKey ) && !string.IsNullOrEmpty( Xceed.Wpf.Toolkit.Licenser.LicenseKey ) )
      {
        Xceed.Wpf.Themes.FluentDesign.Licenser.LicenseKey = Xceed.Wpf.Toolkit.Licenser.LicenseKey;
      }

      this.AssignSource( this.IsDark, this.AccentColor );
    }

    protected override void UpdateResources()
    {
      this.AssignSource( this.IsDark, this.AccentColor );
    }

    private void AssignSource( bool isDark, string accent )
    {
      string assemblyShortName = "Xceed.Wpf.ListBox.Themes.FluentDesign";

      this.MergedDictionaries.Add( new ResourceDictionary()
      {
        Source = new Uri( "/" + assemblyShortName + ";component" + @"\FluentDesignTheme/FluentDesignThemeImplicitStyles.xaml", UriKind.RelativeOrAbsolute )
      } );
    }
  }
}
