/*
 * STAND-IN for the maker's theme base (Xceed.Wpf.Themes.FluentDesign.ThemeResourceDictionary) and the
 * licence-key holders of the theme and toolkit assemblies (Xceed.Wpf.Themes.FluentDesign.Licenser,
 * Xceed.Wpf.Toolkit.Licenser). Only the members callers use; the keys are plain holders, nothing validates them.
 */
using System.Windows;

namespace Xceed.Wpf.Themes.FluentDesign
{
  public abstract class ThemeResourceDictionary : ResourceDictionary
  {
    protected abstract void UpdateResources();
  }

  public static class Licenser
  {
    public static string LicenseKey { get; set; }
  }
}

namespace Xceed.Wpf.Toolkit
{
  public static class Licenser
  {
    public static string LicenseKey { get; set; }
  }
}
