/*
 * Tests LegacyDrawing, which writes notes into a VML package part and reads them back. Notes are
 * added to a drawing over a sheet with a shape id prefix. Write serialises them into a Package
 * part. Read on a drawing applies the XML it finds to the notes that drawing already holds. Each
 * new LegacyDrawing takes the next vmlDrawing number in its UriString.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using Xceed.Wpf.DataGrid.Workbooks;
using Xunit;

namespace Xceed.Wpf.DataGrid.Workbooks.Tests
{
  public class LegacyDrawingTests
  {
    [Fact]
    public void WriteThenRead_BringsBackTheNoteSettings()
    {
      var workbook = new Workbook();
      var sheet = new Worksheet( workbook, "Sheet1", 1, WorksheetVisibility.Visible );
      var note = new Note( sheet.Cells[ "C3" ] ) { IsShown = true, BackgroundColor = Color.Yellow };
      note.TextAlignment.Horizontal = HorizontalAlignment.Center;
      note.Protection.Locked = false;
      var drawing = new LegacyDrawing( sheet );
      drawing.Add( note, "_x0000_s" );

      // readBack starts from defaults inside a separate drawing, so its settings can only come
      // from the XML that is read.
      var readBack = new Note( sheet.Cells[ "C3" ] );
      var drawingRead = new LegacyDrawing( sheet );
      drawingRead.Add( readBack, "_x0000_s" );
      // The package lives in a MemoryStream, so nothing is written to disk.
      using( var package = Package.Open( new MemoryStream(), FileMode.Create, FileAccess.ReadWrite ) )
      {
        var part = package.CreatePart( new Uri( drawing.UriString, UriKind.Relative ), "application/vnd.openxmlformats-officedocument.vmlDrawing" );
        drawing.Write( part );
        using( var reader = XmlReader.Create( part.GetStream( FileMode.Open, FileAccess.Read ) ) )
        {
          drawingRead.Read( reader );
        }
      }

      // Two drawings were created on the sheet, so they take numbers 1 and 2.
      Assert.Equal( "/xl/drawings/vmlDrawing1.vml", drawing.UriString );
      Assert.Equal( "/xl/drawings/vmlDrawing2.vml", drawingRead.UriString );
      Assert.True( readBack.IsShown );
      Assert.Equal( Color.Yellow.ToArgb(), readBack.BackgroundColor.Value.ToArgb() );
      Assert.Equal( HorizontalAlignment.Center, readBack.TextAlignment.Horizontal );
      Assert.False( readBack.Protection.Locked );
      // LockText was never set, yet it reads back true.
      Assert.True( readBack.Protection.LockText );
    }

    [Fact]
    public void Read_ShapesWithoutFillOrWithAHexFill_SetsTheHexColour()
    {
      var sheet = new Worksheet( new Workbook(), "Sheet1", 1, WorksheetVisibility.Visible );
      var plain = new Note( sheet.Cells[ "A1" ] );
      var yellow = new Note( sheet.Cells[ "B1" ] );
      var drawing = new LegacyDrawing( sheet );
      drawing.Add( plain, "_x0000_s" );
      drawing.Add( yellow, "_x0000_s" );
      // The first shape has no fillcolor attribute and the second a hex one; their ClientData
      // names column 0 and column 1 of row 0.
      string vml = "<xml xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\">"
        + "<v:shape><x:ClientData ObjectType=\"Note\"><x:Anchor>1,15,0,2,3,15,4,16</x:Anchor><x:Row>0</x:Row><x:Column>0</x:Column></x:ClientData></v:shape>"
        + "<v:shape fillcolor=\"#ffffe1\"><x:ClientData ObjectType=\"Note\"><x:Anchor>2,15,0,2,4,15,4,16</x:Anchor><x:Row>0</x:Row><x:Column>1</x:Column></x:ClientData></v:shape></xml>";

      using( var reader = XmlReader.Create( new StringReader( vml ) ) )
      {
        drawing.Read( reader );
      }

      // A shape with no fill leaves BackgroundColor null rather than setting a default colour.
      Assert.Null( plain.BackgroundColor );
      // The hex colour is read as RGB with full alpha, so #ffffe1 becomes 0xFFFFFFE1.
      Assert.Equal( unchecked( (int)0xFFFFFFE1 ), yellow.BackgroundColor.Value.ToArgb() );
    }
  }
}
