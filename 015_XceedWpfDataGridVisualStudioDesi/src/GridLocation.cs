/*
 * Enumerates grid regions, from none through fixed headers to fixed footers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public enum GridLocation
  {
    None,
    FixedHeaders,
    Headers,
    Footers,
    FixedFooters
  }
}
