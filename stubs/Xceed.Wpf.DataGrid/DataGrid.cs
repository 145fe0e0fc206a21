/*
 * STAND-IN for the maker's WPF data grid (Xceed.Wpf.DataGrid): the grid control, its group level
 * description and the CollectionViewGroup helpers, with only the members the workbook exporter
 * (007_XceedWpfDataGridWorkbooks) calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid
{
  public partial class DataGridControl : ItemsControl
  {
  }

  public class GroupLevelDescription
  {
    public object Title { get; set; }
  }

  public static class CollectionViewGroupExtensions
  {
    public static int GetItemCount( this CollectionViewGroup group )
    {
      return group.ItemCount;
    }

    public static IEnumerable<object> GetItems( this CollectionViewGroup group )
    {
      return group.Items.Cast<object>();
    }
  }
}
