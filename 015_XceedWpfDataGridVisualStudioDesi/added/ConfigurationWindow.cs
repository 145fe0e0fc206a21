/*
 * Modal configuration dialog for one grid: its data context is a DataGridConfigurationData over
 * the grid's model item. OK commits the pending edits into the model and closes; Cancel closes
 * and the edits are dropped with the configuration data.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class ConfigurationWindow : Window
  {
    public ConfigurationWindow( EditingContext editingContext, ModelItem gridModelItem )
    {
      m_configurationData = new DataGridConfigurationData( editingContext, gridModelItem );

      this.Title = "Xceed DataGrid for WPF Configuration";
      this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      this.SizeToContent = SizeToContent.WidthAndHeight;
      this.DataContext = m_configurationData;

      Button okButton = new Button() { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness( 4 ) };
      okButton.Click += this.OkButton_Click;

      Button cancelButton = new Button() { Content = "Cancel", IsCancel = true, MinWidth = 75, Margin = new Thickness( 4 ) };

      StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
      buttons.Children.Add( okButton );
      buttons.Children.Add( cancelButton );

      this.Content = buttons;
    }

    public DataGridConfigurationData ConfigurationData
    {
      get
      {
        return m_configurationData;
      }
    }

    private void OkButton_Click( object sender, RoutedEventArgs e )
    {
      m_configurationData.CommitCache();
      this.DialogResult = true;
    }

    private DataGridConfigurationData m_configurationData;
  }
}
