/*
 * Holds a table's columns keyed by name with whitespace removed and case ignored, plus a list of
 * those keys in insertion order for lookup by index. Lookups by name strip whitespace the same way
 * before searching, and a second column whose stripped name matches an existing key is refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class TableColumnCollection : WorksheetElement, IEnumerable<TableColumn>
  {
    /// <summary>
    /// Example: "Unit Price" is stored as "UnitPrice", so adding a column named "unitprice" to the
    /// same table throws.
    /// </summary>
    private readonly Dictionary<string, TableColumn> m_columns = new Dictionary<string, TableColumn>( StringComparer.OrdinalIgnoreCase );
    private readonly List<string> m_columnPositions = new List<string>();

    internal TableColumnCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }


    public int Count
    {
      get
      {
        return m_columns.Count;
      }
    }

    public TableColumn this[ int columnId ]
    {
      get
      {
        // ValidateColumnID runs before the list lookup, which itself throws for an index past the
        // end.
        HelperFunctions.ValidateColumnID( columnId );
        string columnKey = m_columnPositions[ columnId ];
        return this[ columnKey ];
      }
    }

    public TableColumn this[ string columnName ]
    {
      get
      {
        // Names never have whitespaces, so we will remove them even if it means we won't find the column if it didn't have the exact right name
        columnName = HelperFunctions.RemoveWhiteSpaces( columnName );

        if( m_columns.TryGetValue( columnName, out TableColumn column ) )
          return column;

        return null;
      }
    }

    internal TableColumn Add( Table parentTable, string columnName, Cell startCell, Cell endCell )
    {
      var column = new TableColumn( this.Worksheet, parentTable, columnName, startCell, endCell );
      this.Add( column );
      return column;
    }

    internal void Add( TableColumn tableColumn )
    {
      var trimmedName = HelperFunctions.RemoveWhiteSpaces( tableColumn.Name );
      if( m_columns.ContainsKey( trimmedName ) )
        throw new Exception( tableColumn.ParentTable.Name + " already contain a column " + tableColumn.Name + "." );

      m_columns.Add( trimmedName, tableColumn );
      m_columnPositions.Add( trimmedName );
    }

    internal void Clear()
    {
      m_columns.Clear();
      m_columnPositions.Clear();
    }

    internal TableColumnCollection Clone( Worksheet worksheet, Table parentTable )
    {
      var tableColumnCollection = new TableColumnCollection( worksheet );
      foreach( var pair in m_columns )
        tableColumnCollection.Add( pair.Value.Clone( parentTable, pair.Value.StartCell.Clone( worksheet ), pair.Value.EndCell.Clone( worksheet ) ) );

      return tableColumnCollection;
    }

    //*****************************************
    // IEnumerable

    public IEnumerator<TableColumn> GetEnumerator()
    {
      return m_columns.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
