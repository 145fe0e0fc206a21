using System;
using System.IO;
using System.IO.Packaging;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class WorkbookSaveTests
  {
    [Fact]
    public void Save_WritesSheetWithSharedStringIntoPackage()
    {
      var stream = new MemoryStream();
      var workbook = Workbook.Create( stream, null );
      var sheet = workbook.Worksheets.Add( "Data", WorksheetVisibility.Visible );
      sheet.Cells[ "A1" ].Value = "hello";

      workbook.Save();

      stream.Position = 0;
      using( var package = Package.Open( stream, FileMode.Open, FileAccess.Read ) )
      {
        string sheetXml = new StreamReader( package.GetPart( new Uri( "/xl/worksheets/sheet1.xml", UriKind.Relative ) ).GetStream() ).ReadToEnd();
        string strings = new StreamReader( package.GetPart( new Uri( "/xl/sharedStrings.xml", UriKind.Relative ) ).GetStream() ).ReadToEnd();
        Assert.Contains( "r=\"A1\"", sheetXml );
        Assert.Contains( "hello", strings );
      }
    }
  }
}
