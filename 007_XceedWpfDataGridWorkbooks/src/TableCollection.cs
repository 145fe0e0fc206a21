/*
 * Holds the tables of one worksheet under case-insensitive names, with a parallel list that keeps
 * insertion order for access by index. The public Add overloads reject a range that overlaps an
 * existing table before creating the Table, while the internal overloads used for loading and
 * cloning skip that check and always store the table under a generated name. Removal detaches the
 * table's cell range from every cell, optionally clears the cells, deletes the table's package
 * part and drops the name from both structures. The Update methods run while rows or columns are
 * inserted or deleted, and they resize or drop tables or throw to stop a shift that would split
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class TableCollection : WorksheetElement, IEnumerable<Table>
  {
    /// <summary>
    /// Keys compare without case, so "Table1" and "table1" name the same table; every key here is
    /// also in m_tablePositions, and the two must always change together.
    /// </summary>
    private readonly Dictionary<string, Table> m_tables = new Dictionary<string, Table>( StringComparer.OrdinalIgnoreCase );
    /// <summary>
    /// Names in insertion order, used only by the int indexer; enumeration walks m_tables values
    /// instead.
    /// </summary>
    private readonly List<string> m_tablePositions = new List<string>();

    internal TableCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public int Count
    {
      get
      {
        return m_tables.Count;
      }
    }

    /// <summary>
    /// An out-of-range index throws from the list, while the string indexer returns null for an
    /// unknown name.
    /// </summary>
    public Table this[ int tableId ]
    {
      get
      {
        string tableKey = m_tablePositions[ tableId ];
        return this[ tableKey ];
      }
    }

    public Table this[ string tableName ]
    {
      get
      {
        if( m_tables.TryGetValue( tableName, out Table table ) )
          return table;

        return null;
      }
    }

    /// <summary>
    /// The name comes from CreateName, the next free TableN.
    /// </summary>
    public Table Add( string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      return this.Add( this.CreateName(), startCellAddress, endCellAddress, tableStyle, showHeaderRow );
    }

    public Table Add( string tableName, string startCellAddress, string endCellAddress, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      // The overlap test is inclusive, so sharing a single edge cell with an existing table is
      // enough to refuse the new one.
      if( this.TableIntersectsWithExistingTable( startCellAddress, endCellAddress ) )
        throw new InvalidOperationException( "Table " + tableName + " from " + startCellAddress + " to " + endCellAddress + " can't be added because it intersects with another existing table." );

      this.ValidateCanModify( null );
      var table = new Table( this.Worksheet, tableName, startCellAddress, endCellAddress, tableStyle, showHeaderRow );
      this.Add( tableName, table );
      return table;
    }

    public Table Add( int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      return this.Add( this.CreateName(), startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );
    }

    public Table Add( string tableName, int startRowId, int startColumnId, int endRowId, int endColumnId, TableStyle tableStyle = TableStyle.TableStyleLight9, bool showHeaderRow = true )
    {
      if( this.TableIntersectsWithExistingTable( startRowId, startColumnId, endRowId, endColumnId ) )
        throw new InvalidOperationException( "Table " + tableName + " from (" + startRowId + ", " + startColumnId + ") to (" + endRowId + ", " + endColumnId + ") can't be added because it intersects with another existing table." );

      this.ValidateCanModify( null );

      // Because of the dictionary comparer this check ignores case, so "TABLE1" is refused when
      // "Table1" exists.
      if( this.Contains( tableName ) )
        throw new System.IO.InvalidDataException( "Table named " + tableName + " already exists. Try a different one." );

      var table = new Table( this.Worksheet, tableName, startRowId, startColumnId, endRowId, endColumnId, tableStyle, showHeaderRow );
      this.Add( tableName, table );
      return table;
    }

    public bool Contains( string tableName )
    {
      return m_tables.TryGetValue( tableName, out _ );
    }

    public void RemoveAt( int tableIndex )
    {
      this.ValidateCanModify( null );

      if( ( tableIndex < 0 ) || ( tableIndex >= this.Count ) )
        throw new System.IO.InvalidDataException( "Can't remove Table at index" + tableIndex + ". The TableCollection contains " + this.Count + " Tables." );

      // The index is turned into a name through m_tablePositions, and RemoveCore then clears the
      // table's cell values.
      this.RemoveCore( this[ tableIndex ].Name );
    }

    public void Remove( string tableName )
    {
      this.ValidateCanModify( null );

      if( this.Contains( tableName ) )
        this.RemoveCore( tableName );
      else
        throw new System.IO.InvalidDataException( "Can't find Table with name" + tableName + "'" );
    }

    public void Remove( Table table )
    {
      this.ValidateCanModify( null );

      if( table == null )
        throw new System.ArgumentNullException( "Can't remove a null table." );

      // Goes through the name overload, which throws InvalidDataException when no table has that
      // name.
      this.Remove( table.Name );
    }

    /// <summary>
    /// Used when loading a table part: the table is built from its part URI and stored under a
    /// generated name, with no overlap check.
    /// </summary>
    internal Table Add( string tableUriString )
    {
      var tableName = this.CreateName();
      var table = new Table( this.Worksheet, tableName, tableUriString );
      this.Add( tableName, table );
      return table;
    }

    internal Table Add( Table table )
    {
      // Any incoming name is replaced by a generated one, so tables passed in by Clone do not keep
      // their source names.
      table.Name = this.CreateName();
      this.Add( table.Name, table );
      return table;
    }

    internal void UpdateDictionary( string oldName, string newName, Table newTable )
    {
      // Does nothing when oldName is null or unknown; otherwise Rename detaches the old entry and
      // stores newTable under newName when that is not null.
      if( ( oldName != null ) && ( m_tables.TryGetValue( oldName, out Table _ ) ) )
        this.Rename( oldName, newName, newTable );
    }

    internal TableCollection Clone( Worksheet worksheet )
    {
      var tableCollection = new TableCollection( worksheet );

      // Each table is cloned into the target worksheet and stored through Add(Table), so
      // CreateName picks names against the new, initially empty collection.
      foreach( var pair in m_tables )
        tableCollection.Add( pair.Value.Clone( worksheet ) );

      return tableCollection;
    }

    /// <summary>
    /// Only deletions are handled. For each removed cell bound to a table's range, the table is
    /// dropped if the deleted block covers it, or else its start or end is pulled inward, and its
    /// AutoFilter range follows.
    /// </summary>
    internal void UpdateRemovedCells( IEnumerable<Cell> cells, int startRowId, int rowIncrement, int startColumnId, int columnIncrement )
    {
      // Neither increment is negative, so this is an insertion and nothing is resized.
      if( ( rowIncrement >= 0 ) && ( columnIncrement >= 0 ) )
        return;

      // A negative row increment marks a row deletion; otherwise a column deletion is under way.
      var isRow = ( rowIncrement < 0 );
      foreach( var removedCell in cells )
      {
        var tableRange = removedCell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && ( range.IsBoundElement( removedCell ) ) ) );
        if( tableRange == null )
          continue;

        var table = tableRange.ParentWorksheetElement as Table;
        var tableAutoFilterRange = ( table.AutoFilter?.CellRange );

        // check if we need to remove the table because the row or column was defining the entire table...
        if( ( ( tableRange.StartingElement.RowId >= startRowId ) && ( tableRange.EndingElement.RowId < ( startRowId - rowIncrement ) ) )
            || ( ( tableRange.StartingElement.ColumnId >= startColumnId ) && ( tableRange.EndingElement.ColumnId < ( startColumnId - columnIncrement ) ) ) )
        {
          // Example: deleting rows 5 to 7 gives startRowId 5 and rowIncrement -3, so a table on
          // rows 5 to 7 passes 5 >= 5 and 7 < 8 and is dropped, with cell values left alone
          // (clearCellValue false).
          this.RemoveCore( table.Name, false );
          continue;
        }

        // The removed cell is the table's first corner. Example for columns: deleting columns 2 to
        // 3 gives startColumnId 2 and columnIncrement -2, so the start moves to column 4, the
        // first column after the deleted block.
        if( tableRange.StartingElement.Address == removedCell.Address )
        {
          if( isRow )
            throw new InvalidOperationException( "Can't delete a row where a Table is defined. Row " + tableRange.StartingElement.RowId + " actually defines Table " + table.Name );

          // if we're inside a row or we are on the first row we are actually removing on the last row or the first column of the table
          tableRange.StartingElement = this.Worksheet.Cells[ tableRange.StartingElement.RowId, Column.GetColumnId( startColumnId - columnIncrement ) ];
          if( tableAutoFilterRange != null )
            tableAutoFilterRange.StartingElement = tableRange.StartingElement;
        }
        else
        {
          if( isRow )
          {
            // The table now ends on the row just above the deleted block, floored at 0; if that
            // row is the table's own first row no data row would remain, so the deletion is
            // refused.
            var rowIdToSet = Math.Max( 0, startRowId - 1 );
            if( rowIdToSet == tableRange.StartingElement.RowId )
              throw new InvalidOperationException( "Can't delete all rows of table " + ( tableRange.ParentWorksheetElement as Table ).Name + "." );

            tableRange.EndingElement = this.Worksheet.Cells[ rowIdToSet, tableRange.EndingElement.ColumnId ];
          }
          else
          {
            // A column deletion ends the table on the column just before the deleted block.
            tableRange.EndingElement = this.Worksheet.Cells[ tableRange.EndingElement.RowId, Column.GetColumnId( startColumnId - 1 ) ];
          }

          if( tableAutoFilterRange != null )
            tableAutoFilterRange.EndingElement = tableRange.EndingElement;
        }
      }
    }

    /// <summary>
    /// Runs for each cell affected by a shift along rows. A cell moves when it lies below a deleted
    /// block or at or after the insertion row; if its table reaches columns outside startColumnId
    /// to endColumnId, only part of the table would move, so the operation is refused.
    /// </summary>
    internal void UpdateRemovedOrInsertedCellFromRows( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      var tableRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && ( range.Elements.Contains( cell ) ) ) );
      if( tableRange == null )
        return;

      if( ( !isInsertingCell && ( cell.RowId > endRowId ) ) || ( isInsertingCell && ( cell.RowId >= startRowId ) ) )
      {
        // Example: inserting cells in columns 2 to 4 from row 10 down, a table on columns 1 to 3
        // holding row 12 has start column 1 < 2, so this throws.
        if( ( tableRange.StartingElement.ColumnId < startColumnId ) || ( tableRange.EndingElement.ColumnId > endColumnId ) )
          throw new InvalidOperationException( "This won't work because it would move cells in a table on your worksheet." );
      }
    }

    /// <summary>
    /// Mirror of the row version: a cell moves when it lies right of a deleted block or at or after
    /// the inserted column, and its table must then lie within startRowId to endRowId.
    /// </summary>
    internal void UpdateRemovedOrInsertedCellFromColumns( Cell cell, int startRowId, int endRowId, int startColumnId, int endColumnId, bool isInsertingCell )
    {
      if( cell == null )
        return;

      var tableRange = cell.ParentRanges.FirstOrDefault( range => ( ( range.ParentWorksheetElement is Table ) && ( range.Elements.Contains( cell ) ) ) );
      if( tableRange == null )
        return;

      if( ( !isInsertingCell && ( cell.ColumnId > endColumnId ) ) || ( isInsertingCell && ( cell.ColumnId >= startColumnId ) ) )
      {
        if( ( tableRange.StartingElement.RowId < startRowId ) || ( tableRange.EndingElement.RowId > endRowId ) )
          throw new InvalidOperationException( "This won't work because it would move cells in a table on your worksheet." );
      }
    }

    /// <summary>
    /// Removes each table lying wholly inside the range; tables it only partly covers stay. A null
    /// range is ignored.
    /// </summary>
    internal void Remove( CellRange cellRange )
    {
      if( cellRange == null )
        return;

      this.ValidateCanModify( null );
      // The list is built first because Remove changes m_tables, and enumerating a Dictionary
      // while it is modified throws.
      var tablesToRemove = this.GetTablesWithinCellRange( cellRange.StartingElement, cellRange.EndingElement ).ToList();
      foreach( var table in tablesToRemove )
        this.Remove( table );
    }

    private void Add( string tableName, Table table )
    {
      // The dictionary throws on a duplicate key before the list is touched, so the two structures
      // never disagree on that path.
      m_tables.Add( tableName, table );
      m_tablePositions.Add( tableName );
    }

    // WARNING: this will remove ALL CONNECTION between the cells and the table witch can provoke data loss
    private void RemoveCore( string tableName, bool clearCellValue = true )
    {
      // The dictionary indexer throws KeyNotFoundException for an unknown name, so callers take
      // the name from the collection or test Contains first.
      var table = m_tables[ tableName ];

      if( table != null )
      {
        // CellRange needs to be removed, otherwise this would leave the cells in an invalid state
        if( table.CellRange != null )
        {
          table.CellRange.ParentWorksheetElement = null;
          foreach( var cell in table.CellRange.Elements )
          {
            cell.ParentRanges.Remove( table.CellRange );

            // This will remove Cells values when the table is deleted
            if( clearCellValue )
              cell.SetValueInternal( null );
          }
        }

        // Let's not forget to delete the table from the package itself...
        if( !string.IsNullOrEmpty( table.UriString ) )
          this.Workbook.Package.DeletePart( new System.Uri( table.UriString, System.UriKind.Relative ) );

        // Let's also clean the dictionary once everything is done
        m_tables.Remove( tableName );
        m_tablePositions.RemoveAll( name => string.Equals( name, tableName, StringComparison.OrdinalIgnoreCase ) );
      }
    }

    /// <summary>
    /// Detaches the old range from its cells as RemoveCore does, but never clears values or deletes
    /// the package part; newTable is then appended, so a renamed table moves to the last index.
    /// </summary>
    private void Rename( string oldTableName, string newName, Table newTable )
    {
      var table = m_tables[ oldTableName ];

      // Remove the old cell range
      if( table.CellRange != null )
      {
        table.CellRange.ParentWorksheetElement = null;
        foreach( var cell in table.CellRange.Elements )
          cell.ParentRanges.Remove( table.CellRange );
      }

      // Let's clean the dictionary once everything is done
      m_tables.Remove( oldTableName );
      m_tablePositions.RemoveAll( name => string.Equals( name, oldTableName, StringComparison.OrdinalIgnoreCase ) );

      if( newName != null )
        this.Add( newName, newTable );
    }

    /// <summary>
    /// Starts from Workbook.TableCounter and advances it only on a collision. Example: with the
    /// counter at 3 and Table3 taken, the counter becomes 4 and Table4 is returned if free; when
    /// Table3 is free the counter stays at 3.
    /// </summary>
    private string CreateName()
    {
      var tableId = this.Workbook.TableCounter;
      string tableName = "Table" + tableId;
      while( this.Contains( tableName ) )
      {
        tableName = "Table" + ++this.Workbook.TableCounter;
      }
      return tableName;
    }

    /// <summary>
    /// Inclusive rectangle overlap: two ranges meet when each starts no later than the other ends,
    /// on rows and on columns. Example: rows 1 to 3 against rows 3 to 5 share row 3, so only a
    /// column overlap is still needed.
    /// </summary>
    private bool TableIntersectsWithExistingTable( int startRowId, int startColumnId, int endRowId, int endColumnId )
    {
      return m_tables.Any( table =>
      {
        var tableCellRange = table.Value.CellRange;
        return ( startRowId <= tableCellRange.EndingElement.RowId ) && ( endRowId >= tableCellRange.StartingElement.RowId )
          && ( startColumnId <= tableCellRange.EndingElement.ColumnId ) && ( endColumnId >= tableCellRange.StartingElement.ColumnId );
      } );
    }

    /// <summary>
    /// The addresses are resolved to cells through the worksheet's Cells indexer and the numeric
    /// test is reused.
    /// </summary>
    private bool TableIntersectsWithExistingTable( string startCellAddress, string endCellAddress )
    {
      var startCell = this.Worksheet.Cells[ startCellAddress ];
      var endCell = this.Worksheet.Cells[ endCellAddress ];
      return this.TableIntersectsWithExistingTable( startCell.RowId, startCell.ColumnId, endCell.RowId, endCell.ColumnId );
    }

    /// <summary>
    /// Containment, not overlap: a table qualifies only when all four of its edges lie within the
    /// given corners. The query runs lazily, when enumerated.
    /// </summary>
    private IEnumerable<Table> GetTablesWithinCellRange( Cell startingCell, Cell endingCell )
    {
      return ( from table in m_tables
               where ( table.Value.CellRange.StartingElement.RowId >= startingCell.RowId ) && ( table.Value.CellRange.StartingElement.ColumnId >= startingCell.ColumnId ) && ( table.Value.CellRange.EndingElement.RowId <= endingCell.RowId ) && ( table.Value.CellRange.EndingElement.ColumnId <= endingCell.ColumnId )
               select table.Value );
    }

    //*****************************************
    // IEnumerable

    public IEnumerator<Table> GetEnumerator()
    {
      // Order comes from the dictionary, not from m_tablePositions.
      return m_tables.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
