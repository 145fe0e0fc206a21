/*
 * A rectangle of cells between two corners, StartingElement (top-left) and EndingElement
 * (bottom-right). Tables, merged cells, hyperlinks and pictures each own one through
 * ParentWorksheetElement, and the cells inside list it in their ParentRanges. The corners are the
 * "bound" cells: the ones that define where the range lies.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class CellRange : WorksheetElement
  {
    /// <summary>
    /// The corners may be given in any order; they are normalized so the start is top-left.
    /// </summary>
    internal CellRange( Worksheet worksheet, int startingRowId, int startingColumnId, int endingRowId, int endingColumnId )
      : base( worksheet )
    {
      this.StartingElement = worksheet.Cells[ Math.Min( startingRowId, endingRowId ), Math.Min( startingColumnId, endingColumnId ) ];
      this.EndingElement = worksheet.Cells[ Math.Max( startingRowId, endingRowId ), Math.Max( startingColumnId, endingColumnId ) ];
    }

    internal CellRange( Worksheet worksheet, string startingCellAddress, string endingCellAddress )
      : this( worksheet, worksheet.Cells[ startingCellAddress ].RowId, worksheet.Cells[ startingCellAddress ].ColumnId,
              worksheet.Cells[ endingCellAddress ].RowId, worksheet.Cells[ endingCellAddress ].ColumnId )
    {
    }

    public Cell StartingElement { get; set; }

    public Cell EndingElement { get; set; }

    internal WorksheetElement ParentWorksheetElement { get; set; }

    /// <summary>
    /// Row by row, left to right.
    /// </summary>
    public IEnumerable<Cell> Elements
    {
      get
      {
        for( int rowId = this.StartingElement.RowId; rowId <= this.EndingElement.RowId; rowId++ )
        {
          for( int columnId = this.StartingElement.ColumnId; columnId <= this.EndingElement.ColumnId; columnId++ )
          {
            yield return this.Worksheet.Cells[ rowId, columnId ];
          }
        }
      }
    }

    /// <summary>
    /// The same corners on worksheet; the owner is left for the caller to set.
    /// </summary>
    internal CellRange Clone( Worksheet worksheet )
    {
      return new CellRange( worksheet, this.StartingElement.RowId, this.StartingElement.ColumnId, this.EndingElement.RowId, this.EndingElement.ColumnId );
    }

    /// <summary>
    /// Clears every cell of the range with the given options.
    /// </summary>
    internal void Clear( ClearOptions clearOptions )
    {
      foreach( var cell in this.Elements )
      {
        cell.Clear( clearOptions );
      }
    }

    /// <summary>
    /// True for the two corner cells.
    /// </summary>
    internal bool IsBoundElement( Cell cell )
    {
      return ( cell != null ) && ( ( cell.Address == this.StartingElement.Address ) || ( cell.Address == this.EndingElement.Address ) );
    }
  }
}
