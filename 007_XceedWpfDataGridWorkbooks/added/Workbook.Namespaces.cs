/*
 * XML namespaces of the workbook package parts: the SpreadsheetML main namespace of workbook and
 * sheet parts (also d), DrawingML of theme and drawing parts, the package relationships namespace,
 * and r, the namespace of relationship id attributes inside parts.
 */
using System.Xml.Linq;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    internal static XNamespace WorkbookNamespace => SpreadsheetMainNamespace;
    internal static readonly XNamespace DrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/main";
    internal static XNamespace d => SpreadsheetMainNamespace;
    internal static readonly XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
    internal static readonly XNamespace RelationshipNamespace = "http://schemas.openxmlformats.org/package/2006/relationships";
  }
}
