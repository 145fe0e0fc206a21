/*
 * Declares the wizard's shared routed commands; pages attach handlers with CommandBindings, and
 * XAML buttons reference the commands through x:Static.
 */
using System.Windows.Input;

namespace Xceed.Installer.UI
{
  public static class Commands
  {
    /// <summary>
    /// Cancel is bound on every page here, and each page decides what it means: closing the wizard
    /// or confirming a cancel.
    /// </summary>
    public static readonly RoutedCommand Cancel = new RoutedCommand( "Cancel", typeof( Commands ) );
    public static readonly RoutedCommand Install = new RoutedCommand( "Install", typeof( Commands ) );
    public static readonly RoutedCommand BrowseForFolder = new RoutedCommand( "BrowseForFolder", typeof( Commands ) );
    public static readonly RoutedCommand LaunchApplication = new RoutedCommand( "LaunchApplication", typeof( Commands ) );
  }
}
