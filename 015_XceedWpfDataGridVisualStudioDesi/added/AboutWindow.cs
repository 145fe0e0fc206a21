/*
 * Modal about box of the grid's design tools: product name and the version shown on the design
 * surface (v7.3 followed by the build and revision).
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class AboutWindow : Window
  {
    public AboutWindow()
    {
      this.Title = "About Xceed DataGrid for WPF";
      this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      this.SizeToContent = SizeToContent.WidthAndHeight;
      this.ResizeMode = ResizeMode.NoResize;

      StackPanel panel = new StackPanel() { Margin = new Thickness( 12 ) };
      panel.Children.Add( new TextBlock() { Text = "Xceed DataGrid for WPF" } );
      panel.Children.Add( new TextBlock() { Text = "v7.3" + _XceedVersionInfoCommon.BuildRevision } );

      Button okButton = new Button() { Content = "OK", IsDefault = true, IsCancel = true, MinWidth = 75, Margin = new Thickness( 0, 8, 0, 0 ), HorizontalAlignment = HorizontalAlignment.Right };
      panel.Children.Add( okButton );

      this.Content = panel;
    }
  }
}
