/*
 * Checks the reporting sample without showing it. Loading groups products by supplier and then by
 * category, with a stock-total footer. The code-generated report marks discontinued and low-stock
 * products while its preview is open, and clears those styles afterwards. Grid reaches the
 * sample's private grid through reflection, and Product picks the single row with a given product
 * name.
 */
extern alias GridReporting;

using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class GridReportingTests
  {
    static GridControl Grid( Control sample )
    {
      return ( GridControl )sample.GetType().GetField( "gridControl1", BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( sample );
    }

    static DataRow Product( GridControl grid, string name )
    {
      return grid.DataRows.Cast<DataRow>().Single( r => ( string )r.Cells[ "ProductName" ].Value == name );
    }

    [Fact]
    public void Load_GroupsProductsBySupplierThenCategory_WithStockTotals()
    {
      GridControl grid = Grid( GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() ) );

      Assert.Equal( 2, grid.Groups.Count );
      Group exoticLiquids = grid.Groups[ 0 ];
      Assert.Equal( 2, exoticLiquids.Groups.Count );
      SummaryCell stock = ( SummaryCell )exoticLiquids.FooterRows[ 0 ].Cells[ "UnitsInStock" ];
      // The first supplier's footer sums UnitsInStock across both of its category groups: 39 + 17
      // + 13 = 69.
      Assert.Equal( 39m + 17m + 13m, stock.StatResult );
    }

    [Fact]
    public void CodeReport_StrikesOutDiscontinuedProducts_ThenResetsTheStyles()
    {
      Control sample = GridReporting::Xceed.Grid.Samples.DemoStarter.GetDemoControl( DataProvider.GetNorthwindDataSet() );
      GridControl grid = Grid( sample );
      FontStyle? discontinued = null, belowReorderLevel = null;
      // The WinForms timer ticks on this thread, so it can only fire while the click handler below
      // runs a message loop. It polls every 100 ms for the preview window, records the two
      // products' report fonts while the report styles are applied, and closes the preview so the
      // handler can return.
      Timer timer = new Timer { Interval = 100 };
      timer.Tick += ( s, e ) =>
      {
        Form preview = Application.OpenForms.Cast<Form>().FirstOrDefault( f => f.Text.StartsWith( "Print preview" ) );
        if( preview == null ) return;
        timer.Stop();
        discontinued = Product( grid, "Chef Anton's Gumbo Mix" ).ReportStyle.Font.Style;
        belowReorderLevel = Product( grid, "Chang" ).ReportStyle.Font.Style;
        preview.Close();
      };
      timer.Start();

      sample.GetType().GetMethod( "butGenerateCodeReport_Click", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( sample, new object[] { sample, EventArgs.Empty } );

      Assert.Equal( FontStyle.Strikeout, discontinued );
      Assert.Equal( FontStyle.Italic, belowReorderLevel );
      // After the handler has returned, the report style carries no font, which shows the styles
      // were reset.
      Assert.Null( Product( grid, "Chang" ).ReportStyle.Font );
    }
  }
}
