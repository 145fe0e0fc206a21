/*
 * What a Clear call removes from cells, rows or a worksheet; the flags combine, and All is every
 * one of them.
 */
using System;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  [Flags]
  internal enum ClearOptions
  {
    None = 0,
    Contents = 1,
    Styles = 2,
    Hyperlinks = 4,
    Annotations = 8,
    All = Contents | Styles | Hyperlinks | Annotations
  }
}
