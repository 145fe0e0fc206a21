/*
 * The notes and comments of a worksheet, one per cell, found by cell address ("B2"). Name is the
 * prefix of the shape ids the legacy drawing gives them ("_x0000_s1025"...).
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Xml;
using Xceed.Document.NET;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class AnnotationCollection : WorksheetElement, IEnumerable<Annotation>
  {
    private readonly Dictionary<string, Annotation> m_annotations = new Dictionary<string, Annotation>();
    private LegacyDrawing m_drawing;
    private bool m_isDirty = true;

    internal AnnotationCollection( Worksheet worksheet )
      : base( worksheet )
    {
      this.UriString = "/xl/comments" + worksheet.Id.ToString() + ".xml";
    }

    /// <summary>
    /// The comments part of the worksheet; its VML shapes go to the part of Drawing.
    /// </summary>
    internal string UriString { get; private set; }

    /// <summary>
    /// The VML drawing that draws the note boxes, created on first use.
    /// </summary>
    internal LegacyDrawing Drawing
    {
      get
      {
        if( m_drawing == null )
        {
          m_drawing = new LegacyDrawing( this.Worksheet );
        }

        return m_drawing;
      }
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    /// <summary>
    /// Writes the comments part (one comment, by cell address, per annotation, all under one
    /// empty author) and then the VML drawing part.
    /// </summary>
    internal void Write( PackagePart commentsPackagePart, PackagePart legacyDrawingPackagePart )
    {
      using( var stream = new PackagePartStream( commentsPackagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        using( XmlWriter xmlWriter = XmlWriter.Create( stream, new XmlWriterSettings() { Indent = true, IndentChars = " " } ) )
        {
          xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
          xmlWriter.WriteStartElement( "comments", Workbook.SpreadsheetMLNamespaceElementName );
          xmlWriter.WriteStartElement( "authors" );
          xmlWriter.WriteElementString( "author", string.Empty );
          xmlWriter.WriteEndElement();
          xmlWriter.WriteStartElement( "commentList" );
          foreach( var annotation in m_annotations.Values )
          {
            xmlWriter.WriteStartElement( "comment" );
            xmlWriter.WriteAttributeString( "ref", annotation.CellReference.Address );
            xmlWriter.WriteAttributeString( "authorId", "0" );
            xmlWriter.WriteStartElement( "text" );
            xmlWriter.WriteElementString( "t", string.Empty );
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
          }
          xmlWriter.WriteEndElement();
          xmlWriter.WriteEndElement();
        }
      }

      this.Drawing.Write( legacyDrawingPackagePart );
      m_isDirty = false;
    }

    internal string Name
    {
      get
      {
        return "_x0000_s";
      }
    }

    /// <summary>
    /// Null when the cell has no note or comment.
    /// </summary>
    public Annotation this[ string cellAddress ]
    {
      get
      {
        Annotation annotation;
        return m_annotations.TryGetValue( cellAddress, out annotation ) ? annotation : null;
      }
    }

    /// <summary>
    /// Detaches the annotation from its cell; false when it was not in the collection.
    /// </summary>
    public bool Remove( Annotation annotation )
    {
      this.ValidateCanModify();

      if( ( annotation == null ) || !m_annotations.Remove( annotation.CellReference.Address ) )
        return false;

      annotation.CellReference.ParentAnnotation = null;
      m_isDirty = true;
      return true;
    }

    public IEnumerator<Annotation> GetEnumerator()
    {
      return m_annotations.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
