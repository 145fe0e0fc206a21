/*
 * Keeps the worksheet's note and comment shapes in a dictionary keyed by cell address and writes
 * them out as one vector drawing part. Add, Remove, UpdateDictionary and Clone maintain that
 * dictionary. Write emits the shared shape type and then every shape. Read walks an existing part
 * and applies each Note client data's locking, alignment, size, fill colour, visibility and
 * autofit to the shape already registered at that cell, so shapes must be added before Read runs.
 * A running counter supplies the numeric suffix of each shape id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  /// <summary>
  /// Enumerating yields the registered shapes in the dictionary's own order, which is also the
  /// order Write emits them in.
  /// </summary>
  internal class LegacyDrawing : WorksheetElement, IEnumerable<LegacyShape>
  {
    #region Private Fields

    /// <summary>
    /// Point sizes used for a column or row that has no entry in the worksheet's Columns or Rows
    /// collection when a note's size is measured from its anchor.
    /// </summary>
    private const int DefaultWidthMeasure = 48;
    private const int DefaultHeightMeasure = 15;

    /// <summary>
    /// Suffix appended to the caller's name to form each shape id; Add and Clone increase it.
    /// </summary>
    private int m_generatedElement = 0;
    /// <summary>
    /// Holds one shape per cell address; Dictionary.Add throws ArgumentException if a second note
    /// or comment is added for the same address.
    /// </summary>
    private readonly Dictionary<string, LegacyShape> m_listLegacyShapes = new Dictionary<string, LegacyShape>();

    #endregion

    #region Internal Properties
    //Defines the shape by which to represent a legacy drawing object, such as a note.
    private LegacyShapeType ShapeType { get; set; }
    internal string UriString { get; private set; }
    internal int Count
    {
      get
      {
        return this.m_listLegacyShapes.Count();
      }
    }
    #endregion
    #region Constructors

    internal LegacyDrawing( Worksheet worksheet )
      : base( worksheet )
    {
      // Each drawing takes the next value of the workbook-wide counter, so part paths differ: a
      // counter at 2 gives "/xl/drawings/vmlDrawing3.vml".
      this.UriString = "/xl/drawings/vmlDrawing" + ( ++this.Workbook.DrawingCounter ) + ".vml";
      this.ShapeType = new LegacyShapeType();
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Reads the column and row fields of a comma-split anchor (entries 0, 2, 4, 5, 6 and 7;
    /// entries 1 and 3 are not read) and sizes the note stored under cellAddress. Throws if the
    /// address is not registered or a field does not parse as a 16-bit integer.
    /// </summary>
    private void SetWidthAndHeight( string[] splitedAnchorInfo, string cellAddress )
    {
      Int16 startingColumn = Convert.ToInt16( splitedAnchorInfo[ 0 ] );
      Int16 startingRow = Convert.ToInt16( splitedAnchorInfo[ 2 ] );
      Int16 endingColumn = Convert.ToInt16( splitedAnchorInfo[ 4 ] );
      Int16 columnLeftOver = Convert.ToInt16( splitedAnchorInfo[ 5 ] );

      Int16 endingRow = Convert.ToInt16( splitedAnchorInfo[ 6 ] );
      Int16 rowLeftOver = Convert.ToInt16( splitedAnchorInfo[ 7 ] );

      Note note = this.m_listLegacyShapes[ cellAddress ].NotePart;

      this.SetWidthOrHeight( note, startingColumn, endingColumn, columnLeftOver, isWidth: true );
      this.SetWidthOrHeight( note, startingRow, endingRow, rowLeftOver, isWidth: false );

    }

    /// <summary>
    /// Sums the sizes of the elements after startingElement up to and including endingElement, adds
    /// elementLeftover scaled by 0.75, then rounds and stores the result as EMU on the note's Size.
    /// Example: start column 1, end column 3, leftover 20 and no custom columns; i takes 3 and 2,
    /// giving 48 + 48 = 96, plus 15, for 111 points.
    /// </summary>
    private void SetWidthOrHeight( Note notePart, int startingElement, int endingElement, int elementLeftover, bool isWidth )
    {
      double size = 0.0;
      if( isWidth )
      {
        for( int i = endingElement; i > startingElement; i-- )
        {
          if( !notePart.Worksheet.Columns.Contains( i ) )
          {
            size += DefaultWidthMeasure;
            continue;
          }
          Column column = notePart.Worksheet.Columns[ i ];
          // Each column width is converted to points using the column's font and rounded up on its
          // own, so fractional widths never lower the total.
          size += Math.Ceiling( HelperFunctions.ConvertWidthToPoint( column.Width, column.Style.Font ) );
        }
        size += elementLeftover * HelperFunctions.PixelToPointFactor;
        notePart.Size.SetEmuX( HelperFunctions.ConvertToEmu( Math.Round( size ), Units.Point ) );
      }
      else
      {
        for( int i = endingElement; i > startingElement; i-- )
        {
          if( !notePart.Worksheet.Rows.Contains( i ) )
          {
            size += DefaultHeightMeasure;
            continue;
          }
          // Row heights are rounded up one by one, in the same way as column widths.
          size += Math.Ceiling( notePart.Worksheet.Rows[ i ].Height );
        }
        size += elementLeftover * HelperFunctions.PixelToPointFactor;
        notePart.Size.SetEmuY( HelperFunctions.ConvertToEmu( Math.Round( size ), Units.Point ) );
      }
    }
    #endregion
    #region Internal Methods

    internal void Add( Note note, string noteName )
    {
      // The shape is keyed by the note's cell address, and its id is noteName followed by the
      // current counter: "Note" gives "Note0", then "Note1".
      this.m_listLegacyShapes.Add( note.CellReference.Address, new LegacyShape( noteName + this.m_generatedElement++, note ) );
    }

    internal void Add( Comment comment, string commentName )
    {
      // Uses the same keying and id scheme as the note overload, with the comment held in
      // CommentPart.
      this.m_listLegacyShapes.Add( comment.CellReference.Address, new LegacyShape( commentName + this.m_generatedElement++, comment ) );
    }
    #endregion


    #region Write
    internal void Write( System.IO.Packaging.PackagePart legacyDrawingPackagePart )
    {
      // FileMode.Create replaces any existing content of the part.
      var stream = new Document.NET.PackagePartStream( legacyDrawingPackagePart.GetStream( System.IO.FileMode.Create, System.IO.FileAccess.Write ) );
      var xmlWriterSettings = new XmlWriterSettings() { Indent = true, IndentChars = "  ", OmitXmlDeclaration = true, CloseOutput = true };

      using( var xmlWriter = XmlWriter.Create( stream, xmlWriterSettings ) )
      {
        // The root element declares the v, o and x prefixes, so nested elements written in those
        // namespaces use them.
        xmlWriter.WriteStartElement( "xml" );
        xmlWriter.WriteAttributeString( "xmlns", "v", null, Workbook.v.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "o", null, Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "xmlns", "x", null, Workbook.x.NamespaceName );

        // A fixed shape layout header whose idmap data value is always 1.
        xmlWriter.WriteStartElement( "shapelayout", Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "ext", Workbook.v.NamespaceName, "edit" );
        xmlWriter.WriteStartElement( "idmap", Workbook.o.NamespaceName );
        xmlWriter.WriteAttributeString( "ext", Workbook.v.NamespaceName, "edit" );
        xmlWriter.WriteAttributeString( "data", "1" );
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();

        // The shape type is written once, before any shape, because every shape refers to it by
        // the id "#_x0000_t202".
        this.ShapeType.Write( xmlWriter );

        foreach( KeyValuePair<string, LegacyShape> keyValue in this.m_listLegacyShapes )
        {
          keyValue.Value.Write( xmlWriter );
        }
        xmlWriter.WriteEndElement();
      }
    }

    #endregion


    /// <summary>
    /// Scans the whole part in one forward pass. The fill colour and visibility from the latest
    /// shape, and the autofit flag from the latest textbox, are held in locals and applied when the
    /// following Note client data is reached. These locals keep their value until overwritten, so
    /// they carry over between shapes.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {

      string fillColor = null;
      string showComment = null;

      bool isAutofit = false;

      while( xmlReader.Read() )
      {
        if( xmlReader.LocalName == "shape" && xmlReader.NodeType == XmlNodeType.Element )
        {
          fillColor = xmlReader.GetAttribute( "fillcolor" );
          var styleAttribute = xmlReader.GetAttribute( "style" );
          if( styleAttribute != null && styleAttribute.Contains( "visibility" ) )
          {
            var styleValues = styleAttribute.Split( ';' );
            for( int i = 0; i < styleValues.Length; i++ )
            {
              if( styleValues[ i ].Contains( "visibility" ) )
              {
                // Takes the text after the colon in the style entry that contains "visibility";
                // "visibility:hidden" gives "hidden".
                showComment = styleValues[ i ].Split( ':' )[ 1 ];
              }
            }
          }
        }

        if( xmlReader.LocalName == "textbox" )
        {
          var autofitAttribute = xmlReader.GetAttribute( "style" );

          if( autofitAttribute != null )
            isAutofit = autofitAttribute.Contains( "mso-fit-shape-to-text:t" );
        }

        // Only client data whose ObjectType is "Note" is applied; this branch skips any other
        // client data.
        if( xmlReader.LocalName == "ClientData" && xmlReader.GetAttribute( "ObjectType" ) == "Note" )
        {
          string horizontalTextAlignment = null;
          string verticalTextAlignment = null;
          string rowReference;
          string[] anchorInfo = null;

          int columnIndex = 0;
          int rowIndex = 0;

          // Both locks default to true, and only a false value is copied to the note, so its own
          // protection settings stay unchanged otherwise.
          bool lockText = true;
          bool isLocked = true;
          //This cycle reads all the clientData's sub-properties and stores them.
          while( xmlReader.Read() )
          {
            if( xmlReader.LocalName == "TextHAlign" )
            {
              horizontalTextAlignment = xmlReader.ReadElementContentAsString();
            }

            if( xmlReader.LocalName == "TextVAlign" )
            {
              verticalTextAlignment = xmlReader.ReadElementContentAsString();
            }

            if( xmlReader.LocalName == "Anchor" )
            {
              anchorInfo = xmlReader.ReadElementContentAsString().Split( ',' );
            }

            if( xmlReader.LocalName == "LockText" )
            {
              lockText = Convert.ToBoolean( xmlReader.ReadElementContentAsString().ToLower() );
            }

            if( xmlReader.LocalName == "Locked" )
            {
              isLocked = Convert.ToBoolean( xmlReader.ReadElementContentAsString().ToLower() );
            }

            if( xmlReader.LocalName == "Row" )
            {
              rowIndex = xmlReader.ReadElementContentAsInt();
            }

            if( xmlReader.LocalName == "Column" )
            {
              columnIndex = xmlReader.ReadElementContentAsInt();
            }

            // Stops at this client data's closing tag, so the outer loop resumes with the next
            // shape.
            if( xmlReader.LocalName == "ClientData" && xmlReader.NodeType == XmlNodeType.EndElement )
            {
              break;
            }
          }

          // Row and Column become the cell address used as the dictionary key; the shape must
          // already be registered there, or the indexer throws KeyNotFoundException.
          rowReference = HelperFunctions.CreateCellAddress( rowIndex, columnIndex );

          var legacyShape = this.m_listLegacyShapes[ rowReference ];

          if( !isLocked )
          {
            legacyShape.NotePart.Protection.Locked = isLocked;
          }

          if( !lockText )
          {
            legacyShape.NotePart.Protection.LockText = lockText;
          }

          // Alignment is applied when a horizontal value exists, or when a vertical value exists
          // and is not "Top". With TextHAlign "Center" and TextVAlign "Top", both are set; with
          // only "Top", nothing changes.
          if( !string.IsNullOrEmpty( horizontalTextAlignment ) || ( !string.IsNullOrEmpty( verticalTextAlignment ) &&
                                                                ( verticalTextAlignment != "Top" ) ) )
          {
            if( !string.IsNullOrEmpty( horizontalTextAlignment ) )
            {
              legacyShape.NotePart.TextAlignment.Horizontal = Alignment.GetHorizontalAlignmentFromString( horizontalTextAlignment );
            }
            if( !string.IsNullOrEmpty( verticalTextAlignment ) )
            {
              legacyShape.NotePart.TextAlignment.Vertical = Alignment.GetVerticalAlignmentFromString( verticalTextAlignment );
            }
          }

          if( this.m_listLegacyShapes[ rowReference ].NotePart != null )
            this.SetWidthAndHeight( anchorInfo, rowReference );

          // In the indexed form, such as "name [10]", the number between the brackets picks an
          // indexed colour; 80 leaves the note's background unchanged.
          if( fillColor != null && fillColor.Contains( "[" ) ) //color[80] case
          {
            string value = fillColor.Split( '[' )[ 1 ].Split( ']' )[ 0 ];
            if( value != "80" ) // 80 is id of 'InfoBackground' color and it must not be used
            {
              legacyShape.NotePart.BackgroundColor = ColorHelper.FromIndexedColor( int.Parse( value ) );
            }
          }
          else if( fillColor != null )
          {
            // Otherwise a six-digit hex value gets an opaque "FF" alpha prefix before parsing. A
            // nonzero parse result of the eight digits applies that colour. A zero result falls
            // back to a colour-name lookup, which is applied unless its name is "0".
            string colorString = fillColor.Replace( "#", "" );

            if( colorString.Length == 6 )
            {
              colorString = "FF" + colorString;
            }

            UInt32 argb = 0;
            var temp = ( colorString.Length == 8 ) && UInt32.TryParse( colorString.ToUpper(), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out argb );
            if( argb != 0 )
            {
              legacyShape.NotePart.BackgroundColor = ColorHelper.ToColor( colorString );
            }
            else
            {
              if( ColorHelper.FromColorName( fillColor ).Name != "0" )//InfoBackground tag case
              {
                legacyShape.NotePart.BackgroundColor = ColorHelper.FromColorName( fillColor );
              }
            }
          }


          // Visibility goes to the note if there is one, otherwise to the comment.
          if( showComment != null && showComment.Equals( "visible" ) )
          {
            if( legacyShape.NotePart != null )
              legacyShape.NotePart.IsShown = true;
            else
              legacyShape.CommentPart.IsShown = true;
          }


          // The autofit flag comes from the last textbox style read; a false value leaves the note
          // as it is.
          if( isAutofit && legacyShape.NotePart != null )
          {
            legacyShape.NotePart.IsAutoFit = true;
          }
        }
      }
    }

    /// <summary>
    /// Re-keys a shape after its annotation moves to another cell; throws if oldCellAddress is
    /// absent or newCellAddress is already taken.
    /// </summary>
    internal void UpdateDictionary( string oldCellAddress, string newCellAddress )
    {
      var value = this.m_listLegacyShapes[ oldCellAddress ];
      this.m_listLegacyShapes.Remove( oldCellAddress );
      this.m_listLegacyShapes.Add( newCellAddress, value );
    }

    /// <summary>
    /// Builds a drawing for another worksheet, with its own part path. Each shape is rebuilt from
    /// the annotation found in annotations at the same cell address and named annotations.Name plus
    /// a counter value. The annotation's type decides whether a note or a comment shape is made.
    /// </summary>
    internal LegacyDrawing Clone( Worksheet worksheet, AnnotationCollection annotations )
    {
      LegacyDrawing legacyDrawingClone = new LegacyDrawing( worksheet );
      foreach( KeyValuePair<string, LegacyShape> keyValue in this.m_listLegacyShapes )
      {
        var annotation = annotations[ keyValue.Key ];

        if( annotation.AnnotationType == AnnotationType.Note )
        {
          var note = ( Note )annotation;
          legacyDrawingClone.m_listLegacyShapes.Add( keyValue.Key,
                                                       new LegacyShape( annotations.Name + legacyDrawingClone.m_generatedElement++, note ) );
        }
        else
        {
          var comment = ( Comment )annotation;
          legacyDrawingClone.m_listLegacyShapes.Add( keyValue.Key,
                                                       new LegacyShape( annotations.Name + legacyDrawingClone.m_generatedElement++, comment ) );
        }
      }

      return legacyDrawingClone;
    }

    /// <summary>
    /// Null is ignored; otherwise the shape at the annotation's address is removed.
    /// </summary>
    internal void Remove( Annotation annotation )
    {
      if( annotation == null )
        return;
      this.m_listLegacyShapes.Remove( annotation.CellReference.Address );
    }

    public IEnumerator<LegacyShape> GetEnumerator()
    {
      return this.m_listLegacyShapes.Values.GetEnumerator();
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
