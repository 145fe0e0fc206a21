using System;
using System.Linq;
using System.Reflection;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ExtensibilityTests
  {
    static GridControl Load( out FilterRow filterRow )
    {
      Extensibility sample = new Extensibility( DataProvider.GetNorthwindDataSet() );
      typeof( Extensibility ).GetMethod( "Extensibility_Load", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( sample, new object[] { sample, EventArgs.Empty } );
      filterRow = ( FilterRow )typeof( Extensibility ).GetField( "m_filterRow", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
      return ( GridControl )typeof( Extensibility ).GetField( "gridControl1", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
    }

    static Xceed.Editors.WinComboBox FilterList( FilterRow filterRow, string field )
    {
      return ( Xceed.Editors.WinComboBox )filterRow.Cells[ field ].CellEditorManager.TemplateControl;
    }

    [Fact]
    public void ChoosingAShipperInTheFilterRow_LeavesOnlyItsOrders()
    {
      FilterRow filterRow;
      GridControl grid = Load( out filterRow );
      Xceed.Editors.WinComboBox shipVia = FilterList( filterRow, "ShipVia" );

      shipVia.SelectedIndex = shipVia.Items.IndexOf( "Speedy Express" );

      Assert.Equal( 4, grid.DataRows.Cast<DataRow>().Count( r => r.Visible ) );
    }

    [Fact]
    public void EditingACell_RefillsThatColumnsFilterList()
    {
      FilterRow filterRow;
      GridControl grid = Load( out filterRow );

      grid.DataRows[ 0 ].Cells[ "ShipCountry" ].Value = "Canada";

      Assert.Contains( "Canada", FilterList( filterRow, "ShipCountry" ).Items.Cast<object>() );
    }
  }
}
