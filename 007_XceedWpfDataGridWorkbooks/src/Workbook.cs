/*
 * The workbook's XML namespaces. Only the static namespace members that the built workbook classes
 * use are written here; the workbook's package loading/saving, worksheets and pools are not part
 * of this build (see the project file).
 */
using System.Xml.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    internal static readonly XNamespace SpreadsheetMainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
    // Theme colour schemes live in the DrawingML main namespace.
    internal const string DrawingMainNamespaceName = "http://schemas.openxmlformats.org/drawingml/2006/main";
    internal static readonly XNamespace v = "urn:schemas-microsoft-com:vml";
    internal static readonly XNamespace o = "urn:schemas-microsoft-com:office:office";
    internal static readonly XNamespace x = "urn:schemas-microsoft-com:office:excel";
  }
}
