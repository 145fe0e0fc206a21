/*
 * The merged cell ranges of a worksheet. Each merged range lists the collection as its
 * ParentWorksheetElement, which is how a cell knows it is merged.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class MergedCellCollection : WorksheetElement
  {
    internal MergedCellCollection( Worksheet worksheet )
      : base( worksheet )
    {
    }
  }
}
