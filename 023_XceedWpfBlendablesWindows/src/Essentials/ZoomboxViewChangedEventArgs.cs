/*
 * Added from its caller (ZoomboxViewChangedEventHandler in Core_Zoombox.cs): the arguments of a zoombox
 * view change. No code here raises it (the zoombox control itself is not among the parts).
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials
{
  public class ZoomboxViewChangedEventArgs : RoutedEventArgs
  {
  }
}
