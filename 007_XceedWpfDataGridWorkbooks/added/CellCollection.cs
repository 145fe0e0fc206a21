/*
 * The cells of a worksheet, addressed by zero-based row and column ids. A cell is created the first
 * time it is asked for, so reading an untouched address gives an empty cell (Value null). Each cell
 * belongs to a row of the sheet (created with it), since the sheet data is written row by row.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class CellCollection : WorksheetElement, IEnumerable<Cell>
  {
    private readonly Dictionary<long, Cell> m_cells = new Dictionary<long, Cell>();

    internal CellCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public Cell this[ int rowId, int columnId ]
    {
      get
      {
        HelperFunctions.ValidateRowID( rowId );
        HelperFunctions.ValidateColumnID( columnId );

        long key = ( (long)rowId << 16 ) | (uint)columnId;
        Cell cell;
        if( !m_cells.TryGetValue( key, out cell ) )
        {
          cell = new Cell( this.Worksheet, rowId, columnId );
          this.Add( cell );
        }

        return cell;
      }
    }

    public Cell this[ string cellAddress ]
    {
      get
      {
        CellAddressObject address = CellAddressObject.Create( cellAddress );
        if( address == null )
          throw new System.IO.InvalidDataException( "Cell address " + cellAddress + " is not valid." );

        return this[ address.RowId, address.ColumnId ];
      }
    }

    public IEnumerator<Cell> GetEnumerator()
    {
      return m_cells.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
