/*
 * A named table on a worksheet: the range it covers, its columns (each with a header cell and a
 * totals cell), its style, and whether it shows a header row (which then carries an autofilter).
 * Formulas reach a column's cells as TableName[ColumnHeader]. Creating a table names each column
 * after the text of its header cell, or "ColumnN" (N counted from 1) when that cell is empty.
 * Only the members used by the built classes are written here.
 */
using System.IO;
using System.Linq;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Table : WorksheetElement
  {
    internal Table( Worksheet worksheet, string name, string startCellAddress, string endCellAddress, TableStyle tableStyle, bool showHeaderRow )
      : this( worksheet, name, worksheet.Cells[ startCellAddress ].RowId, worksheet.Cells[ startCellAddress ].ColumnId,
              worksheet.Cells[ endCellAddress ].RowId, worksheet.Cells[ endCellAddress ].ColumnId, tableStyle, showHeaderRow )
    {
    }

    internal Table( Worksheet worksheet, string name, int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle, bool showHeaderRow )
      : this( worksheet, name, tableStyle, showHeaderRow )
    {
      this.SetCellRange( new CellRange( worksheet, startRowId, startColumnId, endRowId, endColumnId ) );

      int headerRowId = this.CellRange.StartingElement.RowId;
      int endingRowId = this.CellRange.EndingElement.RowId;
      for( int columnId = this.CellRange.StartingElement.ColumnId; columnId <= this.CellRange.EndingElement.ColumnId; columnId++ )
      {
        var headerCell = worksheet.Cells[ headerRowId, columnId ];
        string columnName = ( showHeaderRow && ( headerCell.Value != null ) ) ? headerCell.Value.ToString() : null;
        if( string.IsNullOrEmpty( columnName ) )
          columnName = "Column" + ( columnId - this.CellRange.StartingElement.ColumnId + 1 );

        this.Columns.Add( this, columnName, headerCell, worksheet.Cells[ endingRowId, columnId ] );
      }
    }

    /// <summary>
    /// A table found in a loaded workbook: its range and columns come from its package part.
    /// </summary>
    internal Table( Worksheet worksheet, string name, string uriString )
      : this( worksheet, name, TableStyle.TableStyleLight9, true )
    {
      this.UriString = uriString;
    }

    private Table( Worksheet worksheet, string name, TableStyle tableStyle, bool showHeaderRow )
      : base( worksheet )
    {
      this.Id = ++worksheet.Workbook.TableIdCounter;
      this.Name = name;
      this.TableStyle = tableStyle;
      this.ShowHeaderRow = showHeaderRow;
      this.Columns = new TableColumnCollection( worksheet );
    }

    public string Name { get; internal set; }

    public bool ShowHeaderRow { get; private set; }

    public TableStyle TableStyle { get; private set; }

    public TableColumnCollection Columns { get; private set; }

    /// <summary>
    /// Null when the table has no header row.
    /// </summary>
    internal AutoFilter AutoFilter { get; private set; }

    internal CellRange CellRange { get; private set; }

    /// <summary>
    /// The table's part in the workbook package; null for a table not saved yet.
    /// </summary>
    internal string UriString { get; set; }

    /// <summary>
    /// Unique among the workbook's tables; it numbers the table part (/xl/tables/tableN.xml).
    /// </summary>
    internal int Id { get; private set; }

    /// <summary>
    /// A column with a total row function or label makes the range's last row the total row.
    /// </summary>
    internal bool HasTotalRow
    {
      get { return this.Columns.Any( column => ( column.TotalRowFunction != TotalRowFunction.None ) || !string.IsNullOrEmpty( column.TotalRowLabel ) ); }
    }

    /// <summary>
    /// Writes the table part: the range, the autofilter of a table with a header row, one
    /// tableColumn per column (ids from 1) and the style. Example: a header table on A1:B3 with
    /// style TableStyleLight9 writes ref="A1:B3", autoFilter ref="A1:B3" and two columns. A column
    /// with a total row function or label makes the range's last row the total row: totalsRowCount
    /// is "1" and the autofilter stops one row above (A1:B2).
    /// </summary>
    internal void Write( Stream stream )
    {
      var settings = new XmlWriterSettings() { Indent = true, IndentChars = " " };
      using( XmlWriter xmlWriter = XmlWriter.Create( stream, settings ) )
      {
        xmlWriter.WriteProcessingInstruction( "xml", "version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"" );
        xmlWriter.WriteStartElement( "table", Workbook.SpreadsheetMLNamespaceElementName );
        xmlWriter.WriteAttributeString( "id", this.Id.ToString() );
        xmlWriter.WriteAttributeString( "name", this.Name );
        xmlWriter.WriteAttributeString( "displayName", this.Name );

        string reference = ( this.CellRange != null ) ? this.CellRange.StartingElement.Address + ":" + this.CellRange.EndingElement.Address : null;
        if( reference != null )
          xmlWriter.WriteAttributeString( "ref", reference );
        if( !this.ShowHeaderRow )
          xmlWriter.WriteAttributeString( "headerRowCount", "0" );
        bool hasTotalRow = this.HasTotalRow;
        if( hasTotalRow )
          xmlWriter.WriteAttributeString( "totalsRowCount", "1" );

        if( ( this.AutoFilter != null ) && ( reference != null ) )
        {
          xmlWriter.WriteStartElement( "autoFilter", Workbook.SpreadsheetMLNamespaceElementName );
          // The filter covers the header and data rows, not the total row.
          xmlWriter.WriteAttributeString( "ref", hasTotalRow ? this.CellRange.StartingElement.Address + ":" + HelperFunctions.CreateCellAddress( this.CellRange.EndingElement.RowId - 1, this.CellRange.EndingElement.ColumnId ) : reference );
          xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteStartElement( "tableColumns", Workbook.SpreadsheetMLNamespaceElementName );
        xmlWriter.WriteAttributeString( "count", this.Columns.Count.ToString() );
        int columnId = 1;
        foreach( var column in this.Columns )
        {
          column.Write( xmlWriter, columnId++ );
        }
        xmlWriter.WriteEndElement();

        if( this.TableStyle != TableStyle.None )
        {
          xmlWriter.WriteStartElement( "tableStyleInfo", Workbook.SpreadsheetMLNamespaceElementName );
          xmlWriter.WriteAttributeString( "name", this.TableStyle.ToString() );
          xmlWriter.WriteAttributeString( "showRowStripes", "1" );
          xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
      }
    }

    /// <summary>
    /// The copy covers the same cells of the target worksheet and keeps the name, which the
    /// target's TableCollection replaces.
    /// </summary>
    internal Table Clone( Worksheet worksheet )
    {
      var table = new Table( worksheet, this.Name, this.TableStyle, this.ShowHeaderRow );
      if( this.CellRange != null )
      {
        table.SetCellRange( new CellRange( worksheet, this.CellRange.StartingElement.RowId, this.CellRange.StartingElement.ColumnId,
                                           this.CellRange.EndingElement.RowId, this.CellRange.EndingElement.ColumnId ) );
      }

      table.Columns = this.Columns.Clone( worksheet, table );
      return table;
    }

    private void SetCellRange( CellRange cellRange )
    {
      cellRange.ParentWorksheetElement = this;
      foreach( var cell in cellRange.Elements )
      {
        cell.ParentRanges.Add( cellRange );
      }

      this.CellRange = cellRange;
      this.AutoFilter = this.ShowHeaderRow ? new AutoFilter( cellRange ) : null;
    }
  }

  /// <summary>
  /// The filter buttons of a table's header row, over the table's cells.
  /// </summary>
  internal class AutoFilter
  {
    internal AutoFilter( CellRange cellRange )
    {
      this.CellRange = cellRange;
    }

    internal CellRange CellRange { get; private set; }
  }
}
