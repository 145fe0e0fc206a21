/*
 * Tests cell helpers on a one-sheet workbook. Cell styles live in the workbook's StylePool, and
 * each cell refers to an entry by index. ReplaceContent returns how many cells it changed and
 * replaces matches inside text, including numbers written as text. Clearing a cell's contents also
 * removes the hyperlink bound to it.
 */
using System.Collections.Generic;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class CellTests
  {
    private static Worksheet CreateSheet( Workbook workbook )
    {
      return new Worksheet( workbook, "Sheet1", 1, WorksheetVisibility.Visible );
    }

    [Fact]
    public void UpdateCellsStyleProperty_CellsWithOneStyleShareTheNewPoolEntry()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook );
      var cells = new List<Cell> { sheet.Cells[ "A1" ], sheet.Cells[ "B2" ] };

      HelperFunctions.UpdateCellsStyleProperty( cells, "Font.Bold", true );

      // A1 and B2 both start on the default style, so they move together onto a single new pool
      // entry.
      Assert.Equal( cells[ 0 ].GetStylePoolIndex(), cells[ 1 ].GetStylePoolIndex() );
      Assert.True( cells[ 1 ].GetReadonlyStyle().Font.Bold );
      // Pool holds the default entry plus the bold one, 2; C3 was never touched and keeps the
      // default.
      Assert.Equal( 2, workbook.StylePool.Count );
      Assert.True( sheet.Cells[ "C3" ].IsUsingDefaultStyle() );
    }

    [Fact]
    public void ReplaceContent_ReplacesInsideTextAndCountsEachCell()
    {
      var sheet = CreateSheet( new Workbook() );
      sheet.Cells[ "A1" ].Value = "apple pie";
      sheet.Cells[ "A2" ].Value = "apple";
      sheet.Cells[ "A3" ].Value = "plum";

      int count = HelperFunctions.ReplaceContent( "apple", "pear", new[] { sheet.Cells[ "A1" ], sheet.Cells[ "A2" ], sheet.Cells[ "A3" ] } );

      // "apple pie" and "apple" change and "plum" does not, so 2.
      Assert.Equal( 2, count );
      Assert.Equal( "pear pie", sheet.Cells[ "A1" ].Value );
      Assert.Equal( "pear", sheet.Cells[ "A2" ].Value );
      Assert.Equal( "plum", sheet.Cells[ "A3" ].Value );
    }

    [Fact]
    public void ClearContents_RemovesTheBoundHyperlink()
    {
      var sheet = CreateSheet( new Workbook() );
      var hyperlink = sheet.Hyperlinks.Add( "mailto:info@example.com", 0, 0, 1, 1 );
      var cell = sheet.Cells[ "A1" ];
      // A1 lies within the range given to Hyperlinks.Add, so it reports being bound.
      Assert.True( cell.IsHyperlinkBound() );
      // The first hyperlink gets relationship id "rId1", and its target is kept in the sheet's
      // RelationshipsData.
      Assert.Equal( "rId1", HelperFunctions.GetHyperlinkRelationshipId( hyperlink ) );
      Assert.Equal( "mailto:info@example.com", sheet.RelationshipsData[ 0 ].Target );

      cell.Clear( ClearOptions.Contents );

      Assert.Null( cell.Value );
      Assert.Equal( 0, sheet.Hyperlinks.Count );
      Assert.False( cell.IsHyperlinkBound() );
    }

    [Fact]
    public void ReplaceContent_NumberInsideText_ReplacesTheText()
    {
      var sheet = CreateSheet( new Workbook() );
      sheet.Cells[ "A1" ].Value = "Room 1";

      // The numbers 1 and 2 match the digit inside the text "Room 1", so the text itself is
      // rewritten.
      int count = HelperFunctions.ReplaceContent( 1d, 2d, new[] { sheet.Cells[ "A1" ] } );

      Assert.Equal( 1, count );
      Assert.Equal( "Room 2", sheet.Cells[ "A1" ].Value );
    }
  }
}
