/*
 * One column of a worksheet and the cells in it, and the worksheet's rows. Excel sheets hold at
 * most 16384 columns (A to XFD) and 1048576 rows. A column or row object exists only once it was
 * asked for; Contains tells whether it does, others have the default width (8.43 characters) and
 * height (15 points).
 */
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Column : StyledWorksheetElement
  {
    internal const int MaxColumnCount = 16384;

    /// <summary>
    /// Returns the id once it is checked to be a valid column id.
    /// </summary>
    internal static int GetColumnId( int columnId )
    {
      HelperFunctions.ValidateColumnID( columnId );
      return columnId;
    }

    internal Column( Worksheet worksheet, int id )
      : base( worksheet )
    {
      this.Id = id;
      this.Cells = new ColumnCellCollection( worksheet, id );
    }

    public int Id { get; private set; }

    public ColumnCellCollection Cells { get; private set; }

    /// <summary>
    /// In characters of the default font's "0".
    /// </summary>
    public double Width { get; set; } = 8.43d;
  }

  internal partial class Row : StyledWorksheetElement
  {
    internal const int MaxRowCount = 1048576;

    internal Row( Worksheet worksheet, int id )
      : base( worksheet )
    {
      this.Id = id;
    }

    public int Id { get; private set; }

    /// <summary>
    /// In points.
    /// </summary>
    public double Height { get; set; } = 15d;
  }

  /// <summary>
  /// The rows of a worksheet, created on first access by id.
  /// </summary>
  internal partial class RowCollection : WorksheetElement
  {
    private readonly Dictionary<int, Row> m_rows = new Dictionary<int, Row>();

    internal RowCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public Row this[ int rowId ]
    {
      get
      {
        HelperFunctions.ValidateRowID( rowId );

        Row row;
        if( !m_rows.TryGetValue( rowId, out row ) )
        {
          row = new Row( this.Worksheet, rowId );
          m_rows.Add( rowId, row );
        }

        return row;
      }
    }

    public bool Contains( int rowId )
    {
      return m_rows.ContainsKey( rowId );
    }
  }

  /// <summary>
  /// The cells of one column, indexed by row id; they are the worksheet's own cells.
  /// </summary>
  internal class ColumnCellCollection : WorksheetElement
  {
    private readonly int m_columnId;

    internal ColumnCellCollection( Worksheet worksheet, int columnId )
      : base( worksheet )
    {
      m_columnId = columnId;
    }

    public Cell this[ int rowId ]
    {
      get
      {
        return this.Worksheet.Cells[ rowId, m_columnId ];
      }
    }
  }

  /// <summary>
  /// The columns of a worksheet, created on first access by id.
  /// </summary>
  internal partial class ColumnCollection : WorksheetElement
  {
    private readonly Dictionary<int, Column> m_columns = new Dictionary<int, Column>();

    internal ColumnCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public Column this[ int columnId ]
    {
      get
      {
        HelperFunctions.ValidateColumnID( columnId );

        Column column;
        if( !m_columns.TryGetValue( columnId, out column ) )
        {
          column = new Column( this.Worksheet, columnId );
          m_columns.Add( columnId, column );
        }

        return column;
      }
    }

    public bool Contains( int columnId )
    {
      return m_columns.ContainsKey( columnId );
    }
  }
}
