/*
 * Threaded comments of a worksheet (/xl/threadedComments/threadedCommentN.xml) and the workbook's
 * list of their authors (/xl/persons/person.xml). Both parts are rewritten only when dirty.
 */
using System.IO;
using System.IO.Packaging;
using System.Xml;
using Xceed.Document.NET;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class ThreadCommentCollection : WorksheetElement
  {
    /// <summary>
    /// WriteRoot uses this namespace for the root element, so both the threaded comments part and
    /// the person list part are written in it.
    /// </summary>
    internal const string ThreadedCommentsNamespace = "http://schemas.microsoft.com/office/spreadsheetml/2018/threadedcomments";

    /// <summary>
    /// It starts true, so a new collection is written at its first save; Write clears it.
    /// </summary>
    private bool m_isDirty = true;

    internal ThreadCommentCollection( Worksheet worksheet, int id )
      : base( worksheet )
    {
      // The id chooses the part name. Example: id 2 gives
      // /xl/threadedComments/threadedComment2.xml.
      this.UriString = "/xl/threadedComments/threadedComment" + id.ToString() + ".xml";
    }

    internal string UriString { get; private set; }

    public int Count { get; private set; }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void Write( PackagePart packagePart )
    {
      ThreadCommentCollection.WriteRoot( packagePart, "ThreadedComments" );
      m_isDirty = false;
    }

    internal static void WriteRoot( PackagePart packagePart, string rootName )
    {
      // FileMode.Create replaces whatever the part held before.
      using( var stream = new PackagePartStream( packagePart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        using( XmlWriter xmlWriter = XmlWriter.Create( stream, new XmlWriterSettings() { Indent = true, IndentChars = " " } ) )
        {
          xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
          // The root element is written with no children.
          xmlWriter.WriteStartElement( rootName, ThreadedCommentsNamespace );
          xmlWriter.WriteEndElement();
        }
      }
    }
  }

  internal class PersonCollection : WorkbookElement
  {
    private bool m_isDirty = true;

    internal PersonCollection( Workbook workbook )
      : base( workbook )
    {
      // The workbook has one person list part, and its name is fixed.
      this.UriString = "/xl/persons/person.xml";
    }

    internal string UriString { get; private set; }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void Write( PackagePart packagePart )
    {
      // This reuses the threaded comments writer, with personList as the root name.
      ThreadCommentCollection.WriteRoot( packagePart, "personList" );
      m_isDirty = false;
    }
  }
}
