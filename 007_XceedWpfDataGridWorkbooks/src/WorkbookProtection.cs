/*
 * Adds two settable boolean flags, structure and windows, to ProtectionBase and exposes them
 * through IReadonlyWorkbookProtection.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class WorkbookProtection : ProtectionBase, IReadonlyWorkbookProtection
  {
    public bool ProtectStructure { get; set; }
    public bool ProtectWindows { get; set; }
	}
}
