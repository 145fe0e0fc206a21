/*
 * Runs when a grid control is created on the design surface: gives it the default view, the same
 * one the configuration dialog falls back to, so the new grid starts with a view in markup.
 */
using Microsoft.Windows.Design.Model;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  internal class DataGridControlDefaultInitializer : DefaultInitializer
  {
    public override void InitializeDefaults( ModelItem item )
    {
      base.InitializeDefaults( item );

      ViewManager viewManager = new ViewManager( item.Context, item );
      viewManager.GetViewModelItem( true );
    }
  }
}
