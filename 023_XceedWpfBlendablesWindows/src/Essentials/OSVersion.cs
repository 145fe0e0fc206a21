/*
 * Lists the Windows versions that can be named, with Unknown for any other.
 */
using System.Resources;
using Xceed.Wpf.Blendables.Windows;
#region structure
namespace Xceed.Wpf.Blendables.Windows.Essentials {
  #region enum OSVersion

  public enum OSVersion {
    WindowsXP,
    WindowsServer2003,
    WindowsVista,
    Windows7,
    Windows8,
    Unknown
  }
  #endregion
}
#endregion
