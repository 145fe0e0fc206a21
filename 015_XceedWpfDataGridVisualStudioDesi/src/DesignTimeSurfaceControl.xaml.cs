/*
 * Overlay for one grid that shows a version label and a Configure button; Configure selects only
 * that grid, then opens a modal configuration dialog for it. When the control is smaller than its
 * centered default content, ShowAlternativeContent becomes true and the XAML triggers swap in a
 * lone button.
 */
using System.Windows;
using System.Windows.Controls;


using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Policies;
using Microsoft11 = Microsoft.Windows.Design;
using Microsoft.Windows.Design.Services;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public partial class DesignTimeSurfaceControl : System.Windows.Controls.UserControl
  {
    public DesignTimeSurfaceControl( EditingContext editingContext, ModelItem gridModelItem )
    {
      InitializeComponent();
      m_editingContext = editingContext;
      m_gridModelItem = gridModelItem;
      // The label reads "v7.3" followed by BuildRevision, giving v7.3.26614.9278.
      versionNoTextBlock.Text = "v7.3" + _XceedVersionInfoCommon.BuildRevision;
    }

    protected override void OnRenderSizeChanged( SizeChangedInfo sizeInfo )
    {
      base.OnRenderSizeChanged( sizeInfo );
      // Uses the content's last rendered size; e.g. 120-pixel-high content in an 80-pixel-high
      // surface switches to the lone button.
      if( ( this.defaultContent.ActualHeight > sizeInfo.NewSize.Height ) || ( defaultContent.ActualWidth > sizeInfo.NewSize.Width) )
      {
        this.ShowAlternativeContent = true;
        return;
      }

      this.ShowAlternativeContent = false;
    }

    public bool ShowAlternativeContent
    {
      get
      {
        return (bool)this.GetValue( ShowAlternativeContentProperty );
      }
      set
      {
        this.SetValue( ShowAlternativeContentProperty, value );
      }
    }

    public static readonly DependencyProperty ShowAlternativeContentProperty = DependencyProperty.Register(
      "ShowAlternativeContent",
      typeof( bool ),
      typeof( DesignTimeSurfaceControl ),
      new UIPropertyMetadata( false ) );

    private void Configure_Click( object sender, RoutedEventArgs e )
    {
      // Making the grid the sole selection lets the policy report it, so this overlay turns
      // opaque.
      SelectionOperations.SelectOnly( m_editingContext, m_gridModelItem );

      ConfigurationWindow configureWindow = new ConfigurationWindow( m_editingContext, m_gridModelItem );
      configureWindow.ShowDialog();
    }

    private EditingContext m_editingContext;
    private ModelItem m_gridModelItem;
  }
}
