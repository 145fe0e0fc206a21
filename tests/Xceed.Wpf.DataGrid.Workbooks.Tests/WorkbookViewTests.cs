/*
 * Checks how a workbook view writes itself as an XML fragment. A view with default values writes
 * nothing, and a changed ActiveTab writes a single workbookView element in the SpreadsheetML
 * namespace.
 */
using System;
using System.IO;
using System.Xml;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class WorkbookViewTests
  {
    internal static string WriteView( WorkbookView view )
    {
      var text = new StringWriter();
      // Fragment conformance and the omitted declaration let empty output come back as an empty
      // string.
      using( var writer = XmlWriter.Create( text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment } ) )
      {
        view.Write( writer );
      }
      return text.ToString();
    }

    [Fact]
    public void Write_LeavesOutDefaults()
    {
      Assert.Equal( string.Empty, WriteView( new WorkbookView() ) );
      Assert.Equal( "<workbookView activeTab=\"2\" xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" />",
        WriteView( new WorkbookView { ActiveTab = 2 } ) );
    }

    [Fact]
    public void ActiveTab_RejectsValuesBelowMinusOne()
    {
      // Assert.Throws matches the exact type, so the setter is expected to throw the base
      // Exception rather than a derived one.
      Assert.Throws<Exception>( () => new WorkbookView { ActiveTab = -2 } );
    }
  }
}
