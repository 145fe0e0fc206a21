/*
 * Checks the Extensibility sample's filter row on a shown form: choosing a shipper in the ShipVia
 * drop-down hides the other shippers' orders, and editing a data cell adds the new value to that
 * column's drop-down. Show builds the sample from the Northwind data set, shows it through
 * GridUser and reads the private filter row by reflection. FilterList then reaches each filter
 * cell's combo box, so the form must stay open, inside the using blocks, while the tests use it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ExtensibilityTests
  {
    static Form Show( out GridControl grid, out FilterRow filterRow )
    {
      Extensibility sample = new Extensibility( DataProvider.GetNorthwindDataSet() );
      Form form = GridUser.Show( sample, 628, out grid );
      filterRow = ( FilterRow )typeof( Extensibility ).GetField( "m_filterRow", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
      return form;
    }

    static Xceed.Editors.WinComboBox FilterList( FilterRow filterRow, string field )
    {
      return ( Xceed.Editors.WinComboBox )filterRow.Cells[ field ].CellEditorManager.TemplateControl;
    }

    [Fact]
    public void ChoosingAShipperInTheFilterRowOnScreen_LeavesOnlyItsOrders()
    {
      GridControl grid;
      FilterRow filterRow;
      using( Show( out grid, out filterRow ) )
      {
        Xceed.Editors.WinComboBox shipVia = FilterList( filterRow, "ShipVia" );
        Assert.Same( grid, shipVia.Parent );
        // Before the selection, the combo box must be a visible child of the grid with a handle
        // and with bounds inside the client area, so the selection acts on the filter list as it
        // is shown on screen.
        Assert.True( shipVia.Visible && shipVia.IsHandleCreated && grid.ClientRectangle.Contains( shipVia.Bounds ) );

        shipVia.SelectedIndex = shipVia.Items.IndexOf( "Speedy Express" );

        Assert.Equal( 4, grid.DataRows.Cast<DataRow>().Count( r => r.Visible ) );
      }
    }

    [Fact]
    public void EditingACell_RefillsThatColumnsFilterList()
    {
      GridControl grid;
      FilterRow filterRow;
      using( Show( out grid, out filterRow ) )
      {
        grid.DataRows[ 0 ].Cells[ "ShipCountry" ].Value = "Canada";

        Assert.Contains( "Canada", FilterList( filterRow, "ShipCountry" ).Items.Cast<object>() );
      }
    }
  }
}
