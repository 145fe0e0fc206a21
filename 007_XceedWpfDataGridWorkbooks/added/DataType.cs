/*
 * The kind of value a cell holds; a cell's DataType follows the value assigned to it.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum DataType
  {
    Number,
    Text,
    Boolean,
    DateTime,
    TimeSpan,
    FormulaString,
    Error
  }
}
