/*
 * Marks a property as tied to a view type, optionally two-way; the shorter constructors default
 * ViewType to null and TwoWay to false. Allowed once per property and not inherited.
 */
using System;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  [AttributeUsage( AttributeTargets.Property, Inherited = false, AllowMultiple = false )]
  public sealed class ViewRelatedPropertyAttribute : Attribute
  {
    public ViewRelatedPropertyAttribute()
      : this( null, false )
    {
    }

    public ViewRelatedPropertyAttribute( Type viewType )
      : this( viewType, false )
    {
    }

    public ViewRelatedPropertyAttribute( Type viewType, bool twoWay )
    {
      m_viewType = viewType;
      m_twoWay = twoWay;
    }

    public Type ViewType
    {
      get
      {
        return m_viewType;
      }
    }

    public bool TwoWay
    {
      get
      {
        return m_twoWay;
      }
    }

    private Type m_viewType;
    private bool m_twoWay;
  }
}
