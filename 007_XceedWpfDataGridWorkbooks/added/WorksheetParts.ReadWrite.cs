/*
 * Reading, writing, clearing and cloning of the worksheet parts that Worksheet drives: merged
 * cells, hyperlinks, notes (comments part + VML drawing) and threaded comments, tables, the
 * picture drawing, and the workbook's structure protection check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    /// <summary>
    /// Structure protection of the workbook; null when the workbook is not protected.
    /// </summary>
    internal WorkbookProtection Protection { get; set; }

    // Sheets can't be renamed, added, hidden or recoloured while the structure is protected.
    internal void ValidateCanModify()
    {
      // A null Protection counts as an unprotected workbook, so the check passes. A protection
      // object whose ProtectStructure is false also lets the change through. Only both conditions
      // together throw.
      if( ( this.Protection != null ) && this.Protection.ProtectStructure )
        throw new InvalidOperationException( "The workbook structure is protected. Un-protect it first." );
    }
  }

  internal partial class MergedCellCollection : IEnumerable<CellRange>
  {
    /// <summary>
    /// Ranges are kept in the order they were added, and Write emits them in that same order.
    /// </summary>
    private readonly List<CellRange> m_mergedCells = new List<CellRange>();

    public int Count
    {
      get
      {
        return m_mergedCells.Count;
      }
    }

    internal void Add( CellRange cellRange )
    {
      // The link runs both ways: the range points back to this collection, and each cell it covers
      // records the range in ParentRanges. This lets a cell find the merges it belongs to.
      cellRange.ParentWorksheetElement = this;
      foreach( var cell in cellRange.Elements )
        cell.ParentRanges.Add( cellRange );
      m_mergedCells.Add( cellRange );
    }

    // Reads the mergeCell children (ref="A1:B2") of the mergeCells element.
    internal void Read( XmlReader xmlReader )
    {
      // A self-closing mergeCells element has no end tag. Without this return, the loop would run
      // on past it and consume the elements that follow, looking for a closing mergeCells that
      // never comes.
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "mergeCell" ) )
        {
          // A missing ref becomes an empty string. Splitting that gives one element, as does a
          // single address such as "A1", so only a two-part ref like "A1:B2" produces a merged
          // range.
          string[] addresses = ( xmlReader.GetAttribute( "ref" ) ?? string.Empty ).Split( ':' );
          if( addresses.Length == 2 )
            this.Add( new CellRange( this.Worksheet, addresses[ 0 ], addresses[ 1 ] ) );
        }
        else if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "mergeCells" ) )
          break;
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      foreach( var range in m_mergedCells )
      {
        xmlWriter.WriteStartElement( "mergeCell" );
        // Only the mergeCell children are written; the enclosing mergeCells element is written
        // outside this method. Each ref is always given as start:end.
        xmlWriter.WriteAttributeString( "ref", range.StartingElement.Address + ":" + range.EndingElement.Address );
        xmlWriter.WriteEndElement();
      }
    }

    internal MergedCellCollection Clone( Worksheet worksheet )
    {
      var mergedCells = new MergedCellCollection( worksheet );
      foreach( var range in m_mergedCells )
        mergedCells.Add( new CellRange( worksheet, range.StartingElement.RowId, range.StartingElement.ColumnId, range.EndingElement.RowId, range.EndingElement.ColumnId ) );
      return mergedCells;
    }

    public IEnumerator<CellRange> GetEnumerator()
    {
      return m_mergedCells.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }

  internal partial class HyperlinkCollection
  {
    // Reads the hyperlink children; the destination comes from the worksheet part's relationship.
    internal void Read( XmlReader xmlReader, PackagePart worksheetPart )
    {
      // Same guard as for mergeCells: an empty hyperlinks element has no end tag to stop the loop.
      if( xmlReader.IsEmptyElement )
        return;

      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "hyperlink" ) )
        {
          string[] addresses = ( xmlReader.GetAttribute( "ref" ) ?? string.Empty ).Split( ':' );
          string relationshipId = xmlReader.GetAttribute( "id", Workbook.r.NamespaceName );
          // The location attribute is the fallback destination. When r:id names an existing
          // relationship of the worksheet part, that relationship's target URI replaces it. With
          // neither, the entry is skipped. A null worksheetPart leaves only location usable.
          string destination = xmlReader.GetAttribute( "location" );
          if( ( relationshipId != null ) && ( worksheetPart != null ) && worksheetPart.RelationshipExists( relationshipId ) )
            destination = worksheetPart.GetRelationship( relationshipId ).TargetUri.OriginalString;
          if( destination == null )
            continue;

          var hyperlink = new Hyperlink( this.Worksheet, destination, xmlReader.GetAttribute( "display" ), xmlReader.GetAttribute( "tooltip" ) );
          // A single-cell ref such as "C3" splits into one element, so it is used as both ends,
          // giving the range C3:C3.
          string endAddress = ( addresses.Length == 2 ) ? addresses[ 1 ] : addresses[ 0 ];
          hyperlink.SetCellRange( new CellRange( this.Worksheet, addresses[ 0 ], endAddress ) );
          m_hyperlinks.Add( hyperlink );
        }
        else if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "hyperlinks" ) )
          break;
      }
    }

    internal void Write( XmlWriter xmlWriter )
    {
      // The hyperlinks element is written even when no hyperlink qualifies. Hyperlinks without a
      // CellRange are left out.
      xmlWriter.WriteStartElement( "hyperlinks" );
      foreach( var hyperlink in m_hyperlinks.Where( link => link.CellRange != null ) )
      {
        xmlWriter.WriteStartElement( "hyperlink" );
        // The ref always has both ends, so a one-cell link is written as "C3:C3".
        xmlWriter.WriteAttributeString( "ref", hyperlink.CellRange.StartingElement.Address + ":" + hyperlink.CellRange.EndingElement.Address );
        xmlWriter.WriteAttributeString( "id", Workbook.r.NamespaceName, HelperFunctions.GetHyperlinkRelationshipId( hyperlink ) );
        if( hyperlink.Tooltip != null )
          xmlWriter.WriteAttributeString( "tooltip", hyperlink.Tooltip );
        // The display attribute is always present, written as an empty string when TextToDisplay
        // is null. By contrast, tooltip is omitted when null.
        xmlWriter.WriteAttributeString( "display", hyperlink.TextToDisplay ?? string.Empty );
        xmlWriter.WriteEndElement();
      }
      xmlWriter.WriteEndElement();
    }

    internal void Clear()
    {
      foreach( var hyperlink in m_hyperlinks )
        hyperlink.Unbind();
      m_hyperlinks.Clear();
    }

    internal HyperlinkCollection Clone( Worksheet worksheet )
    {
      var hyperlinks = new HyperlinkCollection( worksheet );
      foreach( var hyperlink in m_hyperlinks )
      {
        // An email link's DestinationAddress is given back its "mailto:" scheme before it reaches
        // the constructor, which receives the full destination string in the same form Read passes
        // it.
        string destination = ( hyperlink.Type == HyperlinkType.Email ) ? "mailto:" + hyperlink.DestinationAddress : hyperlink.DestinationAddress;
        var clone = new Hyperlink( worksheet, destination, hyperlink.TextToDisplay, hyperlink.Tooltip );
        if( hyperlink.CellRange != null )
          clone.SetCellRange( new CellRange( worksheet, hyperlink.CellRange.StartingElement.RowId, hyperlink.CellRange.StartingElement.ColumnId, hyperlink.CellRange.EndingElement.RowId, hyperlink.CellRange.EndingElement.ColumnId ) );
        // The clone is added straight to the new collection's private list.
        hyperlinks.m_hyperlinks.Add( clone );
      }
      return hyperlinks;
    }
  }

  internal partial class AnnotationCollection
  {
    /// <summary>
    /// Created on first access by Comments, with the worksheet's Id.
    /// </summary>
    private ThreadCommentCollection m_comments;

    internal const string CommentsRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments";

    public int Count
    {
      get
      {
        return m_annotations.Count;
      }
    }

    /// <summary>
    /// The threaded comments of the worksheet.
    /// </summary>
    internal ThreadCommentCollection Comments
    {
      get
      {
        if( m_comments == null )
          m_comments = new ThreadCommentCollection( this.Worksheet, this.Worksheet.Id );
        return m_comments;
      }
    }

    // Creates a note for each comment of the worksheet's comments part and returns a reader on the
    // VML drawing part that legacyDrawingRelationshipId points at (null when it is missing).
    internal XmlReader Read( PackagePart worksheetPart, string legacyDrawingRelationshipId )
    {
      foreach( var relationship in worksheetPart.GetRelationshipsByType( CommentsRelationType ) )
      {
        // A relationship target such as "../comments1.xml" is relative to the worksheet part, so
        // it is resolved against that part's URI. Relationships pointing at parts that don't exist
        // are skipped.
        var commentsUri = PackUriHelper.ResolvePartUri( worksheetPart.Uri, relationship.TargetUri );
        if( !worksheetPart.Package.PartExists( commentsUri ) )
          continue;

        // When several comments parts exist, UriString ends up holding the last one that exists.
        this.UriString = commentsUri.OriginalString;
        using( var stream = worksheetPart.Package.GetPart( commentsUri ).GetStream() )
        using( var xmlReader = XmlReader.Create( stream ) )
        {
          while( xmlReader.Read() )
          {
            if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "comment" ) )
            {
              Cell cell = this.Worksheet.Cells[ xmlReader.GetAttribute( "ref" ) ];
              var note = new Note( cell );
              cell.ParentAnnotation = note;
              // Notes are keyed by cell address, so a second comment on the same ref replaces the
              // first in the dictionary.
              m_annotations[ cell.Address ] = note;
            }
          }
        }
      }

      // Without a legacy drawing relationship, or when its part is missing, the notes created
      // above remain but no reader is returned, and m_isDirty is left unchanged.
      if( ( legacyDrawingRelationshipId == null ) || !worksheetPart.RelationshipExists( legacyDrawingRelationshipId ) )
        return null;

      var drawingUri = PackUriHelper.ResolvePartUri( worksheetPart.Uri, worksheetPart.GetRelationship( legacyDrawingRelationshipId ).TargetUri );
      if( !worksheetPart.Package.PartExists( drawingUri ) )
        return null;

      m_isDirty = false;
      // The returned reader and its part stream are not disposed here. The caller owns the reader
      // and must dispose it after reading the VML shapes.
      return XmlReader.Create( worksheetPart.Package.GetPart( drawingUri ).GetStream() );
    }

    internal void Clear()
    {
      // Each cell's back reference is cleared first, so no cell keeps pointing at a removed
      // annotation.
      foreach( var annotation in m_annotations.Values )
        annotation.CellReference.ParentAnnotation = null;
      m_annotations.Clear();
      m_isDirty = true;
    }

    internal AnnotationCollection Clone( Worksheet worksheet )
    {
      var annotations = new AnnotationCollection( worksheet );
      foreach( var annotation in m_annotations.Values )
      {
        // The cell is looked up by row and column id in the target worksheet, so the clone
        // attaches to that sheet's cell at the same position.
        Cell cell = worksheet.Cells[ annotation.CellReference.RowId, annotation.CellReference.ColumnId ];
        // Any annotation that is not a Comment is treated as a Note. Its IsAutoFit and
        // BackgroundColor are copied onto the new Note.
        Annotation clone = ( annotation is Comment ) ? ( Annotation )new Comment( cell ) : new Note( cell ) { IsAutoFit = ( ( Note )annotation ).IsAutoFit, BackgroundColor = ( ( Note )annotation ).BackgroundColor };
        clone.IsShown = annotation.IsShown;
        cell.ParentAnnotation = clone;
        annotations.m_annotations[ cell.Address ] = clone;
      }
      return annotations;
    }
  }

  internal partial class ThreadCommentCollection
  {
    internal const string ThreadedCommentsRelationType = "http://schemas.microsoft.com/office/2017/10/relationships/threadedComment";

    // Counts the threadedComment entries of the worksheet's threaded comments part.
    internal void Read( PackagePart worksheetPart )
    {
      // Count is added to rather than reset, so the total spans every threaded comments part of
      // the worksheet.
      foreach( var relationship in worksheetPart.GetRelationshipsByType( ThreadedCommentsRelationType ) )
      {
        var uri = PackUriHelper.ResolvePartUri( worksheetPart.Uri, relationship.TargetUri );
        if( !worksheetPart.Package.PartExists( uri ) )
          continue;

        using( var stream = worksheetPart.Package.GetPart( uri ).GetStream() )
        using( var xmlReader = XmlReader.Create( stream ) )
        {
          while( xmlReader.Read() )
          {
            // LocalName is compared so that namespace-prefixed threadedComment elements are still
            // counted.
            if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.LocalName == "threadedComment" ) )
              this.Count++;
          }
        }
      }
    }
  }

  internal partial class Table
  {
    /// <summary>
    /// A new table starts dirty; only a completed Read clears the flag.
    /// </summary>
    private bool m_isDirty = true;

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    // Reads the table part: name, range (ref), header row and column names.
    internal void Read( XmlReader xmlReader )
    {
      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType != XmlNodeType.Element )
          continue;

        if( xmlReader.Name == "table" )
        {
          // displayName is preferred over name. When both are absent, the current Name is kept.
          this.Name = xmlReader.GetAttribute( "displayName" ) ?? xmlReader.GetAttribute( "name" ) ?? this.Name;
          // An absent headerRowCount gives null, which is not "0", so the header row is shown.
          // Only an explicit "0" hides it.
          this.ShowHeaderRow = xmlReader.GetAttribute( "headerRowCount" ) != "0";
          string[] addresses = ( xmlReader.GetAttribute( "ref" ) ?? string.Empty ).Split( ':' );
          if( addresses.Length == 2 )
            this.SetCellRange( new CellRange( this.Worksheet, addresses[ 0 ], addresses[ 1 ] ) );
        }
        else if( ( xmlReader.Name == "tableColumn" ) && ( this.CellRange != null ) )
        {
          // Columns are placed by order of appearance. For a table at B2:D10, the third
          // tableColumn gets B's column id plus 2, which is column D, and spans rows 2 to 10.
          // tableColumn elements seen while CellRange is null are ignored.
          int columnId = this.CellRange.StartingElement.ColumnId + this.Columns.Count;
          this.Columns.Add( this, xmlReader.GetAttribute( "name" ), this.Worksheet.Cells[ this.CellRange.StartingElement.RowId, columnId ], this.Worksheet.Cells[ this.CellRange.EndingElement.RowId, columnId ] );
        }
      }
      m_isDirty = false;
    }
  }

  /// <summary>
  /// Client data of a drawing object: a locked picture can't be edited on a protected sheet that
  /// doesn't allow editing objects.
  /// </summary>
  internal class DrawingClientData
  {
    /// <summary>
    /// Defaults to locked, matching Drawing.Read, where only fLocksWithSheet="0" unlocks.
    /// </summary>
    public bool Locked { get; set; } = true;
  }

  internal partial class Picture
  {
    /// <summary>
    /// Each picture gets its own client data object.
    /// </summary>
    internal DrawingClientData DrawingClientData { get; } = new DrawingClientData();
  }

  internal partial class PictureCollection
  {
    internal void Add( Picture picture )
    {
      m_pictures.Add( picture );
    }

    internal PictureCollection Clone( Worksheet worksheet )
    {
      var pictures = new PictureCollection( worksheet );
      foreach( var picture in m_pictures )
      {
        var clone = new Picture( worksheet, picture.Stream, picture.Name, picture.Format );
        // The lock flag is copied separately from the values passed to the constructor.
        clone.DrawingClientData.Locked = picture.DrawingClientData.Locked;
        pictures.m_pictures.Add( clone );
      }
      return pictures;
    }
  }

  internal partial class Drawing
  {
    // Each pic element of the drawing part becomes a picture of the worksheet, with the image part
    // that its blip's r:embed relationship points at.
    internal void Read( XmlReader xmlReader, PackagePart drawingPart )
    {
      // name and locked hold the most recent cNvPr name and clientData flag read before each blip.
      // locked stays true until a clientData with fLocksWithSheet="0" is seen.
      string name = null;
      bool locked = true;
      while( xmlReader.Read() )
      {
        if( xmlReader.NodeType != XmlNodeType.Element )
          continue;

        switch( xmlReader.LocalName )
        {
          case "cNvPr":
            name = xmlReader.GetAttribute( "name" );
            break;
          case "clientData":
            locked = xmlReader.GetAttribute( "fLocksWithSheet" ) != "0";
            break;
          case "blip":
            string relationshipId = xmlReader.GetAttribute( "embed", Workbook.r.NamespaceName );
            // A blip without r:embed, or whose relationship or image part is missing, creates no
            // picture.
            if( ( relationshipId == null ) || !drawingPart.RelationshipExists( relationshipId ) )
              break;
            var imageUri = PackUriHelper.ResolvePartUri( drawingPart.Uri, drawingPart.GetRelationship( relationshipId ).TargetUri );
            if( !drawingPart.Package.PartExists( imageUri ) )
              break;
            // The image bytes are copied into memory so the picture keeps its data after the part
            // stream is disposed. Position is reset so reading starts at the first byte.
            var data = new MemoryStream();
            using( var stream = drawingPart.Package.GetPart( imageUri ).GetStream() )
            {
              stream.CopyTo( data );
            }
            data.Position = 0;
            // "/xl/media/image1.png" gives "png", which is matched case-insensitively against
            // PictureFormat names. An unrecognised extension falls back to the enum's default
            // value.
            string extension = Path.GetExtension( imageUri.OriginalString ).TrimStart( '.' );
            PictureFormat format;
            if( !Enum.TryParse( extension, true, out format ) )
              format = default( PictureFormat );
            var picture = new Picture( this.Worksheet, data, name, format ) { UriString = imageUri.OriginalString };
            picture.DrawingClientData.Locked = locked;
            // The picture is marked clean because its data was just read from the part recorded in
            // UriString.
            picture.SetIsDirty( false );
            // Pictures are added to the worksheet's collection, not kept on the drawing.
            this.Worksheet.Pictures.Add( picture );
            break;
        }
      }
    }
  }
}
