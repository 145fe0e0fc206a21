/*
 * Where the neighbouring cells go when a range is inserted (pushed down or right) or deleted
 * (pulled up or left).
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum InsertRangeShiftType
  {
    ShiftCellsDown,
    ShiftCellsRight
  }

  internal enum DeleteRangeShiftType
  {
    ShiftCellsUp,
    ShiftCellsLeft
  }
}
