/*
 * Choice field flag bits; Combo = 1 << 17 is 131072, which is bit 18 counting from one, and an
 * editable combo box sets both Combo and Edit.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 8.6.3, table 8.77, in "PDF Reference, fifth edition, version 1.6" and 
  // section 12.7.4.3, table 230, page 479, in "PDF 32000-1:2008".
  enum ListFormFieldFlags
  {
    ReadOnly = 1,
    Required = 1 << 1,
    NoExport = 1 << 2,
    Combo = 1 << 17,
    Edit = 1 << 18,
    MultiSelect = 1 << 21,
    DoNotSpellCheck = 1 << 22,
    CommitOnSelectionChange = 1 << 26,
  }
}
