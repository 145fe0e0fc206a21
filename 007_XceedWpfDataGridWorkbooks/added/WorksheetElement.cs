/*
 * Base of the parts that belong to one worksheet (cells, columns, tables...). It keeps the owning
 * worksheet and sends edit checks to it, so a protected worksheet can refuse the change.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class WorksheetElement : WorkbookElement
  {
    protected WorksheetElement( Worksheet worksheet )
      : base( worksheet?.Workbook )
    {
      this.Worksheet = worksheet;
    }

    internal Worksheet Worksheet
    {
      get;
      private set;
    }

    /// <summary>
    /// Throws when the worksheet is protected against this kind of edit; actionName tells the
    /// worksheet which Allow flag applies.
    /// </summary>
    internal void ValidateCanModify( string actionName = null )
    {
      this.Worksheet?.ValidateCanModify( this, actionName );
    }
  }
}
