/*
 * Tests the ErrorDisplay grid sample on the Northwind data set, whose types are reached through
 * the ErrorDisplay alias. The first test runs the sample's load handler without showing it and
 * checks which cells it marked with error text. The second shows the sample through GridUser and
 * drives it with clicks and key presses. Row indices refer to the sorted list that
 * GetSortedDataRows(true) returns.
 */
extern alias ErrorDisplay;

using System;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ErrorDisplayTests
  {
    /// <summary>
    /// Calls a private instance method by name, passing the remaining arguments as the method's
    /// parameters.
    /// </summary>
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

      // Rows 0, 3 and 7 are the ones the handler marked. Row 1 must have no error text.
      Assert.Equal( "Must be greater than or equal to 0.", rows[ 0 ].Cells[ "Quantity" ].ErrorDescription );
      Assert.Equal( "Must be less than 1 ( 100% ).", rows[ 3 ].Cells[ "Discount" ].ErrorDescription );
      Assert.Equal( "Must be greater than or equal to 0 ( 0% ).", rows[ 7 ].Cells[ "Discount" ].ErrorDescription );
      Assert.Null( rows[ 1 ].Cells[ "Quantity" ].ErrorDescription );
    }

    [Fact]
    public void EditingInTheGrid_ValidatesTheText_EscapeCancels_ComboPicksAProduct_ErrorsShowAsToolTips()
    {
      GridControl grid;
      using( GridUser.Show( ErrorDisplay::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() ), 600, out grid ) )
      {
        ReadOnlyDataRowList rows = grid.GetSortedDataRows( true );
        Cell quantity = rows[ 1 ].Cells[ "Quantity" ], fixedQuantity = rows[ 0 ].Cells[ "Quantity" ], product = rows[ 0 ].Cells[ "ProductID" ];

        GridUser.Click( grid, quantity );
        ( ( WinTextBox )quantity.CellEditorControl ).Text = "many";
        // Leaving the cell with the text many gives Field is required, and the cell stays in edit
        // mode.
        GridUser.Click( grid, product );
        Assert.Equal( "Field is required.", quantity.ErrorDescription );
        Assert.True( quantity.IsBeingEdited );

        object canceled = null;
        grid.DataRowTemplate.EditCanceled += ( s, e ) => canceled = s;
        GridUser.Press( grid, Keys.Escape );
        // EditCanceled is raised with the edited row as sender. After Escape, the cell returns to
        // its stored value of 10 with no error.
        Assert.Same( rows[ 1 ], canceled );
        Assert.Equal( ( short )10, quantity.Value );
        Assert.Null( quantity.ErrorDescription );

        GridUser.Click( grid, product );
        WinComboBox products = ( WinComboBox )product.CellEditorControl;
        Assert.Equal( "Chai", products.Items[ products.SelectedIndex ] );
        products.SelectedIndex = products.Items.IndexOf( "Chef Anton's Gumbo Mix" );
        GridUser.Click( grid, fixedQuantity );
        // The combo shows product names, but the cell stores the chosen product's ID, which is 5
        // for this name.
        Assert.Equal( 5, product.Value );

        ( ( WinTextBox )fixedQuantity.CellEditorControl ).Text = "5";
        GridUser.Click( grid, product );
        // Typing 5 into the cell the load handler marked clears that cell's error.
        Assert.Null( fixedQuantity.ErrorDescription );
        // Hover gives the tool tip text shown over the cell, which is its error description.
        Assert.Equal( "Must be less than 1 ( 100% ).", GridUser.Hover( grid, rows[ 3 ].Cells[ "Discount" ] ) );
      }
    }
  }
}
