/*
 * Abstract base that stores the workbook given at construction; the setter is private, so
 * subclasses cannot replace it.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class WorkbookElement
  {
    public WorkbookElement( Workbook workbook )
		{
      this.Workbook = workbook;
		}

    internal Workbook Workbook
    {
      get;
      private set;
    }
	}
}
