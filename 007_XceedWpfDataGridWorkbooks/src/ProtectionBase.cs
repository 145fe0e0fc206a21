/*
 * Password data shared by workbook and worksheet protections (hash, salt and spin count of the
 * protecting password), and the read-only view of a workbook protection.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class ProtectionBase
  {
    public string Hash { get; set; }
    public string Salt { get; set; }
    public int SpinCount { get; set; }
  }

  internal interface IReadonlyWorkbookProtection
  {
    bool ProtectStructure { get; }
    bool ProtectWindows { get; }
  }
}
