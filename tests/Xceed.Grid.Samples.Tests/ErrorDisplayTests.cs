extern alias ErrorDisplay;

using System;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ErrorDisplayTests
  {
    static void Call( object o, string name, params object[] args )
    {
      o.GetType().GetMethod( name, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( o, args );
    }

    static Control Load( out ReadOnlyDataRowList rows )
    {
      Control sample = ErrorDisplay::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() );
      Call( sample, "ErrorDisplay_Load", sample, EventArgs.Empty );
      GridControl grid = ( GridControl )sample.GetType().GetField( "gridControl1", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
      rows = grid.GetSortedDataRows( true );
      return sample;
    }

    [Fact]
    public void Load_MarksTheCellsItMadeInvalid()
    {
      ReadOnlyDataRowList rows;
      Load( out rows );

      Assert.Equal( "Must be greater than or equal to 0.", rows[ 0 ].Cells[ "Quantity" ].ErrorDescription );
      Assert.Equal( "Must be less than 1 ( 100% ).", rows[ 3 ].Cells[ "Discount" ].ErrorDescription );
      Assert.Equal( "Must be greater than or equal to 0 ( 0% ).", rows[ 7 ].Cells[ "Discount" ].ErrorDescription );
      Assert.Null( rows[ 1 ].Cells[ "Quantity" ].ErrorDescription );
    }

    [Fact]
    public void LeavingEdit_RejectsText_AndEditLeftClearsAFixedCell()
    {
      ReadOnlyDataRowList rows;
      Control sample = Load( out rows );
      Cell quantity = rows[ 0 ].Cells[ "Quantity" ];

      Call( sample, "cell_LeavingEdit", rows[ 1 ].Cells[ "Quantity" ], new LeavingEditEventArgs( "many" ) );
      Assert.Equal( "Field is required.", rows[ 1 ].Cells[ "Quantity" ].ErrorDescription );

      quantity.Value = 5;
      Call( sample, "cell_EditLeft", quantity, new EditLeftEventArgs( false ) );
      Assert.Null( quantity.ErrorDescription );
    }
  }
}
