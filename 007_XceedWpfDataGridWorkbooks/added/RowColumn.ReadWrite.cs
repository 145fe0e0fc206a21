/*
 * Rows and columns of a worksheet: reading and writing their XML (row with its cells, col runs),
 * clearing, cloning to another sheet, and shifting ids when rows, columns or ranges are inserted
 * or deleted (cells move with them and formulas are updated).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class CellCollection
  {
    internal void Add( Cell cell )
    {
      // Asking for the row creates it: the sheet data is written row by row.
      _ = this.Worksheet.Rows[ cell.RowId ];
      // A cell already stored at the same row and column is replaced.
      m_cells[ GetKey( cell.RowId, cell.ColumnId ) ] = cell;
    }

    internal void RemoveAll( Func<Cell, bool> predicate )
    {
      // The matching keys are copied to a list first, because a dictionary cannot be changed while
      // it is being enumerated.
      foreach( var key in m_cells.Where( pair => predicate( pair.Value ) ).Select( pair => pair.Key ).ToList() )
        m_cells.Remove( key );
    }

    // Moves the selected cells by the given offsets; cells pushed before the first row/column are dropped.
    internal void Shift( Func<Cell, bool> predicate, int rowOffset, int columnOffset )
    {
      // All moved cells are taken out of the dictionary before any new id is set. Otherwise
      // re-adding one cell could overwrite another moved cell that has not yet left the key it is
      // about to take.
      var moved = m_cells.Values.Where( predicate ).ToList();
      foreach( var cell in moved )
        m_cells.Remove( GetKey( cell.RowId, cell.ColumnId ) );
      foreach( var cell in moved )
      {
        cell.SetRowId( cell.RowId + rowOffset );
        cell.SetColumnId( cell.ColumnId + columnOffset );
      }
      foreach( var cell in moved )
      {
        // A cell with a negative row or column after the offset is not re-added, which is how
        // cells shifted before row 0 or column 0 disappear.
        if( ( cell.RowId >= 0 ) && ( cell.ColumnId >= 0 ) )
          this.Add( cell );
      }
    }

    internal bool TryGet( int rowId, int columnId, out Cell cell )
    {
      return m_cells.TryGetValue( GetKey( rowId, columnId ), out cell );
    }

    private static long GetKey( int rowId, int columnId )
    {
      // The row goes in the high bits and the column in the low 16 bits. For example, row 2,
      // column 3 gives (2 << 16) | 3 = 131075.
      return ( ( long )rowId << 16 ) | ( uint )columnId;
    }
  }

  internal partial class Row
  {
    internal void Read( XmlReader xmlReader )
    {
      double height;
      // The height is parsed with the invariant culture, since the XML uses a dot as the decimal
      // separator.
      if( double.TryParse( xmlReader.GetAttribute( "ht" ), NumberStyles.Float, CultureInfo.InvariantCulture, out height ) )
        this.Height = height;

      int styleIndex;
      // A style index of 0 is skipped, so the row keeps its default style.
      if( int.TryParse( xmlReader.GetAttribute( "s" ), out styleIndex ) && ( styleIndex > 0 ) )
        this.UpdateStyle( styleIndex );
    }

    // Reads the "c" elements of the row the reader is on, up to its closing tag.
    internal void ReadCells( XmlReader xmlReader )
    {
      // An empty row element has no end tag, so without this return the loop would run on into the
      // following rows.
      if( xmlReader.IsEmptyElement )
        return;

      int columnId = -1;
      while( xmlReader.Read() )
      {
        if( ( xmlReader.NodeType == XmlNodeType.Element ) && ( xmlReader.Name == "c" ) )
        {
          string address = xmlReader.GetAttribute( "r" );
          // A "c" element without an "r" address takes the column after the previous cell, so the
          // first such cell in a row gets column 0.
          columnId = string.IsNullOrEmpty( address ) ? columnId + 1 : HelperFunctions.GetColumnIdFromCellAddress( address );
          this.Worksheet.Cells[ this.Id, columnId ].Read( xmlReader );
        }
        else if( ( xmlReader.NodeType == XmlNodeType.EndElement ) && ( xmlReader.Name == "row" ) )
          break;
      }
    }

    internal bool CanWrite()
    {
      // A row at default height and default style with no writable cell is left out of the sheet
      // data.
      return ( this.Height != DefaultHeight ) || !this.IsUsingDefaultStyle() || this.GetCells().Any( cell => cell.CanWrite() );
    }

    internal void Write( XmlWriter xmlWriter )
    {
      xmlWriter.WriteStartElement( "row" );
      // Ids are 0-based and the XML is 1-based, so row id 0 is written as r="1".
      xmlWriter.WriteAttributeString( "r", ( this.Id + 1 ).ToString( CultureInfo.InvariantCulture ) );
      int styleId = this.GetStyleIdForWritingXml();
      // A negative style id writes no "s" attribute, which leaves the row on the default style.
      if( styleId >= 0 )
      {
        xmlWriter.WriteAttributeString( "s", styleId.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteAttributeString( "customFormat", "1" );
      }
      if( this.Height != DefaultHeight )
      {
        xmlWriter.WriteAttributeString( "ht", this.Height.ToString( CultureInfo.InvariantCulture ) );
        xmlWriter.WriteAttributeString( "customHeight", "1" );
      }
      // Cells are written in ascending column order, and cells that report nothing to write are
      // skipped.
      foreach( var cell in this.GetCells().OrderBy( cell => cell.ColumnId ) )
      {
        if( cell.CanWrite() )
          cell.Write( xmlWriter );
      }
      xmlWriter.WriteEndElement();
    }

    internal void Clear( ClearOptions clearOptions )
    {
      // A snapshot is taken first, so the loop does not enumerate Worksheet.Cells while cells are
      // being cleared.
      foreach( var cell in this.GetCells().ToList() )
        cell.Clear( clearOptions );
      if( ( clearOptions & ClearOptions.Styles ) != 0 )
        this.Reset();
    }

    /// <summary>
    /// Only the height and the style pool index are copied here; RowCollection.Clone copies the
    /// cells.
    /// </summary>
    internal Row Clone( Worksheet worksheet )
    {
      var row = new Row( worksheet, this.Id ) { Height = this.Height };
      row.SetStylePoolIndex( this.GetStylePoolIndex() );
      return row;
    }

    internal void SetId( int id )
    {
      this.Id = id;
    }

    private IEnumerable<Cell> GetCells()
    {
      // This filters every cell of the sheet on each call.
      return this.Worksheet.Cells.Where( cell => cell.RowId == this.Id );
    }

    private const double DefaultHeight = 15d;
  }

  internal partial class Column
  {
    private const double DefaultWidth = 8.43d;

    internal void Read( XmlReader xmlReader )
    {
      double width;
      if( double.TryParse( xmlReader.GetAttribute( "width" ), NumberStyles.Float, CultureInfo.InvariantCulture, out width ) )
        this.Width = width;

      int styleIndex;
      if( int.TryParse( xmlReader.GetAttribute( "style" ), out styleIndex ) && ( styleIndex > 0 ) )
        this.UpdateStyle( styleIndex );
    }

    internal bool CanWrite()
    {
      return ( this.Width != DefaultWidth ) || !this.IsUsingDefaultStyle();
    }

    // Columns with the same width and style are written as one run.
    internal bool IsSameValuesToWriteXml( Column column )
    {
      // Write uses this to merge neighbouring columns into one col element.
      return ( column != null ) && ( column.Width == this.Width ) && ( column.GetStyleIdForWritingXml() == this.GetStyleIdForWritingXml() );
    }

    // Writes the col element covering this column to maxId.
    internal void Write( XmlWriter xmlWriter, int maxId )
    {
      xmlWriter.WriteStartElement( "col" );
      xmlWriter.WriteAttributeString( "min", ( this.Id + 1 ).ToString( CultureInfo.InvariantCulture ) );
      // Both min and max are 1-based and inclusive. For example, a run over column ids 2 to 4 is
      // written as min="3" max="5".
      xmlWriter.WriteAttributeString( "max", ( maxId + 1 ).ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "width", this.Width.ToString( CultureInfo.InvariantCulture ) );
      int styleId = this.GetStyleIdForWritingXml();
      if( styleId >= 0 )
        xmlWriter.WriteAttributeString( "style", styleId.ToString( CultureInfo.InvariantCulture ) );
      if( this.Width != DefaultWidth )
        xmlWriter.WriteAttributeString( "customWidth", "1" );
      xmlWriter.WriteEndElement();
    }

    internal Column Clone( Worksheet worksheet )
    {
      var column = new Column( worksheet, this.Id ) { Width = this.Width };
      column.SetStylePoolIndex( this.GetStylePoolIndex() );
      return column;
    }

    internal void SetId( int id )
    {
      this.Id = id;
      // The Cells view is rebuilt so that it follows the column's new id.
      this.Cells = new ColumnCellCollection( this.Worksheet, id );
    }
  }

  internal partial class RowCollection : IEnumerable<Row>
  {
    public IEnumerator<Row> GetEnumerator()
    {
      // Rows are enumerated in ascending id order, whatever order the dictionary holds them in.
      return m_rows.Values.OrderBy( row => row.Id ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    // The highest row id holding a row or a cell; -1 on an empty sheet.
    internal int GetLastActiveRowId()
    {
      // This takes the larger of the highest row key and the highest cell row. For example, rows
      // up to 4 plus a cell in row 9 give 9.
      int last = m_rows.Count > 0 ? m_rows.Keys.Max() : -1;
      foreach( var cell in this.Worksheet.Cells )
        last = Math.Max( last, cell.RowId );
      return last;
    }

    // Rows (and their cells) from rowId move by count; a negative count deletes the rows in between.
    internal void UpdateRowIds( int rowId, int count )
    {
      if( count < 0 )
      {
        // With rowId 5 and count -2, endRowId is 7, so rows 5 and 6 and their cells are removed.
        // The rows from 7 down then move up by 2, and row 7 becomes row 5.
        int endRowId = rowId - count;
        foreach( var id in m_rows.Keys.Where( id => ( id >= rowId ) && ( id < endRowId ) ).ToList() )
          m_rows.Remove( id );
        this.Worksheet.Cells.RemoveAll( cell => ( cell.RowId >= rowId ) && ( cell.RowId < endRowId ) );
      }

      // After a deletion, the rows at or past rowId are exactly those that were at or past
      // endRowId.
      var moved = m_rows.Values.Where( row => row.Id >= rowId ).ToList();
      foreach( var row in moved )
        m_rows.Remove( row.Id );
      foreach( var row in moved )
      {
        row.SetId( row.Id + count );
        m_rows[ row.Id ] = row;
      }

      // Cells move by the same offset as the rows, and any cell pushed above row 0 is dropped by
      // Shift.
      this.Worksheet.Cells.Shift( cell => cell.RowId >= rowId, count, 0 );
      // Every formula in the sheet is given the change, so references to the moved rows can be
      // adjusted.
      foreach( var cell in this.Worksheet.Cells )
        cell.UpdateFormula( rowId, count, 0, 0 );
    }

    // The inserted rows take the style of the source row, when it exists.
    internal void CopyStyleFrom( int sourceRowId, int rowId, int count )
    {
      if( ( sourceRowId < 0 ) || !this.Contains( sourceRowId ) )
        return;

      ushort styleIndex = this[ sourceRowId ].GetStylePoolIndex();
      for( int id = rowId; id < rowId + count; id++ )
        this[ id ].SetStylePoolIndex( styleIndex );
    }

    // Cells of the columns startColumnId..endColumnId from startRowId down move by the range height:
    // down on insertion, up on deletion.
    internal void UpdateCellIds( int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertion )
    {
      // The shift distance is the range height. For example, rows 2 to 4 give a count of 3.
      int count = endRowId - startRowId + 1;
      Func<Cell, bool> inColumns = cell => ( cell.ColumnId >= startColumnId ) && ( cell.ColumnId <= endColumnId );
      if( isInsertion )
        this.Worksheet.Cells.Shift( cell => inColumns( cell ) && ( cell.RowId >= startRowId ), count, 0 );
      else
      {
        // The cells inside the range are removed before those below it move up, so the moved cells
        // do not collide with them.
        this.Worksheet.Cells.RemoveAll( cell => inColumns( cell ) && ( cell.RowId >= startRowId ) && ( cell.RowId <= endRowId ) );
        this.Worksheet.Cells.Shift( cell => inColumns( cell ) && ( cell.RowId > endRowId ), -count, 0 );
      }
    }

    // The inserted cells take the style of the cell just above the range.
    internal void CopyCellStylesFromPrecedingRow( int startRowId, int endRowId, int startColumnId, int endColumnId )
    {
      // Row 0 has no row above it, so nothing is copied.
      if( startRowId <= 0 )
        return;

      for( int columnId = startColumnId; columnId <= endColumnId; columnId++ )
      {
        Cell source;
        if( !this.Worksheet.Cells.TryGet( startRowId - 1, columnId, out source ) )
          continue;
        for( int rowId = startRowId; rowId <= endRowId; rowId++ )
          this.Worksheet.Cells[ rowId, columnId ].CopyStyleFrom( source );
      }
    }

    // Removes every row and every cell of the sheet.
    internal void Clear()
    {
      m_rows.Clear();
      this.Worksheet.Cells.RemoveAll( cell => true );
    }

    // Copies the rows and the cells of the sheet into worksheet.
    internal RowCollection Clone( Worksheet worksheet )
    {
      var rows = new RowCollection( worksheet );
      // The cloned rows go into the new collection, and each cell clone is added to the target
      // sheet's cells.
      foreach( var row in m_rows.Values )
        rows.m_rows.Add( row.Id, row.Clone( worksheet ) );
      foreach( var cell in this.Worksheet.Cells.ToList() )
        worksheet.Cells.Add( cell.Clone( worksheet ) );
      return rows;
    }
  }

  internal partial class ColumnCollection : IEnumerable<Column>
  {
    public IEnumerator<Column> GetEnumerator()
    {
      return m_columns.Values.OrderBy( column => column.Id ).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    internal int GetLastActiveColumnId()
    {
      // This is the column version of GetLastActiveRowId, and it returns -1 on an empty sheet.
      int last = m_columns.Count > 0 ? m_columns.Keys.Max() : -1;
      foreach( var cell in this.Worksheet.Cells )
        last = Math.Max( last, cell.ColumnId );
      return last;
    }

    /// <summary>
    /// This works like UpdateRowIds on columns: a negative count deletes the columns from columnId
    /// up to columnId - count, then shifts the columns and cells after them and updates every
    /// formula.
    /// </summary>
    internal void UpdateColumnIds( int columnId, int count )
    {
      if( count < 0 )
      {
        int endColumnId = columnId - count;
        foreach( var id in m_columns.Keys.Where( id => ( id >= columnId ) && ( id < endColumnId ) ).ToList() )
          m_columns.Remove( id );
        this.Worksheet.Cells.RemoveAll( cell => ( cell.ColumnId >= columnId ) && ( cell.ColumnId < endColumnId ) );
      }

      var moved = m_columns.Values.Where( column => column.Id >= columnId ).ToList();
      foreach( var column in moved )
        m_columns.Remove( column.Id );
      foreach( var column in moved )
      {
        column.SetId( column.Id + count );
        m_columns[ column.Id ] = column;
      }

      this.Worksheet.Cells.Shift( cell => cell.ColumnId >= columnId, 0, count );
      foreach( var cell in this.Worksheet.Cells )
        cell.UpdateFormula( 0, 0, columnId, count );
    }

    internal void CopyStyleFrom( int sourceColumnId, int columnId, int count )
    {
      if( ( sourceColumnId < 0 ) || !this.Contains( sourceColumnId ) )
        return;

      ushort styleIndex = this[ sourceColumnId ].GetStylePoolIndex();
      for( int id = columnId; id < columnId + count; id++ )
        this[ id ].SetStylePoolIndex( styleIndex );
    }

    internal void UpdateCellIds( int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertion )
    {
      // The shift distance is the range width. Insertion pushes cells in the range's rows to the
      // right; deletion removes them and pulls the ones to the right of the range back left.
      int count = endColumnId - startColumnId + 1;
      Func<Cell, bool> inRows = cell => ( cell.RowId >= startRowId ) && ( cell.RowId <= endRowId );
      if( isInsertion )
        this.Worksheet.Cells.Shift( cell => inRows( cell ) && ( cell.ColumnId >= startColumnId ), 0, count );
      else
      {
        this.Worksheet.Cells.RemoveAll( cell => inRows( cell ) && ( cell.ColumnId >= startColumnId ) && ( cell.ColumnId <= endColumnId ) );
        this.Worksheet.Cells.Shift( cell => inRows( cell ) && ( cell.ColumnId > endColumnId ), 0, -count );
      }
    }

    internal void CopyCellStylesFromPrecedingColumn( int startRowId, int endRowId, int startColumnId, int endColumnId )
    {
      // Column 0 has no column to its left, so nothing is copied.
      if( startColumnId <= 0 )
        return;

      for( int rowId = startRowId; rowId <= endRowId; rowId++ )
      {
        Cell source;
        if( !this.Worksheet.Cells.TryGet( rowId, startColumnId - 1, out source ) )
          continue;
        for( int columnId = startColumnId; columnId <= endColumnId; columnId++ )
          this.Worksheet.Cells[ rowId, columnId ].CopyStyleFrom( source );
      }
    }

    internal void Clear()
    {
      // Only the column entries are removed; the cells stay in the sheet.
      m_columns.Clear();
    }

    /// <summary>
    /// Only the columns are copied; cells are copied by RowCollection.Clone.
    /// </summary>
    internal ColumnCollection Clone( Worksheet worksheet )
    {
      var columns = new ColumnCollection( worksheet );
      foreach( var column in m_columns.Values )
        columns.m_columns.Add( column.Id, column.Clone( worksheet ) );
      return columns;
    }
  }
}
