/*
 * Whether a worksheet tab shows in the workbook: shown, hidden, or hidden so it can only be shown
 * again from code (Collapsed).
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal enum WorksheetVisibility
  {
    Visible,
    Hidden,
    Collapsed
  }
}
