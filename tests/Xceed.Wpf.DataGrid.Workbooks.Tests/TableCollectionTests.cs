/*
 * Exercises a worksheet's table collection: adding tables with generated or given names, refusing
 * overlaps and name clashes, and removing tables by name or by instance. Each test builds its own
 * worksheet on a fresh workbook, so the tests share no state.
 */
using System;
using System.IO;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class TableCollectionTests
  {
    [Fact]
    public void Add_NamesColumnsAndTables_AndRefusesOverlapsAndDuplicateNames()
    {
      var sheet = new Worksheet( new Workbook(), "Sheet1", 1, WorksheetVisibility.Visible );
      sheet.Cells[ "A1" ].Value = "Name";

      // No name is given, so the first generated name is expected; the text in A1 becomes the
      // first column's name and the empty B1 gets a numbered default.
      var table = sheet.Tables.Add( "A1", "B4" );

      Assert.Equal( "Table1", table.Name );
      Assert.Equal( new[] { "Name", "Column2" }, new[] { table.Columns[ 0 ].Name, table.Columns[ 1 ].Name } );
      // B4 is the corner cell of the existing A1:B4 table, so even a one-cell overlap is expected
      // to be refused.
      Assert.Throws<InvalidOperationException>( () => sheet.Tables.Add( "B4", "C6" ) );
      // TABLE1 differs from Table1 only in case, so the expected refusal shows that names are
      // compared without regard to case.
      Assert.Throws<InvalidDataException>( () => sheet.Tables.Add( "TABLE1", 10, 0, 12, 1 ) );
    }

    [Fact]
    public void Remove_ClearsTheCellsAndFreesTheRange()
    {
      var sheet = new Worksheet( new Workbook(), "Sheet1", 1, WorksheetVisibility.Visible );
      var table = sheet.Tables.Add( "Sales", "A1", "A3" );
      sheet.Cells[ "A2" ].Value = 5d;

      // The table was named Sales, so removing it as sales relies on the same case-blind lookup.
      sheet.Tables.Remove( "sales" );

      Assert.Equal( 0, sheet.Tables.Count );
      Assert.Null( sheet.Cells[ "A2" ].Value );
      Assert.Empty( sheet.Cells[ "A2" ].ParentRanges );
      // Once removed, the instance is no longer in the collection, and passing it again is
      // expected to throw.
      Assert.Throws<InvalidDataException>( () => sheet.Tables.Remove( table ) );
      // The freed range can be reused, and naming restarts at Table1 because no table holds that
      // name any more.
      Assert.Equal( "Table1", sheet.Tables.Add( "A1", "A3" ).Name );
    }

    [Fact]
    public void Remove_WithOtherCase_KeepsIndexesInStep()
    {
      var sheet = new Worksheet( new Workbook(), "Sheet1", 1, WorksheetVisibility.Visible );
      sheet.Tables.Add( "Sales", "A1", "A3" );
      var costs = sheet.Tables.Add( "Costs", "C1", "C3" );

      // Removing the first of two tables by a differently cased name must also drop its index
      // slot, so Costs moves to position 0.
      sheet.Tables.Remove( "SALES" );

      Assert.Same( costs, sheet.Tables[ 0 ] );
    }
  }
}
