/*
 * Code-behind for an empty user control that the adorner provider layers underneath each grid's
 * configuration surface.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public partial class DesignTimeSurfaceBackgroundControl : System.Windows.Controls.UserControl
  {
    public DesignTimeSurfaceBackgroundControl()
    {
      InitializeComponent();
    }
  }
}
