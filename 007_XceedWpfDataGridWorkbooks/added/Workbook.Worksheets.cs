/*
 * The workbook's worksheets, the SpreadsheetML namespace name written on its XML elements, the
 * counters that number its drawing parts and its generated table names, and the package it was
 * loaded from.
 */
namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    internal const string SpreadsheetMLNamespaceElementName = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

    private WorksheetCollection m_worksheets;

    /// <summary>
    /// The number of drawing parts handed out so far; each new drawing increments it first and uses
    /// the result in its part name.
    /// </summary>
    internal int DrawingCounter { get; set; }

    /// <summary>
    /// The number in the next generated table name ("Table1" first).
    /// </summary>
    internal int TableCounter { get; set; } = 1;

    /// <summary>
    /// The number of tables created so far in the workbook; each new table takes the next value as
    /// its id, which is unique across the workbook's table parts.
    /// </summary>
    internal int TableIdCounter { get; set; }

    /// <summary>
    /// Null for a workbook that was not read from or saved to a package.
    /// </summary>
    internal System.IO.Packaging.Package Package { get; private set; }

    public WorksheetCollection Worksheets
    {
      get
      {
        if( m_worksheets == null )
        {
          m_worksheets = new WorksheetCollection( this );
        }

        return m_worksheets;
      }
    }
  }
}
