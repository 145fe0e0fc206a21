/*
 * The workbook-wide pools cells point into by index (styles, with the default style at 0, and
 * shared strings) and the workbook's formula engine.
 */
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal partial class Workbook
  {
    private List<Style> m_stylePool;
    private List<FormattedTextList> m_sharedStrings;
    private FormulaEngine m_formulaEngine;

    internal List<Style> StylePool
    {
      get
      {
        if( m_stylePool == null )
        {
          m_stylePool = new List<Style>() { new Style() };
        }

        return m_stylePool;
      }
    }

    internal List<FormattedTextList> SharedStrings
    {
      get
      {
        if( m_sharedStrings == null )
        {
          m_sharedStrings = new List<FormattedTextList>();
        }

        return m_sharedStrings;
      }
    }

    internal FormulaEngine FormulaEngine
    {
      get
      {
        if( m_formulaEngine == null )
        {
          m_formulaEngine = new FormulaEngine( this );
        }

        return m_formulaEngine;
      }
    }

    /// <summary>
    /// The index of the pool entry equal to style, appending a copy when there is none.
    /// </summary>
    internal ushort GetStylePoolIndex( Style style )
    {
      int index = this.StylePool.IndexOf( style );
      if( index < 0 )
      {
        this.StylePool.Add( style.Clone() );
        index = this.StylePool.Count - 1;
      }

      return ( ushort )index;
    }
  }
}
