/*
 * Checks the master/detail sample's three display styles, its entry point and the Northwind
 * relations it follows. Show creates the sample and calls its private Load handler directly,
 * without a form. It then selects a style in the sample's combo box by index before returning the
 * private grid. Field and Call are the reflection helpers for those private members.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class MasterDetailTests
  {
    static T Field<T>( object o, string name )
    {
      return ( T )o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
    }

    static void Call( object o, string name, params object[] args )
    {
      o.GetType().GetMethod( name, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( o, args );
    }

    static GridControl Show( int demo )
    {
      Control sample = Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() );
      Call( sample, "MasterDetail_Load", sample, EventArgs.Empty );
      // Index 0 leaves the combo box as Load set it, and other indexes switch the grid to another
      // style.
      if( demo != 0 )
        Field<Xceed.Editors.WinComboBox>( sample, "winComboBoxMasterDetailStyle" ).SelectedIndex = demo;
      return Field<GridControl>( sample, "gridControl1" );
    }

    [Fact]
    public void Load_ShowsShippersWithTheirOrdersAndDetails()
    {
      GridControl grid = Show( 0 );

      Assert.Equal( 3, grid.DataRows.Count );
      DetailGrid orders = grid.DataRows[ 0 ].DetailGrids[ 0 ];
      Assert.False( orders.Collapsed );
      Assert.Equal( 4, orders.DataRows.Count );
      Assert.False( orders.Columns[ "Freight" ].Visible );
      // The first order's own detail grid holds its two order lines, so two levels of detail are
      // filled on load.
      Assert.Equal( 2, orders.DataRows[ 0 ].DetailGrids[ 0 ].DataRows.Count );
      // The shared detail columns fit the expanded rows' names, not only their titles.
      Assert.True( orders.Columns[ "CustomerID" ].Width > TextRenderer.MeasureText( "Alfreds Futterkiste", Control.DefaultFont ).Width );
      Assert.True( orders.DataRows[ 1 ].DetailGrids[ 0 ].Columns[ "ProductID" ].Width > TextRenderer.MeasureText( "Chef Anton's Cajun Seasoning", Control.DefaultFont ).Width );
    }

    [Fact]
    public void IndependentGrids_EachTaskGetsItsOwnColumns()
    {
      GridControl grid = Show( 1 );

      Assert.Equal( 3, grid.DataRows.Count );
      Assert.Equal( 8, grid.DataRows[ 0 ].DetailGrids[ 0 ].Columns.Count );
      Assert.Equal( 3, grid.DataRows[ 1 ].DetailGrids[ 0 ].DataRows.Count );
      Assert.Equal( "Xceed Software", grid.DataRows[ 2 ].DetailGrids[ 0 ].DataRows[ 0 ].Cells[ "Name" ].Value );
    }

    [Fact]
    public void Treeview_ExpandingADriveListsItsFolders()
    {
      GridControl grid = Show( 2 );

      // This depends on the machine running the test: there is one master row per logical drive,
      // and the folder count is read from the first drive at the moment of the assertion.
      Assert.Equal( Directory.GetLogicalDrives().Length, grid.DataRows.Count );
      DetailGrid folders = grid.DataRows[ 0 ].DetailGrids[ 0 ];
      // Expands the first drive's detail grid, then compares its rows with the drive's top-level
      // directories.
      folders.Collapsed = false;
      string drive = ( string )grid.DataRows[ 0 ].Cells[ "Name" ].Value;
      Assert.Equal( new DirectoryInfo( drive ).GetDirectories().Length, folders.DataRows.Count );

      // A second expansion reads the disk again instead of appending.
      folders.Collapsed = true;
      folders.Collapsed = false;
      Assert.Equal( new DirectoryInfo( drive ).GetDirectories().Length, folders.DataRows.Count );
    }

    [Fact]
    public void Main_EndsInTheLicenceRefusal()
    {
      MethodInfo main = typeof( Xceed.Grid.Samples.DemoStarter ).Assembly.EntryPoint;
      // Reflection wraps anything Main throws in TargetInvocationException, so the licence error
      // is checked as the inner exception.
      TargetInvocationException error = Assert.Throws<TargetInvocationException>( () => main.Invoke( null, null ) );
      Assert.IsType<LicenseException>( error.InnerException );
    }

    [Fact]
    public void NorthwindDataSet_HoldsTheRelationsTheSamplesFollow()
    {
      DataSet dataSet = DataProvider.GetNorthwindDataSet();

      // The first shipper has four orders through the ShippersOrders relation, which matches the
      // four detail rows the Load test expects.
      Assert.Equal( 4, dataSet.Tables[ "Shippers" ].Rows[ 0 ].GetChildRows( "ShippersOrders" ).Length );
      Assert.Equal( typeof( decimal ), dataSet.Tables[ "OrderDetails" ].Columns[ "UnitPrice" ].DataType );
    }
  }
}
