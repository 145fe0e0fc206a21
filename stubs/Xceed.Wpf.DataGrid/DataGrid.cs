/*
 * STAND-IN for the maker's WPF data grid (Xceed.Wpf.DataGrid): the grid control (with the items
 * source, columns and stat functions the export walks), its group level description and the
 * CollectionViewGroup helpers, with only the members the workbook exporter
 * (007_XceedWpfDataGridWorkbooks) and the export base call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid
{
  public partial class DataGridControl : ItemsControl
  {
    public IEnumerable ItemsSource
    {
      get
      {
        return (IEnumerable)this.GetValue( ItemsSourceProperty );
      }
      set
      {
        this.SetValue( ItemsSourceProperty, value );
      }
    }

    /// <summary>
    /// In display order; a column whose Visible is false is not exported.
    /// </summary>
    public Collection<ColumnBase> Columns { get; } = new Collection<ColumnBase>();

    /// <summary>
    /// Summarized under each group and under all items.
    /// </summary>
    public StatFunctionCollection StatFunctions { get; } = new StatFunctionCollection();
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
