/*
 * Names the kinds of zoom view, with fixed values from -5 to 0.
 */
using System.Windows;
#region ENUMS
namespace Xceed.Wpf.Blendables.Windows.Essentials {
  /// <summary>
  /// Used to specify the zoom type.
  /// </summary>
  public enum ZoomboxViewKind {
    /// <summary>
    /// Every special kind is negative and Region is 0.
    /// </summary>
    Absolute = -5,
    Fit =      -4,
    Fill =     -3,
    Center =   -2,
    Empty =    -1,
    Region =    0
  }
}
#endregion
