/*
 * Creates, finds and removes the parts of a spreadsheet package and records the relationships
 * between them. It also supplies the unit, address, value-type, style and search-and-replace
 * helpers that the workbook classes call. The workbook part must exist before the styles, theme,
 * shared strings, worksheet or persons parts are added, because each of those locates it through
 * GetMainWorkbookPart. Relationships from the workbook part go straight into the package. Those of
 * a worksheet or drawing are collected as relationship data on the owning object, and
 * WriteRelationships can write them into a sibling _rels part. Cell style edits share one static
 * map of visited style-pool indexes, which is emptied at the end of each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xceed.Document.NET;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// Every member is static; the only mutable state is VisitedCellStyles.
  /// </summary>
  internal class HelperFunctions
  {
    /// <summary>
    /// Maps the style-pool index a cell had before an update in UpdateCellsStyleProperty to the
    /// index it had afterwards, so later cells sharing the old index can reuse the result. Being
    /// static, it is shared by all calls, and it is cleared at the end of each one.
    /// </summary>
    private static Dictionary<int, ushort> VisitedCellStyles = new Dictionary<int, ushort>();

    /// <summary>
    /// Selects which embedded compressed XML resource GetResources names.
    /// </summary>
    internal enum ResourceType
    {
      DefaultStyle,
      DefaultTheme
    };

    /// <summary>
    /// Content types used in two ways: they are compared case-insensitively with
    /// PackagePart.ContentType to find parts, and they are passed to CreatePart when parts are
    /// added.
    /// </summary>
    internal const string SharedStringsType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml";
    internal const string SheetType = "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml";
    internal const string StylesType = "application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml";
    internal const string WorkbookType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml";
    internal const string MacroWorkbookType = "application/vnd.ms-excel.sheet.macroEnabled.main+xml";
    internal const string TableType = "application/vnd.openxmlformats-officedocument.spreadsheetml.table+xml";
    internal const string CalcChainType = "application/vnd.openxmlformats-officedocument.spreadsheetml.calcChain+xml";
    internal const string ThemeType = "application/vnd.openxmlformats-officedocument.theme+xml";
    internal const string DrawingType = "application/vnd.openxmlformats-officedocument.drawing+xml";
    internal const string RelationshipType = "application/vnd.openxmlformats-package.relationships+xml";
    internal const string CommentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.comments+xml";
    internal const string ThreadCommentType = "application/vnd.ms-excel.threadedcomments+xml";
    internal const string LegacyDrawingType = "application/vnd.openxmlformats-officedocument.vmlDrawing";
    internal const string PersonsType = "application/vnd.ms-excel.person+xml";
    /// <summary>
    /// Relationship type URIs written into package relationships or RelationshipData entries;
    /// GetRelationshipsByType finds existing relationships by these exact strings.
    /// </summary>
    internal const string SharedStringRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";
    internal const string StylesRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
    internal const string ThemeRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme";
    internal const string WorkbookRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
    internal const string WorksheetRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
    internal const string TableRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table";
    internal const string CalcChainRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/calcChain";
    internal const string ImageRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
    internal const string DrawingRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";
    internal const string HyperlinkRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
    internal const string CommentsRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";
    internal const string ThreadCommentsRelationType = "http://schemas.microsoft.com/office/2017/10/relationships/threadedComment";
    internal const string LegacyDrawingRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/vmlDrawing";
    internal const string PersonsRelationType = "http://schemas.microsoft.com/office/2017/10/relationships/person";
    /// <summary>
    /// Bounds for the EMU values accepted by ConvertToEmu. Both are exclusive there, and its error
    /// message converts them back to the caller's unit.
    /// </summary>
    internal const long MaxDistanceNumber = 27273042316900;
    internal const long MinDistanceNumber = -27273042329600;
    /// <summary>
    /// English Metric Units per inch and per centimetre, the integer unit that drawings use for
    /// distances.
    /// </summary>
    const int EmuPerInch = 914400;
    const int EmuPerCm = 360000;
    /// <summary>
    /// 0.75 equals 72/96, the points-per-pixel ratio at 96 DPI; ConvertWidthToPoint multiplies by
    /// it twice.
    /// </summary>
    internal const float PixelToPointFactor = 0.75f;
    /// <summary>
    /// EMU per point: 914400 / 72 = 12700, used by ConvertToEmu and ConvertToMeasure for
    /// Units.Point.
    /// </summary>
    internal const int DpiToPointFactor = 12700;

    /// <summary>
    /// Creates the uncompressed /xl/workbook.xml part and the package-level officeDocument
    /// relationship to it. It then returns a skeleton document with empty bookViews and sheets
    /// elements.
    /// </summary>
    internal static XDocument AddWorkbook( Package package )
    {
      PackagePart partWorkbook = package.CreatePart( new Uri( "/xl/workbook.xml", UriKind.Relative ), WorkbookType, CompressionOption.NotCompressed );
      package.CreateRelationship( partWorkbook.Uri, TargetMode.Internal, WorkbookRelationType );

      XDocument document;
      // The part stream is only opened with FileMode.Create and closed again when the reader is
      // disposed; no XML is written into the part here, and the content exists only as the
      // returned XDocument.
      using( StreamReader streamReader = new StreamReader( partWorkbook.GetStream( FileMode.Create, FileAccess.ReadWrite ) ) )
      {
        document = XDocument.Parse(
        @"<?xml version='1.0' encoding='utf-8' standalone='yes'?>
              <workbook xmlns=""http://schemas.openxmlformats.org/spreadsheetml/2006/main"" xmlns:r=""http://schemas.openxmlformats.org/officeDocument/2006/relationships"">
                <bookViews>
                </bookViews>
                <sheets/>
              </workbook>" );
      }

      return document;
    }
    /// <summary>
    /// Writes the default stylesheet, taken from an embedded gzip resource, into a new
    /// /xl/styles.xml part and links it from the workbook part. AddWorkbook must run first, because
    /// GetMainWorkbookPart uses Single and throws when no workbook part exists.
    /// </summary>
    internal static void AddDefaultStyles( Package package )
    {
      Uri partUriStyles = new Uri( "/xl/styles.xml", UriKind.Relative );

      PackagePart partStyles = package.CreatePart( partUriStyles, StylesType, CompressionOption.Normal );

      XDocument contentStyles = DecompressXMLResource( GetResources( ResourceType.DefaultStyle ) );

      // Disposing the writer at the end of the using block also closes the wrapped part stream.
      using( StreamWriter streamWriter = new StreamWriter( new PackagePartStream( partStyles.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        contentStyles.Save( streamWriter, SaveOptions.None );
      }

      PackagePart partWorkbook = GetMainWorkbookPart( package );
      partWorkbook.CreateRelationship( partUriStyles, TargetMode.Internal, StylesRelationType );
    }
    /// <summary>
    /// Same steps as AddDefaultStyles, for the default theme at /xl/theme/theme1.xml; GetThemePart
    /// and GetThemeColor later find it by ThemeType.
    /// </summary>
    internal static void AddDefaultTheme( Package package )
    {
      Uri partUriTheme = new Uri( "/xl/theme/theme1.xml", UriKind.Relative );

      PackagePart partTheme = package.CreatePart( partUriTheme, ThemeType, CompressionOption.Normal );

      XDocument documentTheme = DecompressXMLResource( GetResources( ResourceType.DefaultTheme ) );

      using( StreamWriter streamWriter = new StreamWriter( new PackagePartStream( partTheme.GetStream( FileMode.Create, FileAccess.Write ) ) ) )
      {
        documentTheme.Save( streamWriter, SaveOptions.None );
      }

      PackagePart mainWorkbookPart = GetMainWorkbookPart( package );
      mainWorkbookPart.CreateRelationship( partUriTheme, TargetMode.Internal, ThemeRelationType );
    }

    /// <summary>
    /// Clears the sheets element of the in-memory workbook XML. It then removes every worksheet
    /// relationship from the workbook part and deletes every part whose content type is SheetType.
    /// Other parts, such as tables or drawings, are left in place.
    /// </summary>
    internal static void RemoveWorksheets( XElement mainWorkbookXElement, Package package )
    {
      XElement sheetsElement = mainWorkbookXElement.Element( XName.Get( "sheets", Workbook.WorkbookNamespace.NamespaceName ) );
      if( sheetsElement != null )
      {
        sheetsElement.RemoveAll();
      }

      // Delete all worksheets
      var worksheets = GetWorksheetParts( package );

      // Delete all worksheet relations in main workbook part.
      PackagePart mainWorkbookPart = GetMainWorkbookPart( package );
      // ToList takes a snapshot, so deleting relationships inside the loop does not change the
      // collection being enumerated.
      IEnumerable<PackageRelationship> worksheetRelationships = mainWorkbookPart.GetRelationshipsByType( WorksheetRelationType );
      foreach( PackageRelationship pkRelationship in worksheetRelationships.ToList() )
      {
        mainWorkbookPart.DeleteRelationship( pkRelationship.Id );
      }

      // GetWorksheetParts is lazy; materialising it here fixes the list of parts before DeletePart
      // changes the package's parts.
      foreach( PackagePart wsPart in worksheets.ToList() )
      {
        package.DeletePart( wsPart.Uri );
      }
    }
    /// <summary>
    /// For each calcChain relationship, removes the relationship from the workbook part and deletes
    /// all parts of CalcChainType. When the workbook has no such relationship, calcChain parts are
    /// not touched.
    /// </summary>
    internal static void RemoveCalculationChains( Package package )
    {
      PackagePart partWorkbook = GetMainWorkbookPart( package );

      IEnumerable<PackageRelationship> calcChainRelationships = partWorkbook.GetRelationshipsByType( CalcChainRelationType );
      foreach( PackageRelationship calcChainRelation in calcChainRelationships.ToList() )
      {
        partWorkbook.DeleteRelationship( calcChainRelation.Id );

        // Parts are found by content type, not by the relationship's target, so the first
        // relationship removes every calcChain part and any later one finds none left.
        IEnumerable<PackagePart> calcChainParts = package.GetParts().Where( p => p.ContentType.Equals( CalcChainType, StringComparison.CurrentCultureIgnoreCase ) );
        foreach( PackagePart calcChainPart in calcChainParts.ToList() )
        {
          package.DeletePart( calcChainPart.Uri );
        }
      }
    }
    /// <summary>
    /// Returns the colour at position themeIndex in the theme, counting sysClr and srgbClr elements
    /// from 0 in document order after the clrScheme element. Throws InvalidDataException when the
    /// clrScheme element ends first, or when the element at that position has an empty val so the
    /// method moves past it.
    /// </summary>
    internal static Color GetThemeColor( Package package, int themeIndex )
    {
      using( XmlReader reader = XmlReader.Create( GetThemePart( package ).GetStream(), new XmlReaderSettings { CloseInput = true } ) )
      {
        if( reader.ReadToDescendant( "clrScheme", Workbook.DrawingNamespace.NamespaceName ) )
        {
          int index = 0;
          while( reader.Read() )
          {
            if( reader.NodeType == XmlNodeType.Element )
            {
              if( ( reader.LocalName == "sysClr" ) || ( reader.LocalName == "srgbClr" ) )
              {
                // Example: with themeIndex 2, the third sysClr or srgbClr element is read; the
                // counter still advances past the first two.
                if( index == themeIndex )
                {
                  string colorValue = reader.GetAttribute( "val" );
                  if( !string.IsNullOrEmpty( colorValue ) )
                  {
                    // A val that is not hexadecimal, such as a system colour name on sysClr, makes
                    // int.Parse throw; the lastClr attribute is then parsed instead, and if that
                    // fails too its exception leaves the method.
                    try
                    {
                      return Color.FromArgb( int.Parse( colorValue, NumberStyles.HexNumber ) );
                    }
                    catch( Exception )
                    {
                      colorValue = reader.GetAttribute( "lastClr" );
                      if( !string.IsNullOrEmpty( colorValue ) )
                        return Color.FromArgb( int.Parse( colorValue, NumberStyles.HexNumber ) );
                    }
                  }
                }
                ++index;
              }
            }
            if( reader.NodeType == XmlNodeType.EndElement && reader.LocalName == "clrScheme" )
              break;
          }
        }

        throw new InvalidDataException( "Can't find themeIndex " + themeIndex.ToString() + " in themes." );
      }
    }

    /// <summary>
    /// Replaces any shared-strings part. The existing workbook relationship and the
    /// /xl/sharedStrings.xml part are removed, then a new relationship and an empty part are
    /// created. The returned part has no content, and the caller writes into it.
    /// </summary>
    internal static PackagePart AddSharedStrings( Package package )
    {
      Uri sharedStringsUri = new Uri( "/xl/sharedStrings.xml", UriKind.Relative );

      // Delete relation if already exist
      PackagePart mainWorkbookPart = GetMainWorkbookPart( package );
      // Only the first relationship of this type is removed.
      PackageRelationship relationSharedStrings = mainWorkbookPart.GetRelationshipsByType( SharedStringRelationType ).FirstOrDefault();
      if( relationSharedStrings != null )
      {
        mainWorkbookPart.DeleteRelationship( relationSharedStrings.Id );
      }

      // Delete part if already exist
      if( package.PartExists( sharedStringsUri ) )
      {
        package.DeletePart( sharedStringsUri );
      }
      mainWorkbookPart.CreateRelationship( sharedStringsUri, TargetMode.Internal, SharedStringRelationType );
      return package.CreatePart( sharedStringsUri, SharedStringsType, CompressionOption.Normal );
    }
    /// <summary>
    /// Creates the worksheet part at the worksheet's own UriString, lets the worksheet write its
    /// XML into it, and links it from the workbook part. Returns the Id the package assigned to
    /// that relationship.
    /// </summary>
    internal static string AddWorksheet( Package package, Worksheet worksheet )
    {
      PackagePart packagePart = package.CreatePart( new Uri( worksheet.UriString, UriKind.Relative ), SheetType, CompressionOption.Normal );
      using( Stream outStream = new PackagePartStream( packagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        worksheet.Write( outStream );
      }

      PackagePart mainWorkbookPart = GetMainWorkbookPart( package );
      PackageRelationship packageRelationship = mainWorkbookPart.CreateRelationship( packagePart.Uri, TargetMode.Internal, WorksheetRelationType );
      return packageRelationship.Id;
    }
    /// <summary>
    /// Example: a table with Id 3 is written to /xl/tables/table3.xml. UriString is set after the
    /// write but before GetTableRelationshipId, which uses it as the relationship target.
    /// </summary>
    internal static string AddTablePart( Package package, Table table )
    {
      string uriString = "/xl/tables/table" + table.Id.ToString() + ".xml";

      PackagePart packagePart = package.CreatePart( new Uri( uriString, UriKind.Relative ), TableType, CompressionOption.Normal );
      using( Stream outStream = new PackagePartStream( packagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        table.Write( outStream );
      }
      table.UriString = uriString;

      return GetTableRelationshipId( table );
    }
    /// <summary>
    /// Rewrites the drawing part only when it is absent or when any picture of the worksheet is
    /// dirty; otherwise the existing part is kept. In both cases a new drawing relationship is
    /// appended to the worksheet's relationship data and its Id is returned, so each call adds one
    /// entry.
    /// </summary>
    internal static string AddDrawing( Package package, Drawing drawing )
    {
      PackagePart packagePart = null;

      // The stale part is deleted first so that CreatePart, which rejects a URI already in use,
      // can succeed.
      if( !package.PartExists( new Uri( drawing.UriString, UriKind.Relative ) ) || drawing.Worksheet.Pictures.Any( picture => picture.IsDirty() ) )
      {
        package.DeletePart( new Uri( drawing.UriString, UriKind.Relative ) );

        packagePart = package.CreatePart( new Uri( drawing.UriString, UriKind.Relative ), DrawingType, CompressionOption.Normal );
        drawing.Write( package, packagePart );
      }

      return GetDrawingRelationshipId( drawing );
    }
    /// <summary>
    /// Copies the picture's image into /xl/media/ under the picture's Name and Format. The copy is
    /// skipped when picture.UriString already names an existing part. A relationship from the
    /// drawing to the image is added on every call.
    /// </summary>
    internal static string AddPicturePart( Package package, PackagePart drawingPackagePart, Picture picture )
    {
      if( ( ( picture.UriString == null ) || !( package.PartExists( new Uri( picture.UriString, UriKind.Relative ) ) ) ) )
      {
        string uriString = "/xl/media/" + picture.Name + "." + picture.Format.ToString();
        // The content type is built from the same format text: image/ followed by
        // Format.ToString().
        PackagePart packagePart = package.CreatePart( new Uri( uriString, UriKind.Relative ), "image/" + picture.Format.ToString(), CompressionOption.Normal );

        using( PackagePartStream outStream = new PackagePartStream( packagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
        {
          Stream inputStream = picture.Stream;
          // Rewinding means the whole image is copied even if the stream was read before; setting
          // Position requires a seekable stream.
          inputStream.Position = 0;
          CopyStream( inputStream, outStream, 4096 );
        }

        // Recording the URI makes a later call skip the copy and gives GetPictureRelationshipId
        // its target.
        picture.UriString = uriString;
      }

      return GetPictureRelationshipId( picture );
    }
    /// <summary>
    /// Writes the worksheet's comments part and its VML drawing part together, and rewrites both
    /// when the comments part is absent or the worksheet's annotations are dirty. Two relationship
    /// entries, comments then VML, are always appended to the worksheet's data, and the Id of the
    /// VML entry is returned.
    /// </summary>
    internal static string AddAnnotation( Package package, AnnotationCollection annotations )
    {
      PackagePart packagePart = null;
      PackagePart vmlDrawingPart = null;
      if( !package.PartExists( new Uri( annotations.UriString, UriKind.Relative ) ) || annotations.Worksheet.Annotations.IsDirty() )
      {
        package.DeletePart( new Uri( annotations.UriString, UriKind.Relative ) );
        package.DeletePart( new Uri( annotations.Drawing.UriString, UriKind.Relative ) );


        packagePart = package.CreatePart( new Uri( annotations.UriString, UriKind.Relative ), CommentType, CompressionOption.Normal );
        vmlDrawingPart = package.CreatePart( new Uri( annotations.Drawing.UriString, UriKind.Relative ), LegacyDrawingType, CompressionOption.Normal );
        annotations.Write( packagePart, vmlDrawingPart );
      }

      Worksheet worksheet = annotations.Worksheet;
      // Count()+1 is read again after each Add. With 2 existing entries, the comments entry is
      // built from 3 and the VML entry from 4, which keeps the two apart.
      WorksheetRelationshipData commentRelationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = CommentsRelationType,
        Target = annotations.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      worksheet.RelationshipsData.Add( commentRelationshipData );

      WorksheetRelationshipData vmlRelationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = LegacyDrawingRelationType,
        Target = annotations.Drawing.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      worksheet.RelationshipsData.Add( vmlRelationshipData );

      return vmlRelationshipData.Id;
    }
    /// <summary>
    /// Rewrites the persons part when it is absent or dirty and, only in that case, adds a persons
    /// relationship from the workbook part. When the existing part is kept, this method adds no
    /// relationship.
    /// </summary>
    internal static void AddPersons( Package package, PersonCollection persons )
    {
      PackagePart packagePart = null;
      if( !package.PartExists( new Uri( persons.UriString, UriKind.Relative ) ) || persons.IsDirty() )
      {
        package.DeletePart( new Uri( persons.UriString, UriKind.Relative ) );

        packagePart = package.CreatePart( new Uri( persons.UriString, UriKind.Relative ), PersonsType, CompressionOption.Normal );
        persons.Write( packagePart );

        PackagePart mainWorkbookPart = GetMainWorkbookPart( package );
        PackageRelationship packageRelationship = mainWorkbookPart.CreateRelationship( packagePart.Uri, TargetMode.Internal, PersonsRelationType );
      }
    }
    /// <summary>
    /// Same pattern as AddAnnotation, for threaded comments: rewrite the part when absent or dirty,
    /// then always append one worksheet relationship entry and return its Id.
    /// </summary>
    internal static string AddThreadComments( Package package, ThreadCommentCollection comments )
    {
      PackagePart packagePart = null;
      if( !package.PartExists( new Uri( comments.UriString, UriKind.Relative ) ) || comments.IsDirty() )
      {
        package.DeletePart( new Uri( comments.UriString, UriKind.Relative ) );

        packagePart = package.CreatePart( new Uri( comments.UriString, UriKind.Relative ), ThreadCommentType, CompressionOption.Normal );
        comments.Write( packagePart );
      }

      Worksheet worksheet = comments.Worksheet;
      WorksheetRelationshipData threadCommentRelationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = ThreadCommentsRelationType,
        Target = comments.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      worksheet.RelationshipsData.Add( threadCommentRelationshipData );

      return threadCommentRelationshipData.Id;
    }

    /// <summary>
    /// Appends a new external hyperlink relationship to the worksheet's data on every call and
    /// returns its Id. Email hyperlinks get the target mailto: followed by DestinationAddress;
    /// other types use the address alone.
    /// </summary>
    internal static string GetHyperlinkRelationshipId( Hyperlink hyperlink )
    {
      Worksheet worksheet = hyperlink.Worksheet;

      string destination = hyperlink.Type == HyperlinkType.Email ? "mailto:" : "";
      destination += hyperlink.DestinationAddress;

      WorksheetRelationshipData relationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = HyperlinkRelationType,
        Target = destination,
        TargetMode = TargetMode.External.ToString()
      };
      worksheet.RelationshipsData.Add( relationshipData );

      return relationshipData.Id;
    }
    /// <summary>
    /// Appends an internal relationship targeting the table's UriString to the worksheet's data.
    /// UriString must already be set, as AddTablePart does.
    /// </summary>
    internal static string GetTableRelationshipId( Table table )
    {
      Worksheet worksheet = table.Worksheet;

      WorksheetRelationshipData relationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = TableRelationType,
        Target = table.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      worksheet.RelationshipsData.Add( relationshipData );

      return relationshipData.Id;
    }
    /// <summary>
    /// Appends an internal drawing relationship for drawing.UriString to the worksheet's data and
    /// returns its Id.
    /// </summary>
    internal static string GetDrawingRelationshipId( Drawing drawing )
    {
      Worksheet worksheet = drawing.Worksheet;

      WorksheetRelationshipData relationshipData = new WorksheetRelationshipData( worksheet.RelationshipsData.Count() + 1 )
      {
        Type = DrawingRelationship,
        Target = drawing.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      worksheet.RelationshipsData.Add( relationshipData );

      return relationshipData.Id;
    }
    /// <summary>
    /// This entry goes to the relationship data of the worksheet's drawing, not of the worksheet,
    /// because the image is referenced from the drawing part.
    /// </summary>
    internal static string GetPictureRelationshipId( Picture picture )
    {
      Drawing drawing = picture.Worksheet.Drawing;

      DrawingRelationshipData relationshipData = new DrawingRelationshipData( drawing.RelationshipsData.Count() + 1 )
      {
        Type = ImageRelationship,
        Target = picture.UriString,
        TargetMode = TargetMode.Internal.ToString()
      };
      drawing.RelationshipsData.Add( relationshipData );

      return relationshipData.Id;
    }

    /// <summary>
    /// Writes a relationships part for packagePart from the given entries. Example:
    /// /xl/worksheets/sheet1.xml becomes /xl/worksheets/sheet1.xml.rels, and inserting /_rels
    /// before the last slash gives /xl/worksheets/_rels/sheet1.xml.rels.
    /// </summary>
    internal static void WriteRelationships( Workbook workbook, PackagePart packagePart, IEnumerable<RelationshipData> relationshipsData )
    {
      string relationshipsUriString = packagePart.Uri.OriginalString + ".rels";
      relationshipsUriString = relationshipsUriString.Insert( relationshipsUriString.LastIndexOf( '/' ), "/_rels" );

      Stream outStream = new PackagePartStream( workbook.Package.CreatePart( new Uri( relationshipsUriString, UriKind.Relative ), RelationshipType, CompressionOption.Normal ).GetStream( FileMode.Create, FileAccess.Write ) );

      XmlWriterSettings settings = new XmlWriterSettings
        {
          Indent = true,
          IndentChars = " ",
          CloseOutput = true
        };
      using( XmlWriter w = XmlWriter.Create( outStream, settings ) )
      {
        // The XML declaration is written by hand as a processing instruction, with standalone set
        // to yes.
        w.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
        w.WriteStartElement( "Relationships", Workbook.RelationshipNamespace.NamespaceName );

        foreach( RelationshipData relationshipData in relationshipsData )
        {
          w.WriteStartElement( "Relationship" );
          w.WriteAttributeString( "Id", relationshipData.Id );
          w.WriteAttributeString( "Type", relationshipData.Type );
          w.WriteAttributeString( "Target", relationshipData.Target );
          // TargetMode is omitted when it is empty; the entries built in this file always set it
          // to Internal or External.
          if( !string.IsNullOrEmpty( relationshipData.TargetMode ) )
          {
            w.WriteAttributeString( "TargetMode", relationshipData.TargetMode );
          }
          w.WriteEndElement();
        }

        // WriteFullEndElement closes the root with an explicit end tag even when there are no
        // entries.
        w.WriteFullEndElement();
      }
    }

    /// <summary>
    /// Finds the single part whose content type is either the normal or the macro-enabled workbook
    /// type; Single throws when there is none or more than one.
    /// </summary>
    internal static PackagePart GetMainWorkbookPart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( WorkbookType, StringComparison.CurrentCultureIgnoreCase ) || p.ContentType.Equals( MacroWorkbookType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    /// <summary>
    /// The shared strings, styles and theme lookups use the same Single rule, while the table and
    /// worksheet lookups lazily return every match.
    /// </summary>
    internal static PackagePart GetSharedStringsPart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( SharedStringsType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    internal static IEnumerable<PackagePart> GetTableParts( Package package )
    {
      return package.GetParts().Where( p => p.ContentType.Equals( TableType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    internal static IEnumerable<PackagePart> GetWorksheetParts( Package package )
    {
      return package.GetParts().Where( p => p.ContentType.Equals( SheetType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    internal static PackagePart GetStylesPart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( StylesType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    internal static PackagePart GetThemePart( Package package )
    {
      return package.GetParts().Single( p => p.ContentType.Equals( ThemeType, StringComparison.CurrentCultureIgnoreCase ) );
    }
    /// <summary>
    /// Copies until Read returns 0; each pass writes only the bytes actually read, so a short final
    /// read is not padded.
    /// </summary>
    internal static void CopyStream( Stream input, Stream output, int bufferSize = 32768 )
    {
      byte[] buffer = new byte[bufferSize];
      int readCount;

      while( ( readCount = input.Read( buffer, 0, buffer.Length ) ) > 0 )
      {
        output.Write( buffer, 0, readCount );
      }
    }

    /// <summary>
    /// Collects the first run of non-digit characters and passes it to
    /// CellHelper.ConvertLetterToNumber. Example: AB12 collects A and B, stops at 1, and converts
    /// AB. Digits before any letter are skipped, so 12AB also converts AB.
    /// </summary>
    internal static int GetColumnIdFromCellAddress( string cellAddress )
    {
      StringBuilder sb = new StringBuilder( 5 );
      int length = cellAddress.Length;

      for( int i = 0; i < length; i++ )
      {
        char c = cellAddress[i];
        if( char.IsDigit( c ) )
        {
          if( sb.Length > 0 )
            break;
        }
        else
        {
          sb.Append( c );
        }
      }

      return CellHelper.ConvertLetterToNumber( sb.ToString() );
    }
    /// <summary>
    /// Turns zero-based ids into an address and returns null for any negative id. Example: row id 4
    /// gives the row text 5, placed after the letters for the column id.
    /// </summary>
    internal static string CreateCellAddress( int rowId, int columnId )
    {
      if( ( rowId < 0 ) || ( columnId < 0 ) )
        return null;

      string rowAddress = ( rowId + 1 ).ToString(); //In Excel, rows are numerated from 1, not from 0.
      string columnAddress = CellHelper.ConvertNumberToLetter( columnId );
      return columnAddress + rowAddress;
    }
    /// <summary>
    /// True only when the text is not blank and every character is a letter: AB is valid, while A1
    /// and an empty string are not.
    /// </summary>
    internal static bool IsColumnIdValid( string columnId )
    {
      if( string.IsNullOrWhiteSpace( columnId ) )
        return false;

      if( columnId.Any( c => !char.IsLetter( c ) ) )
        return false;

      return true;
    }
    /// <summary>
    /// Treats a null package, or one whose FileOpenAccess getter throws, as closed; reading the
    /// property serves only as a probe, and any exception counts.
    /// </summary>
    internal static bool IsPackageClosed( Package package )
    {
      if( package == null )
      {
        return true;
      }

      try
      {
        var o = package.FileOpenAccess;
      }
      catch( Exception )
      {
        return true;
      }

      return false;
    }
    /// <summary>
    /// Classifies a cell value by testing in a fixed order. Null and numeric types give Number;
    /// text types give Text after a length check; enums, chars and Guids give Text; then come
    /// DateTime, TimeSpan and bool. Any other type falls back to Number. The row and column ids are
    /// used only in the length check's error message.
    /// </summary>
    internal static DataType GetValueType( object value, int rowId = -1, int columnId = -1 )
    {
      if( value == null )
        return DataType.Number;

      if( IsNumber( value ) )
        return DataType.Number;

      if( IsText( value ) )
      {
        // Throws InvalidDataException when the text exceeds Cell.MaxCharacterCount; the message
        // names the cell when both ids are non-negative.
        ValidateTextLength( value, rowId, columnId );
        return DataType.Text;
      }

      if( IsEnum( value ) || IsChar( value ) || IsGuid( value ) )
        return DataType.Text;

      if( IsDateTime( value ) )
        return DataType.DateTime;

      if( IsTimeSpan( value ) )
        return DataType.TimeSpan;

      if( IsBoolean( value ) )
        return DataType.Boolean;

      return DataType.Number;
    }
    /// <summary>
    /// Guesses a typed value from text, trying double, then DateTime, then TimeSpan, then bool, and
    /// returns the string itself when none parses. The number test uses the invariant culture with
    /// NumberStyles.Any, so 1,234 gives 1234. The date and time tests use the current culture, and
    /// because dates come first, 12:30 usually parses as a DateTime on today's date rather than a
    /// TimeSpan.
    /// </summary>
    internal static object GetValueFromString( string value )
    {
      double numberValue;
      if( double.TryParse( value, NumberStyles.Any, CultureInfo.InvariantCulture, out numberValue ) )
        return numberValue;

      DateTime dateValue;
      if( DateTime.TryParse( value, out dateValue ) )
        return dateValue;

      TimeSpan timeValue;
      if( TimeSpan.TryParse( value, out timeValue ) )
        return timeValue;

      bool booleanValue;
      if( bool.TryParse( value, out booleanValue ) )
        return booleanValue;

      return value;
    }
    /// <summary>
    /// Converts a length to EMU. Millimetres are first divided by 10 and treated as centimetres,
    /// points use 12700 per point, and any other unit is taken as already in EMU and only rounded.
    /// Example: 25 mm becomes 2.5 cm, which times 360000 gives 900000; 10 points give 127000.
    /// </summary>
    internal static long ConvertToEmu( double value, Units unit )
    {
      long result = 0;

      if( ( unit == Units.Cm ) || ( unit == Units.Mm ) )
      {
        if( unit == Units.Mm )
          value /= 10;

        result = (long)Math.Round( value * EmuPerCm );
      }
      else if( unit == Units.Inch )
      {
        result = (long)Math.Round( value * EmuPerInch );
      }
      else if( unit == Units.Point )
      {
        result = (long)Math.Round( value * DpiToPointFactor );
      }
      else
      {
        result = (long)Math.Round( value );
      }

      // Both bounds are exclusive. Outside them an Exception is thrown whose message shows the
      // bounds converted back into the caller's unit and rounded to whole numbers by
      // Convert.ToInt64.
      if( result > MinDistanceNumber && result < MaxDistanceNumber )
        return result;
      else
        throw new Exception( "The value must be between " + Convert.ToInt64( ConvertToMeasure( MinDistanceNumber, unit ) ) + " and " + Convert.ToInt64( ConvertToMeasure( MaxDistanceNumber, unit ) ) + "." );
    }
    /// <summary>
    /// Inverse of ConvertToEmu, rounded to 3 decimals. Example: 900000 EMU in Mm is 900000 / 360000
    /// = 2.5 cm, times 10 gives 25; in Inch it is 0.984. Other units return the value unchanged and
    /// unrounded.
    /// </summary>
    internal static double ConvertToMeasure( double value, Units unit )
    {
      if( ( unit == Units.Cm ) || ( unit == Units.Mm ) )
      {
        double result = value / EmuPerCm;

        if( unit == Units.Mm )
          result *= 10;

        return Math.Round( result, 3 );
      }
      else if( unit == Units.Inch )
      {
        return Math.Round( value / EmuPerInch, 3 );
      }
      else if( unit == Units.Point )
      {
        return Math.Round( value / DpiToPointFactor, 3 );
      }
      else
      {
        return value;
      }
    }
    /// <summary>
    /// Turns a column width into points based on the font size. Example with font.Size 11 and width
    /// 10: 11 × 0.75 = 8.25, and 128 / 8.25 truncates to 15. Then (2560 + 15) / 256 = 10.0586,
    /// times 8.25 is 82.98, truncated to 82. Finally 82 × 0.75 = 61.5, and 61.5 × 0.9375 =
    /// 57.65625.
    /// </summary>
    internal static double ConvertWidthToPoint( double width, Font font )
    {
      return ( Math.Truncate( ( ( 256 * width + Math.Truncate( 128 / ( font.Size * PixelToPointFactor ) ) ) / 256 ) * ( font.Size * PixelToPointFactor ) ) * PixelToPointFactor ) * 0.9375;
    }
    /// <summary>
    /// Splits an address at the first colon into its two corners; a single address is used for
    /// both. Example: A1:C3 gives A1 and C3, and B2 gives B2 and B2. Null or empty input returns
    /// null.
    /// </summary>
    internal static CellRange GetCellRange( Worksheet worksheet, string address )
    {
      if( string.IsNullOrEmpty( address ) )
        return null;

      string fromAddress = "";
      string toAddress = "";

      int separatorIndex = address.IndexOf( ":" );
      if( separatorIndex != -1 )
      {
        fromAddress = address.Substring( 0, separatorIndex );
        toAddress = address.Substring( separatorIndex + 1, address.Length - separatorIndex - 1 );
      }
      else
      {
        fromAddress = address;
        toAddress = address;
      }
      return new CellRange( worksheet, fromAddress, toAddress );
    }
    /// <summary>
    /// Valid row ids run from 0 to Row.MaxRowCount - 1; because the id is zero-based, the bound
    /// itself is rejected.
    /// </summary>
    internal static void ValidateRowID( int rowId )
    {
      if( ( rowId < 0 ) || ( rowId >= Row.MaxRowCount ) )
      {
        throw new InvalidDataException( "Row Id must be between 0 and " + Row.MaxRowCount.ToString() + "." );
      }
    }
    /// <summary>
    /// Valid column ids run from 0 to Column.MaxColumnCount - 1, with the bound itself rejected.
    /// </summary>
    internal static void ValidateColumnID( int columnId )
    {
      if( ( columnId < 0 ) || ( columnId >= Column.MaxColumnCount ) )
      {
        throw new InvalidDataException( "Column Id must be between 0 and " + Column.MaxColumnCount.ToString() + "." );
      }
    }

    /// <summary>
    /// Applies one style property to each cell without creating a new style-pool entry for every
    /// cell. The first cell seen with a given pool index is updated with SetStyleProperty, and the
    /// index it ends with is stored against the old one. A later cell with the same old index
    /// either gets SetStyleProperty again, when IsStyleDefined is true, or is simply pointed at the
    /// stored index.
    /// </summary>
    internal static void UpdateCellsStyleProperty( IEnumerable<Cell> cells, string propertyName, object newPropertyValue )
    {
      foreach( Cell cell in cells )
      {
        ushort stylePoolId = cell.GetStylePoolIndex();

        // Example: cells X and Y both start at index 4. X is updated and ends at 9, so 4→9 is
        // stored. If Y's IsStyleDefined is false, Y is set to 9 without another update.
        if( VisitedCellStyles.TryGetValue( stylePoolId, out ushort updatedStylePoolId ) ) //If already visited
        {
          if( cell.IsStyleDefined() ) //If already "correctly" updated in the past
          {
            //Then the new property within the dictionnary contains in reality the current stylePoolId (see 'else' statement below)
            cell.SetStyleProperty( propertyName, newPropertyValue );
          }
          else //If already visited but incorrectly updated in the past
          {
            //Then use the updated stylePoolId
            cell.SetStylePoolIndex( updatedStylePoolId );
          }
        }
        else //If not already visited
        {
          //Update the cell's style with the intended property
          cell.SetStyleProperty( propertyName, newPropertyValue );

          //Flag the current stylePoolId as visited (through the dictionnary)
          VisitedCellStyles.Add( stylePoolId, cell.GetStylePoolIndex() );
        }
      }

      // Clearing here stops mappings from this call, which may be for a different property, from
      // being applied by the next call.
      VisitedCellStyles.Clear();
    }
    /// <summary>
    /// Sets a border property only on cells where that border lies on the edge of the range;
    /// startingElementIds and endingElementIds hold column ids in X and row ids in Y. Left applies
    /// to the first column, Right to the last, Top to the first row and Bottom to the last, while
    /// diagonal borders apply to every cell. Throws when propertyName maps to no border property.
    /// </summary>
    internal static void UpdateCellsStyleBorderProperty( IEnumerable<Cell> cells, Point startingElementIds, Point endingElementIds, string propertyName, object newPropertyValue )
    {
      var borderProperty = BorderCollection.GetBorderProperty( propertyName );
      if( borderProperty == null )
      {
        throw new InvalidDataException( "Can't get border property to update borders in cells." );
      }

      BorderType borderType = borderProperty.Item1;

      foreach( Cell cell in cells )
      {
        if( ( borderType == BorderType.Left && cell.ColumnId == startingElementIds.X ) ||
           ( borderType == BorderType.Right && cell.ColumnId == endingElementIds.X ) ||
           ( borderType == BorderType.Top && cell.RowId == startingElementIds.Y ) ||
           ( borderType == BorderType.Bottom && cell.RowId == endingElementIds.Y ) ||
           ( borderType == BorderType.DiagonalUp || borderType == BorderType.DiagonalDown || borderType == BorderType.Horizontal || borderType == BorderType.Vertical ) )
        {
          //Exception for Horizontal and Vertical border that must remove the border line if it is the external border of the range.
          if( borderType == BorderType.Horizontal )
          {
            // Horizontal becomes inner Bottom and Top borders. For rows 2 to 4, row 2 gets Bottom,
            // row 3 gets both and row 4 gets Top, so the outer edges are left untouched.
            if( cell.RowId < endingElementIds.Y )
            {
              //Remove "Bottom" border on cells
              string bottomBorderPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Bottom );
              cell.SetStyleProperty( bottomBorderPropertyName, newPropertyValue );
            }

            if( cell.RowId > startingElementIds.Y )
            {
              //Remove "Top" border on cells
              string topBorderPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Top );
              cell.SetStyleProperty( topBorderPropertyName, newPropertyValue );
            }
          }
          else if( borderType == BorderType.Vertical )
          {
            // Vertical works the same way by columns: Right is set on all but the last column and
            // Left on all but the first.
            if( cell.ColumnId < endingElementIds.X )
            {
              //Remove "Right" border on cells
              string rightBorderPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Right );
              cell.SetStyleProperty( rightBorderPropertyName, newPropertyValue );
            }

            if( cell.ColumnId > startingElementIds.X )
            {
              //Remove "Left" border on cells
              string leftBorderPropertyName = BorderCollection.ModifyBorderPropertyName( propertyName, BorderType.Left );
              cell.SetStyleProperty( leftBorderPropertyName, newPropertyValue );
            }
          }
          else
          {
            cell.SetStyleProperty( propertyName, newPropertyValue );
          }
        }
      }
    }

    /// <summary>
    /// Drops every whitespace character, not only those at the ends, so " A 1 " becomes "A1". Null
    /// and empty input are returned as they are.
    /// </summary>
    internal static string RemoveWhiteSpaces( string input )
    {
      if( string.IsNullOrEmpty( input ) )
      {
        return input;
      }

      return new string( input.ToCharArray().Where( c => !char.IsWhiteSpace( c ) ).ToArray() );
    }

    /// <summary>
    /// Replaces every non-overlapping occurrence of oldValue using the given StringComparison,
    /// scanning left to right and resuming just past each match. A null source gives null, and a
    /// null or empty oldValue returns source unchanged. Example with OrdinalIgnoreCase, source
    /// aXbx, oldValue x and newValue -: it appends a and -, resumes at 2, appends b and -, and
    /// returns a-b- once the resume index reaches the end.
    /// </summary>
    internal static string Replace( string source, string oldValue, string newValue, StringComparison comparisonType )
    {
      if( source == null )
      {
        return null;
      }
      else if( string.IsNullOrEmpty( oldValue ) )
      {
        return source;
      }

      StringBuilder resultStringBuilder = new StringBuilder( source.Length );

      const int valueNotFound = -1;
      int foundAt;
      int startSearchFromIndex = 0;
      while( ( foundAt = source.IndexOf( oldValue, startSearchFromIndex, comparisonType ) ) != valueNotFound )
      {
        resultStringBuilder.Append( source, startSearchFromIndex, foundAt - startSearchFromIndex );
        resultStringBuilder.Append( newValue );

        startSearchFromIndex = foundAt + oldValue.Length;
        // When a match ends the string there is no tail left to copy.
        if( startSearchFromIndex == source.Length )
        {
          return resultStringBuilder.ToString();
        }
      }

      // Copies the text after the last match, or the whole source when nothing matched.
      resultStringBuilder.Append( source, startSearchFromIndex, source.Length - startSearchFromIndex );
      return resultStringBuilder.ToString();
    }

    /// <summary>
    /// Tries the same conversions in the same order as GetValueFromString and gives the same
    /// results.
    /// </summary>
    internal static object ConvertStringToValueType( string valueToConvert )
    {
      double number;
      if( double.TryParse( valueToConvert, NumberStyles.Any, CultureInfo.InvariantCulture, out number ) )
        return number;

      DateTime dateValue;
      if( DateTime.TryParse( valueToConvert, out dateValue ) )
        return dateValue;

      TimeSpan timeValue;
      if( TimeSpan.TryParse( valueToConvert, out timeValue ) )
        return timeValue;

      bool boolean;
      if( bool.TryParse( valueToConvert, out boolean ) )
        return boolean;

      return valueToConvert;
    }
    /// <summary>
    /// Replaces searchValue in the given cells and returns how many occurrences were replaced.
    /// Matching works on text: searchValue and each non-null cell value are turned into strings by
    /// GetStringValue and compared with an ordinal, case-sensitive Contains. A cell whose whole
    /// text matches receives newValue as a whole. A partial match has the text replaced inside it
    /// and, when the types match, converted back.
    /// </summary>
    internal static int ReplaceContent( object searchValue, object newValue, IEnumerable<Cell> cells )
    {
      if( ( searchValue == null ) || ( cells == null ) )
      {
        return 0;
      }

      int numberOfReplacements = 0;

      string searchString = GetStringValue( searchValue );

      foreach( Cell cell in cells )
      {
        if( cell.Value == null )
        {
          continue;
        }

        string cellStringValue = GetStringValue( cell.Value );

        if( cellStringValue.Contains( searchString ) )
        {
          // Equal lengths together with Contains mean the whole text equals the search text.
          if( cellStringValue.Length == searchString.Length )// Search will equals value if match is in the beginning and the end of the string
          {
            // Bound to hyperlink special case: since value is a hyperlink bound to a link, remove the link if there.
            if( searchValue is Hyperlink && cell.IsHyperlinkBound() )
            {
              // Only when the search value is a hyperlink and the cell is bound to one is the
              // bound hyperlink found through the cell's parent ranges and removed from the
              // worksheet.
              CellRange range = cell.ParentRanges.FirstOrDefault( r => ( r.ParentWorksheetElement is Hyperlink ) && r.IsBoundElement( cell ) );
              if( range != null )
              {
                Hyperlink hyperlink = range.ParentWorksheetElement as Hyperlink;
                if( hyperlink != null )
                {
                  cell.Worksheet.Hyperlinks.Remove( hyperlink );
                }
              }
            }
            // No need to add text formatting operators because new value will be the result
            Hyperlink newHyperlinkValue = newValue as Hyperlink;
            // A hyperlink replacement is added through the worksheet's Hyperlinks at the cell's
            // row and column, with its display text and tooltip, instead of being set as the
            // value.
            if( newHyperlinkValue != null )
            {
              cell.Worksheet.Hyperlinks.Add( newHyperlinkValue.DestinationAddress, cell.RowId, cell.ColumnId, 1, 1, newHyperlinkValue.TextToDisplay, newHyperlinkValue.Tooltip );
            }
            else
            {
              cell.SetValueInternal( newValue );
            }

            // A whole-text match counts as one replacement.
            numberOfReplacements++;
          }
          else
          {
            // For a hyperlink, the destination address is inserted into the text; otherwise the
            // string form of newValue is used.
            string newValueString = GetStringValue( ( newValue is Hyperlink ) ? ( newValue as Hyperlink ).DestinationAddress : newValue );

            // string.Replace here is ordinal and replaces every occurrence.
            object newCellValue = cellStringValue.Replace( searchString, newValueString );

            // A FormattedText new value turns the whole result into a FormattedText with that
            // font.
            FormattedText newFormattedValue = newValue as FormattedText;
            if( newFormattedValue != null )
            {
              newCellValue = new FormattedText( newCellValue as string, newFormattedValue.Font );
            }

            if( !( newValue is Hyperlink ) )
            {
              DataType searchValueType = GetValueType( searchValue );
              DataType newValueType = GetValueType( newValue );
              if( searchValueType == newValueType )
              {
                switch( searchValueType )
                {
                  case DataType.Number:
                    switch( cell.DataType )
                    {
                      case DataType.DateTime:
                        newCellValue = DateTime.Parse( newCellValue as string );
                        break;
                      case DataType.TimeSpan:
                        newCellValue = TimeSpan.Parse( newCellValue as string );
                        break;
                      case DataType.Number:
                        newCellValue = Convert.ToDouble( newCellValue );
                        break;
                    }
                    break;
                  case DataType.TimeSpan:
                    newCellValue = newValue;
                    break;
                }
              }
            }

            cell.SetValueInternal( newCellValue );
            // Counts occurrences by splitting on the search text: abab split on ab gives three
            // pieces, so 2 are counted.
            numberOfReplacements += cellStringValue.Split( new string[] { searchString }, StringSplitOptions.None ).Length - 1;
          }

        }
      }

      return numberOfReplacements;
    }

    /// <summary>
    /// Loads an XML document from a gzip-compressed resource embedded in this assembly.
    /// </summary>
    private static XDocument DecompressXMLResource( string manifest_resource_name )
    {
      XDocument xdoc;
      using( GZipStream gzipStream = new GZipStream( Assembly.GetExecutingAssembly().GetManifestResourceStream( manifest_resource_name ), CompressionMode.Decompress ) )
      {
        using( StreamReader streamReader = new StreamReader( gzipStream ) )
        {
          xdoc = XDocument.Load( streamReader );
        }
      }

      return xdoc;
    }

    /// <summary>
    /// Maps each ResourceType to its embedded resource name; an unknown value gives null.
    /// </summary>
    private static string GetResources( ResourceType resType )
    {
      switch( resType )
      {
        case ResourceType.DefaultStyle:
          return "Xceed.Wpf.DataGrid.Workbooks.Resources.default_styles.xml.gz";
        case ResourceType.DefaultTheme:
          return "Xceed.Wpf.DataGrid.Workbooks.Resources.default_theme.xml.gz";
        default:
          break;
      }

      return null;
    }

    /// <summary>
    /// Covers the built-in integral and floating-point types plus decimal; char is not included, so
    /// GetValueType classes it as Text through IsChar.
    /// </summary>
    private static bool IsNumber( object value )
    {
      return value is int
          || value is double
          || value is float
          || value is byte
          || value is decimal
          || value is short
          || value is long
          || value is sbyte
          || value is ushort
          || value is uint
          || value is ulong;
    }
    private static bool IsDateTime( object value )
    {
      return value is DateTime;
    }
    private static bool IsTimeSpan( object value )
    {
      return value is TimeSpan;
    }
    private static bool IsBoolean( object value )
    {
      return value is bool;
    }
    /// <summary>
    /// String, FormattedText, FormattedTextList and List&lt;FormattedText&gt; count as text;
    /// ValidateTextLength measures and GetStringValue flattens these same four shapes.
    /// </summary>
    private static bool IsText( object value )
    {
      return value is string
          || value is FormattedText
          || value is FormattedTextList
          || value is List<FormattedText>;
    }
    private static bool IsEnum( object value )
    {
      return ( value is Enum );
    }
    private static bool IsChar( object value )
    {
      return ( value is char );
    }
    private static bool IsGuid( object value )
    {
      return ( value is Guid );
    }
    /// <summary>
    /// Counts the characters across all runs of a list, or the length of a single text or string,
    /// and throws InvalidDataException above Cell.MaxCharacterCount. Example: runs of 3 and 4
    /// characters count as 7.
    /// </summary>
    private static void ValidateTextLength( object value, int rowId = -1, int columnId = -1 )
    {
      int charactersCount = 0;
      if( value is FormattedTextList )
      {
        charactersCount = ( value as FormattedTextList ).Select( formattedText => formattedText.Text.Length ).Sum();
      }
      else if( value is List<FormattedText> )
      {
        charactersCount = ( value as List<FormattedText> ).Select( formattedText => formattedText.Text.Length ).Sum();
      }
      else
      {
        charactersCount = ( value is FormattedText ) ? ( value as FormattedText ).Text.Length : ( value as string ).Length;
      }

      if( charactersCount > Cell.MaxCharacterCount )
      {
        if( ( rowId >= 0 ) && ( columnId >= 0 ) )
          throw new InvalidDataException( "Cell " + CreateCellAddress( rowId, columnId ) + " must not contains more than " + Cell.MaxCharacterCount.ToString() + " characters." );
        else
          throw new InvalidDataException( "Cell must not contains more than " + Cell.MaxCharacterCount.ToString() + " characters." );
      }
    }
    /// <summary>
    /// Flattens a value to the text used for matching. Runs of a FormattedTextList or
    /// List&lt;FormattedText&gt; are joined with no separator, FormattedText gives its Text, a
    /// Hyperlink its TextToDisplay, and anything else its ToString. The value must not be null.
    /// </summary>
    private static string GetStringValue( object valueToEvaluate )
    {
      FormattedTextList valueToEvaluateAsFormattedTextList = valueToEvaluate as FormattedTextList;
      if( valueToEvaluateAsFormattedTextList != null )
      {
        return string.Join( "", valueToEvaluateAsFormattedTextList.Select( formattedTextValue => formattedTextValue.Text ) );
      }

      List<FormattedText> valueToEvaluateAsFormattedTextEnumerable = valueToEvaluate as List<FormattedText>;
      if( valueToEvaluateAsFormattedTextEnumerable != null )
      {
        return string.Join( "", valueToEvaluateAsFormattedTextEnumerable.Select( formattedTextValue => formattedTextValue.Text ) );
      }

      FormattedText valueToEvaluateAsFormattedText = valueToEvaluate as FormattedText;
      if( valueToEvaluateAsFormattedText != null )
      {
        return valueToEvaluateAsFormattedText.Text;
      }

      Hyperlink valueToEvaluateAsHyperlink = valueToEvaluate as Hyperlink;
      if( valueToEvaluateAsHyperlink != null )
      {
        return valueToEvaluateAsHyperlink.TextToDisplay;
      }

      return valueToEvaluate.ToString();
    }
  }
}
