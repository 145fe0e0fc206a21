/*
 * The drawing part of a worksheet (/xl/drawings/drawingN.xml, N from the workbook-wide drawing
 * counter), which holds the worksheet's pictures. Writing it stores each picture's media part,
 * records one image relationship per picture in RelationshipsData and writes those relationships
 * next to the drawing part.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using Xceed.Document.NET;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Drawing : WorksheetElement
  {
    internal const string SpreadsheetDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";

    internal Drawing( Worksheet worksheet )
      : base( worksheet )
    {
      this.UriString = "/xl/drawings/drawing" + ( ++this.Workbook.DrawingCounter ) + ".xml";
      this.RelationshipsData = new List<DrawingRelationshipData>();
    }

    internal string UriString { get; private set; }

    internal List<DrawingRelationshipData> RelationshipsData { get; private set; }

    internal void Write( Package package, PackagePart drawingPackagePart )
    {
      this.RelationshipsData.Clear();

      using( var stream = new PackagePartStream( drawingPackagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        var settings = new XmlWriterSettings() { Indent = true, IndentChars = " " };
        using( XmlWriter xmlWriter = XmlWriter.Create( stream, settings ) )
        {
          xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
          xmlWriter.WriteStartElement( "xdr", "wsDr", SpreadsheetDrawingNamespace );
          foreach( var picture in this.Worksheet.Pictures )
          {
            HelperFunctions.AddPicturePart( package, drawingPackagePart, picture );
            picture.SetIsDirty( false );
          }
          xmlWriter.WriteEndElement();
        }
      }

      if( this.RelationshipsData.Count > 0 )
      {
        HelperFunctions.WriteRelationships( this.Workbook, drawingPackagePart, this.RelationshipsData );
      }
    }
  }
}
