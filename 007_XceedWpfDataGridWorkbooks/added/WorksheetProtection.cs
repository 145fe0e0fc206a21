/*
 * What a protected worksheet still lets users do (each Allow flag permits one kind of edit), the
 * password hash algorithm name, and the read-only view the worksheet exposes.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal interface IReadonlyWorksheetProtection
  {
    bool AllowDeleteColumns { get; }
    bool AllowDeleteRows { get; }
    bool AllowEditObjects { get; }
    bool AllowFormatCells { get; }
    bool AllowFormatColumns { get; }
    bool AllowFormatRows { get; }
    bool AllowInsertColumns { get; }
    bool AllowInsertHyperlinks { get; }
    bool AllowInsertRows { get; }
    bool AllowSelectLockedCells { get; }
    bool AllowSelectUnlockedCells { get; }
    bool AllowUseAutoFilter { get; }
  }

  internal class WorksheetProtection : ProtectionBase, IReadonlyWorksheetProtection
  {
    public bool AllowDeleteColumns { get; set; }
    public bool AllowDeleteRows { get; set; }
    public bool AllowEditObjects { get; set; }
    public bool AllowFormatCells { get; set; }
    public bool AllowFormatColumns { get; set; }
    public bool AllowFormatRows { get; set; }
    public bool AllowInsertColumns { get; set; }
    public bool AllowInsertHyperlinks { get; set; }
    public bool AllowInsertRows { get; set; }
    public bool AllowSelectLockedCells { get; set; }
    public bool AllowSelectUnlockedCells { get; set; }
    public bool AllowUseAutoFilter { get; set; }

    /// <summary>
    /// Name of the hash algorithm of the password ("SHA-512"); empty without a password.
    /// </summary>
    public string AlgorithmName { get; set; }
  }
}
