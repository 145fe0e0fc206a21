/*
 * Tests LegacyShape.Write, which produces the VML shape element for a note or a comment.
 * WriteShape writes the element to a string and parses it back, so its attributes and ClientData
 * children in the Excel namespace can be inspected. A palette colour is written as a name with an
 * index, and other colours and comments are written as "infoBackground [80]". The style attribute
 * carries the size and the visibility.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class LegacyShapeTests
  {
    private static XElement WriteShape( LegacyShape shape )
    {
      var text = new StringWriter();
      // The XML declaration is omitted so the output is a single element that XElement.Parse
      // accepts.
      using( var writer = XmlWriter.Create( text, new XmlWriterSettings { OmitXmlDeclaration = true } ) )
      {
        shape.Write( writer );
      }
      return XElement.Parse( text.ToString() );
    }

    [Fact]
    public void Write_NoteShowsItsPaletteColourSizeAndCellInTheClientData()
    {
      var workbook = new Workbook();
      var sheet = new Worksheet( workbook, "Sheet1", 1, WorksheetVisibility.Visible );
      var note = new Note( sheet.Cells[ "B2" ] ) { BackgroundColor = Color.Red, IsShown = true };
      note.Protection.LockText = false;

      var shape = WriteShape( new LegacyShape( "_x0000_s", note ) );

      Assert.Equal( "red[10]", (string)shape.Attribute( "fillcolor" ) );
      Assert.Contains( "width:144pt;height:79pt;", (string)shape.Attribute( "style" ) );
      Assert.EndsWith( "visibility:visible", (string)shape.Attribute( "style" ) );
      var clientData = shape.Element( Workbook.x + "ClientData" );
      Assert.Equal( "2, 15, 0, 10, 5, 15, 5, 15", (string)clientData.Element( Workbook.x + "Anchor" ) );
      // B2 is row 1 and column 1, counted from zero.
      Assert.Equal( "1", (string)clientData.Element( Workbook.x + "Row" ) );
      Assert.Equal( "1", (string)clientData.Element( Workbook.x + "Column" ) );
      // The LockText flag turned off is written as "False", while the untouched Locked flag is
      // left out.
      Assert.Equal( "False", (string)clientData.Element( Workbook.x + "LockText" ) );
      Assert.Null( clientData.Element( Workbook.x + "Locked" ) );
    }

    [Fact]
    public void Write_ColourOutsideThePaletteAndCommentsFallBackToInfoBackground()
    {
      var workbook = new Workbook();
      var sheet = new Worksheet( workbook, "Sheet1", 1, WorksheetVisibility.Visible );
      // This colour is not in the palette, so it falls back to infoBackground.
      var note = new Note( sheet.Cells[ "A1" ] ) { BackgroundColor = Color.FromArgb( 0x12, 0x34, 0x56 ) };

      Assert.Equal( "infoBackground [80]", (string)WriteShape( new LegacyShape( "n", note ) ).Attribute( "fillcolor" ) );
      var comment = WriteShape( new LegacyShape( "c", new Comment( sheet.Cells[ "A1" ] ) ) );
      Assert.Equal( "infoBackground [80]", (string)comment.Attribute( "fillcolor" ) );
      // A comment that is not shown gets hidden visibility.
      Assert.EndsWith( "visibility:hidden", (string)comment.Attribute( "style" ) );
    }
  }
}
