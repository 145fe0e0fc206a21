/*
 * The worksheets of a workbook, found by name regardless of case, in the order they were added.
 * A worksheet registers itself here when its name is set, and renaming moves its key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class WorksheetCollection : WorkbookElement, IEnumerable<Worksheet>
  {
    private readonly Dictionary<string, Worksheet> m_worksheets = new Dictionary<string, Worksheet>( StringComparer.OrdinalIgnoreCase );
    private readonly List<Worksheet> m_orderedWorksheets = new List<Worksheet>();

    internal WorksheetCollection( Workbook workbook )
      : base( workbook )
    {
    }

    public int Count
    {
      get
      {
        return m_orderedWorksheets.Count;
      }
    }

    /// <summary>
    /// Returns null when no worksheet has that name.
    /// </summary>
    public Worksheet this[ string worksheetName ]
    {
      get
      {
        Worksheet worksheet;
        return m_worksheets.TryGetValue( worksheetName, out worksheet ) ? worksheet : null;
      }
    }

    public bool Contains( string worksheetName )
    {
      return m_worksheets.ContainsKey( worksheetName );
    }

    /// <summary>
    /// A null oldName adds the worksheet; otherwise the entry under oldName is moved to newName.
    /// </summary>
    internal void UpdateDictionary( string oldName, string newName, Worksheet worksheet )
    {
      if( oldName != null )
      {
        m_worksheets.Remove( oldName );
      }
      else
      {
        m_orderedWorksheets.Add( worksheet );
      }

      m_worksheets.Add( newName, worksheet );
    }

    public IEnumerator<Worksheet> GetEnumerator()
    {
      return m_orderedWorksheets.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
