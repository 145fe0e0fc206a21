/*
 * Tests FormulaEngine on workbooks built in memory. Evaluate parses formula text only when it
 * begins with '='. It reads plain ranges, quoted names of other sheets and structured table
 * references. It throws InvalidDataException for unknown functions, text arguments to SUM and
 * unknown table columns. UpdateFormula shifts references and writes #REF! for those shifted off
 * the sheet. The table tests show how TotalRowFunction and TotalRowLabel change what a column
 * reference covers.
 */
using System.IO;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class FormulaTests
  {
    private static Worksheet CreateSheet( Workbook workbook, string name )
    {
      // The index is one more than the sheets already in the workbook.
      return new Worksheet( workbook, name, workbook.Worksheets.Count + 1, WorksheetVisibility.Visible );
    }

    [Fact]
    public void Evaluate_SumAndAverageOverARange_CombineWithArithmetic()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook, "Sheet1" );
      sheet.Cells[ "A1" ].Value = 1d;
      sheet.Cells[ "A2" ].Value = 2d;
      sheet.Cells[ "A3" ].Value = 6d;
      var engine = new FormulaEngine( workbook );

      // SUM is 9, average is 3, so 2*3/2 is 3, and MAX(1,2) is 2, giving 9+3-2+1 = 11. The
      // lower-case "average" is also accepted.
      Assert.Equal( 11d, engine.Evaluate( sheet, "=SUM(A1:A3)+2*average(A1:A3)/2-MAX(A1,A2)+1" ) );
      // Without the leading '=' the text is not evaluated and null comes back.
      Assert.Null( engine.Evaluate( sheet, "SUM(A1:A3)" ) );
    }

    [Fact]
    public void Evaluate_ReadsOtherSheetsAndSubtotalPicksItsFunction()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook, "Sheet1" );
      var data = CreateSheet( workbook, "My Data" );
      data.Cells[ "B2" ].Value = 4d;
      data.Cells[ "B3" ].Value = 10d;
      var engine = new FormulaEngine( workbook );

      // The sheet name needs quotes because of its space; unary minus gives -4*2 = -8.
      Assert.Equal( -8d, engine.Evaluate( sheet, "=-'My Data'!B2*2" ) );
      // Function 1 of SUBTOTAL averages, so (4+10)/2 = 7.
      Assert.Equal( 7d, engine.Evaluate( sheet, "=SUBTOTAL(1,'My Data'!B2:B3)" ) );
    }

    [Fact]
    public void Evaluate_RejectsUnknownFunctionsAndTextInSum()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook, "Sheet1" );
      sheet.Cells[ "A1" ].Value = 1d;
      var engine = new FormulaEngine( workbook );

      Assert.Throws<InvalidDataException>( () => engine.Evaluate( sheet, "=MEDIAN(A1:A2)" ) );
      Assert.Throws<InvalidDataException>( () => engine.Evaluate( sheet, "=SUM(A1,abc)" ) );
    }

    [Fact]
    public void TableColumn_SumTotalWritesASubtotalFormulaThatSumsTheColumnBody()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook, "Sheet1" );
      sheet.Cells[ "B1" ].Value = "Amount";
      var column = sheet.Tables.Add( "Sales", "B1", "B5" ).Columns[ "Amount" ];
      sheet.Cells[ "B2" ].Value = 10d;
      sheet.Cells[ "B3" ].Value = 20d;
      sheet.Cells[ "B4" ].Value = 5d;

      // Setting Sum writes into the column's EndCell, B5, a SUBTOTAL formula over the column's
      // body.
      column.TotalRowFunction = TotalRowFunction.Sum;

      Assert.Equal( "=SUBTOTAL(109,Sales[Amount])", column.EndCell.Formula );
      // The body is B2:B4, so 10+20+5 = 35, and the formula's own cell is left out.
      Assert.Equal( 35d, new FormulaEngine( workbook ).Evaluate( sheet, column.EndCell.Formula ) );
      Assert.Throws<System.IO.InvalidDataException>( () => new FormulaEngine( workbook ).Evaluate( sheet, "=SUM(Sales[Price])" ) );
    }

    [Fact]
    public void UpdateFormula_ShiftsReferencesAndMarksDeletedOnes()
    {
      var engine = new FormulaEngine( new Workbook() );

      // With these arguments, row 7 moves two rows down to row 9.
      Assert.Equal( "=A9+1", engine.UpdateFormula( "=A7+1", 5, 2, 0, 0 ) );
      // A column shift of -1 moves C2 to B2, while A1 has no column left of it and becomes #REF!.
      Assert.Equal( "=#REF!+B2", engine.UpdateFormula( "=A1+C2", 0, 0, 0, -1 ) );
    }

    [Fact]
    public void TableColumn_ArgumentTakesTheLastDataRow_ButNotTheTotalsRow()
    {
      var workbook = new Workbook();
      var sheet = CreateSheet( workbook, "Sheet1" );
      sheet.Cells[ "A1" ].Value = "Qty";
      var column = sheet.Tables.Add( "Stock", "A1", "A4" ).Columns[ "Qty" ];
      sheet.Cells[ "A2" ].Value = 1d;
      sheet.Cells[ "A3" ].Value = 2d;
      sheet.Cells[ "A4" ].Value = 4d;
      var engine = new FormulaEngine( workbook );

      // With no totals row, the body is A2:A4, so 1+2+4 = 7.
      Assert.Equal( 7d, engine.Evaluate( sheet, "=SUM(Stock[Qty])" ) );

      column.TotalRowLabel = "Total";

      // The label makes A4 the totals row, so the body shrinks to A2:A3 and the sum is 1+2 = 3.
      Assert.Equal( 3d, engine.Evaluate( sheet, "=SUM(Stock[Qty])" ) );
    }
  }
}
