/*
 * Base of the worksheet parts that carry a style (cells, rows, columns). Styles are shared through
 * the workbook's style pool: an element stores the index of its style there, 0 being the default
 * style. Editing goes through a copy (GetStyle, or Style, which keeps the copy on the element until
 * it is pooled) and SetStyle, which finds an equal pool entry or appends one. Example: two cells
 * made bold the same way end on the same pool index.
 */
using System;
using System.Reflection;
using System.Xml;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal abstract class StyledWorksheetElement : WorksheetElement
  {
    private ushort m_stylePoolIndex;
    private Style m_style;

    protected StyledWorksheetElement( Worksheet worksheet )
      : base( worksheet )
    {
    }

    /// <summary>
    /// The element's own editable style; changes made through it are pooled on the next
    /// GetStylePoolIndex, GetReadonlyStyle reads them at once.
    /// </summary>
    public Style Style
    {
      get
      {
        if( m_style == null )
        {
          m_style = this.GetNewStyle();
        }

        return m_style;
      }
      set
      {
        this.SetStyle( value );
      }
    }

    internal ushort GetStylePoolIndex()
    {
      if( m_style != null )
      {
        this.PoolStyle( m_style );
      }

      return m_stylePoolIndex;
    }

    internal void SetStylePoolIndex( ushort stylePoolIndex )
    {
      m_style = null;
      m_stylePoolIndex = stylePoolIndex;
    }

    /// <summary>
    /// True while the element holds its own style copy not yet put in the pool.
    /// </summary>
    internal bool IsStyleDefined()
    {
      return ( m_style != null );
    }

    internal bool IsUsingDefaultStyle()
    {
      return ( this.GetStylePoolIndex() == 0 );
    }

    internal Style GetReadonlyStyle()
    {
      return m_style ?? this.Workbook.StylePool[ m_stylePoolIndex ];
    }

    /// <summary>
    /// A copy of the current style, to be changed and given back through SetStyle.
    /// </summary>
    internal Style GetStyle()
    {
      return this.GetNewStyle();
    }

    internal void SetStyle( Style style )
    {
      this.ValidateCanModify( "Style" );
      this.PoolStyle( style );
    }

    /// <summary>
    /// Sets one property of the style, named by its path from Style ("Font.Bold",
    /// "Alignment.IsTextWrapped"), and pools the result.
    /// </summary>
    internal void SetStyleProperty( string propertyName, object value )
    {
      var style = this.GetStyle();
      object target = style;
      var names = propertyName.Split( '.' );
      for( int i = 0; i < names.Length; i++ )
      {
        PropertyInfo property = target.GetType().GetProperty( names[ i ], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
        if( property == null )
          throw new ArgumentException( "Style has no property " + propertyName + "." );

        if( i == names.Length - 1 )
        {
          property.SetValue( target, value );
        }
        else
        {
          target = property.GetValue( target );
        }
      }

      this.SetStyle( style );
    }

    /// <summary>
    /// Applies the pool entry read from a style index attribute.
    /// </summary>
    internal void UpdateStyle( int styleIndex )
    {
      this.SetStylePoolIndex( ( ushort )styleIndex );
    }

    /// <summary>
    /// The style index to write in the element's "s" attribute; -1 (no attribute) for the default
    /// style.
    /// </summary>
    internal int GetStyleIdForWritingXml()
    {
      int index = this.GetStylePoolIndex();
      return ( index == 0 ) ? -1 : index;
    }

    private void PoolStyle( Style style )
    {
      m_style = null;
      m_stylePoolIndex = this.Workbook.GetStylePoolIndex( style ?? new Style() );
    }

    protected internal virtual void ReadStyle( XmlReader xmlReader )
    {
    }

    protected internal virtual void WriteStyle( XmlWriter xmlWriter )
    {
    }

    protected internal virtual void UpdateStyleBorders( BorderCollection borders )
    {
    }

    /// <summary>
    /// Back to the default style.
    /// </summary>
    protected internal virtual void Reset()
    {
      m_style = null;
      m_stylePoolIndex = 0;
    }

    protected internal virtual Style GetNewStyle()
    {
      return this.GetReadonlyStyle().Clone();
    }
  }
}
