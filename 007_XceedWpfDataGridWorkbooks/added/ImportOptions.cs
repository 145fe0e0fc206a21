/*
 * Options of Worksheet.ImportData. Data is placed from the first cell (A1) of the sheet, one
 * record per row.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class ImportOptions
  {
  }
}
