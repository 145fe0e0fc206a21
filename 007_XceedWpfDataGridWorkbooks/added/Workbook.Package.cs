/*
 * Creating and saving a workbook as an .xlsx package (workbook part, one part per worksheet, the
 * style pool as styles.xml and the shared strings), the style pool entry point used by exporters,
 * the worksheets by position and the cells of a row.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    /// <summary>
    /// Only Create sets this stream. Save writes the whole package into it.
    /// </summary>
    private Stream m_stream;

    /// <summary>
    /// A new empty workbook that Save writes into stream. Starting from an existing workbook
    /// (templateStream) is not part of this library build.
    /// </summary>
    internal static Workbook Create( Stream stream, Stream templateStream )
    {
      // A non-null template throws before any workbook is built.
      if( templateStream != null )
        throw new NotSupportedException( "Creating a workbook from a template is not supported." );

      return new Workbook() { m_stream = stream };
    }

    /// <summary>
    /// Pools style (an equal entry is reused) and returns its index.
    /// </summary>
    internal ushort AddStyleInPool( Style style )
    {
      // WriteStyles writes the pool in order as cellXfs, so the returned index can be used
      // directly as a cell's "s" value.
      return this.GetStylePoolIndex( style );
    }

    internal void Save()
    {
      // FileMode.Create starts a fresh package in the stream and replaces what it held.
      using( Package package = Package.Open( m_stream, FileMode.Create, FileAccess.ReadWrite ) )
      {
        this.Package = package;
        XDocument workbookDocument = HelperFunctions.AddWorkbook( package );
        XNamespace main = SpreadsheetMainNamespace;
        // The document from AddWorkbook must already contain bookViews and sheets; otherwise
        // Element returns null and Add throws a NullReferenceException.
        workbookDocument.Root.Element( main + "bookViews" ).Add( new XElement( main + "workbookView" ) );
        XElement sheets = workbookDocument.Root.Element( main + "sheets" );

        // sheetId counts from 1 in the order Worksheets is enumerated. The r:id attribute links
        // each sheet entry to the relationship returned for its part.
        int sheetId = 1;
        foreach( Worksheet worksheet in this.Worksheets )
        {
          string relationshipId = HelperFunctions.AddWorksheet( package, worksheet );
          var sheet = new XElement( main + "sheet",
                                    new XAttribute( "name", worksheet.Name ),
                                    new XAttribute( "sheetId", sheetId++ ),
                                    new XAttribute( r + "id", relationshipId ) );
          // Visible writes no state attribute, Hidden writes "hidden", and any other value writes
          // "veryHidden".
          if( worksheet.Visibility != WorksheetVisibility.Visible )
            sheet.Add( new XAttribute( "state", worksheet.Visibility == WorksheetVisibility.Hidden ? "hidden" : "veryHidden" ) );
          sheets.Add( sheet );
        }

        // These parts come after the worksheet parts, so the pool and the string list written here
        // include any entries added while those parts were written.
        this.WriteStyles( package );
        this.WriteSharedStrings( package );

        // The workbook document is saved last, once the sheets element holds an entry for every
        // worksheet.
        PackagePart workbookPart = HelperFunctions.GetMainWorkbookPart( package );
        using( var writer = new StreamWriter( workbookPart.GetStream( FileMode.Create, FileAccess.Write ) ) )
        {
          workbookDocument.Save( writer );
        }
      }
      // This runs only after the package is disposed. An exception inside the using block skips
      // it.
      this.Package = null;
    }

    // Each pool entry becomes one cellXfs entry, in pool order, so cells' pool indexes are their "s" values.
    private void WriteStyles( Package package )
    {
      var stylesUri = new Uri( "/xl/styles.xml", UriKind.Relative );
      PackagePart stylesPart = package.CreatePart( stylesUri, HelperFunctions.StylesType, CompressionOption.Normal );
      // The list keeps distinct non-empty custom formats in first-seen pool order, and the i-th
      // one gets numFmtId 164+i. Example: pool formats null, "0.000", "yyyy", "0.000" give
      // ["0.000","yyyy"] with ids 164 and 165.
      var customFormats = this.StylePool.Select( style => style.CustomFormat ).Where( format => !string.IsNullOrEmpty( format ) ).Distinct().ToList();

      using( XmlWriter xmlWriter = XmlWriter.Create( stylesPart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        xmlWriter.WriteStartElement( "styleSheet", SpreadsheetMLNamespaceElementName );
        // When no style has a custom format, no numFmts element is written.
        if( customFormats.Count > 0 )
        {
          xmlWriter.WriteStartElement( "numFmts" );
          xmlWriter.WriteAttributeString( "count", customFormats.Count.ToString( CultureInfo.InvariantCulture ) );
          for( int i = 0; i < customFormats.Count; i++ )
          {
            xmlWriter.WriteStartElement( "numFmt" );
            xmlWriter.WriteAttributeString( "numFmtId", ( 164 + i ).ToString( CultureInfo.InvariantCulture ) );
            xmlWriter.WriteAttributeString( "formatCode", customFormats[ i ] );
            xmlWriter.WriteEndElement();
          }
          xmlWriter.WriteEndElement();
        }

        // Only the default font is written, and every xf points at it with fontId 0, so a style's
        // own Font does not reach styles.xml.
        xmlWriter.WriteStartElement( "fonts" );
        xmlWriter.WriteAttributeString( "count", "1" );
        xmlWriter.WriteStartElement( "font" );
        xmlWriter.WriteStartElement( "sz" );
        xmlWriter.WriteAttributeString( "val", Style.DefaultFont.Size.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement( "name" );
        xmlWriter.WriteAttributeString( "val", Style.DefaultFont.Name );
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();

        // The fills, borders and the base cellStyleXfs entry are fixed, and every xf below refers
        // to their index 0.
        xmlWriter.WriteRaw( "<fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" );
        xmlWriter.WriteRaw( "<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>" );
        xmlWriter.WriteRaw( "<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>" );

        xmlWriter.WriteStartElement( "cellXfs" );
        xmlWriter.WriteAttributeString( "count", this.StylePool.Count.ToString( CultureInfo.InvariantCulture ) );
        foreach( Style style in this.StylePool )
        {
          // A custom format takes precedence over the predefined id. Example: "yyyy" at list
          // position 1 gives 165, while a predefined 14 is written as 14.
          int numberFormatId = string.IsNullOrEmpty( style.CustomFormat ) ? style.PredefinedNumberFormatId : 164 + customFormats.IndexOf( style.CustomFormat );
          xmlWriter.WriteStartElement( "xf" );
          xmlWriter.WriteAttributeString( "numFmtId", numberFormatId.ToString( CultureInfo.InvariantCulture ) );
          xmlWriter.WriteAttributeString( "fontId", "0" );
          xmlWriter.WriteAttributeString( "fillId", "0" );
          xmlWriter.WriteAttributeString( "borderId", "0" );
          xmlWriter.WriteAttributeString( "xfId", "0" );
          // General (id 0) needs no applyNumberFormat flag.
          if( numberFormatId != 0 )
            xmlWriter.WriteAttributeString( "applyNumberFormat", "1" );
          // A null Alignment is accepted. Text wrapping is the only alignment setting written.
          if( ( style.Alignment != null ) && style.Alignment.IsTextWrapped )
          {
            xmlWriter.WriteAttributeString( "applyAlignment", "1" );
            xmlWriter.WriteStartElement( "alignment" );
            xmlWriter.WriteAttributeString( "wrapText", "1" );
            xmlWriter.WriteEndElement();
          }
          xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();

        // The single Normal cell style points at the cellStyleXfs entry 0 written above.
        xmlWriter.WriteRaw( "<cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\"/></cellStyles>" );
        xmlWriter.WriteEndElement();
      }

      // Without this relationship from the workbook part, the styles part would not be linked to
      // the workbook.
      HelperFunctions.GetMainWorkbookPart( package ).CreateRelationship( stylesUri, TargetMode.Internal, HelperFunctions.StylesRelationType );
    }

    private void WriteSharedStrings( Package package )
    {
      PackagePart sharedStringsPart = HelperFunctions.AddSharedStrings( package );
      using( XmlWriter xmlWriter = XmlWriter.Create( sharedStringsPart.GetStream( FileMode.Create, FileAccess.Write ) ) )
      {
        xmlWriter.WriteStartElement( "sst", SpreadsheetMLNamespaceElementName );
        // Only uniqueCount is written. Entries follow SharedStrings order, so a cell's shared
        // string index is its position in that list.
        xmlWriter.WriteAttributeString( "uniqueCount", this.SharedStrings.Count.ToString( CultureInfo.InvariantCulture ) );
        foreach( FormattedTextList text in this.SharedStrings )
        {
          xmlWriter.WriteStartElement( "si" );
          xmlWriter.WriteStartElement( "t" );
          // xml:space="preserve" keeps leading and trailing spaces in the text.
          xmlWriter.WriteAttributeString( "xml", "space", null, "preserve" );
          // All runs are joined into one plain t element, so per-run formatting is not written.
          xmlWriter.WriteString( string.Concat( text.Select( run => run.Text ) ) );
          xmlWriter.WriteEndElement();
          xmlWriter.WriteEndElement();
        }
        xmlWriter.WriteEndElement();
      }
    }
  }

  internal partial class WorksheetCollection
  {
    /// <summary>
    /// Adds a worksheet at the end, with the next zero-based id; its name registers it in the
    /// collection and ReplaceId gives it its part name.
    /// </summary>
    public Worksheet Add( string worksheetName, WorksheetVisibility visibility )
    {
      this.Workbook.ValidateCanModify();

      // The id is the current Count, so worksheets added in turn get ids 0, 1, 2.
      int id = this.Count;
      var worksheet = new Worksheet( this.Workbook, worksheetName, id, visibility );
      worksheet.ReplaceId( id );
      return worksheet;
    }

    public Worksheet this[ int index ]
    {
      get
      {
        // The index is a position in m_orderedWorksheets, not a worksheet id or name.
        return m_orderedWorksheets[ index ];
      }
    }
  }

  internal partial class Row
  {
    private RowCellCollection m_cells;

    public RowCellCollection Cells
    {
      get
      {
        // The cached collection is rebuilt when the row's Id no longer matches, so Cells always
        // reads the row's current id.
        if( ( m_cells == null ) || ( m_cells.RowId != this.Id ) )
          m_cells = new RowCellCollection( this.Worksheet, this.Id );
        return m_cells;
      }
    }
  }

  /// <summary>
  /// The cells of one row, indexed by column id; they are the worksheet's own cells.
  /// </summary>
  internal class RowCellCollection : WorksheetElement
  {
    internal RowCellCollection( Worksheet worksheet, int rowId )
      : base( worksheet )
    {
      this.RowId = rowId;
    }

    internal int RowId { get; private set; }

    public Cell this[ int columnId ]
    {
      get
      {
        // The collection stores no cells of its own; every lookup goes through the worksheet's
        // cells using the stored row id.
        return this.Worksheet.Cells[ this.RowId, columnId ];
      }
    }
  }
}
