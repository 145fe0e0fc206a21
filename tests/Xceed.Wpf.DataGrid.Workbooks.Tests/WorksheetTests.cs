/*
 * Covers worksheet operations on a fresh sheet for each test: inserting and deleting rows,
 * password protection, importing a two-dimensional array, name validation and content-based column
 * width.
 */
using System;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class WorksheetTests
  {
    private static Worksheet CreateSheet()
    {
      return new Worksheet( new Workbook(), "Sheet1", 1, WorksheetVisibility.Visible );
    }

    [Fact]
    public void InsertRows_ShiftsCellsDown_DeleteRowsShiftsThemBack()
    {
      var sheet = CreateSheet();
      sheet.Cells[ "A1" ].Value = "top";
      sheet.Cells[ "A2" ].Value = "moved";

      // Index 1 is row 2, so A1 stays in place and two blank rows push A2 down to A4.
      sheet.InsertRows( 1, 2 );

      Assert.Equal( "top", sheet.Cells[ "A1" ].Value );
      Assert.Null( sheet.Cells[ "A2" ].Value );
      Assert.Equal( "moved", sheet.Cells[ "A4" ].Value );

      // Deleting the same two rows undoes the shift and brings moved back to A2.
      sheet.DeleteRows( 1, 2 );

      Assert.Equal( "moved", sheet.Cells[ "A2" ].Value );
    }

    [Fact]
    public void Unprotect_WithWrongPassword_Throws_AndRightPasswordUnprotects()
    {
      var sheet = CreateSheet();
      // The options are null and only a password is given; unprotecting needs the same password.
      sheet.Protect( null, "secret" );

      // A wrong password throws and leaves the sheet protected, as the next assertion checks.
      Assert.Throws<InvalidOperationException>( () => sheet.Unprotect( "wrong" ) );
      Assert.True( sheet.IsProtected );

      sheet.Unprotect( "secret" );
      Assert.False( sheet.IsProtected );
    }

    [Fact]
    public void ImportData_TwoDimensionsArray_FillsCellsFromA1()
    {
      var sheet = CreateSheet();

      // The return value is the number of rows filled, which is 2 for this 2×2 array, placed from
      // A1.
      int rows = sheet.ImportData( new object[ , ] { { "a", 1 }, { "b", 2 } } );

      Assert.Equal( 2, rows );
      Assert.Equal( "b", sheet.Cells[ "A2" ].Value );
      // Convert.ToInt32 keeps the check independent of the numeric type the cell stores.
      Assert.Equal( 2, Convert.ToInt32( sheet.Cells[ "B2" ].Value ) );
    }

    [Fact]
    public void Name_WithForbiddenCharacter_Throws()
    {
      var sheet = CreateSheet();

      // A slash is refused in a sheet name.
      Assert.Throws<System.IO.InvalidDataException>( () => sheet.Name = "a/b" );
    }

    [Fact]
    public void GetCharactersWidthFromContent_LongerTextNeedsWiderColumn()
    {
      var sheet = CreateSheet();
      sheet.Cells[ "A1" ].Value = "W";
      sheet.Cells[ "A2" ].Value = "WWWWWWWWWWWWWWWWWWWW";

      double shortWidth = sheet.Cells[ "A1" ].GetCharactersWidthFromContent();
      double longWidth = sheet.Cells[ "A2" ].GetCharactersWidthFromContent();

      // The checks are loose bounds rather than exact values: one W needs more than 1 character of
      // width, and twenty W's need more than five times that.
      Assert.True( shortWidth > 1 );
      Assert.True( longWidth > shortWidth * 5 );
    }
  }
}
