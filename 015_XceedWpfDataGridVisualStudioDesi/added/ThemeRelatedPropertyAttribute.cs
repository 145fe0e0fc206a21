/*
 * Marks a configuration property as tied to one view type and one theme type, like
 * ViewRelatedPropertyAttribute does for a view alone. Allowed once per property and not inherited.
 */
using System;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  [AttributeUsage( AttributeTargets.Property, Inherited = false, AllowMultiple = false )]
  public sealed class ThemeRelatedPropertyAttribute : Attribute
  {
    public ThemeRelatedPropertyAttribute( Type viewType, Type themeType )
    {
      m_viewType = viewType;
      m_themeType = themeType;
    }

    public Type ViewType
    {
      get
      {
        return m_viewType;
      }
    }

    public Type ThemeType
    {
      get
      {
        return m_themeType;
      }
    }

    private Type m_viewType;
    private Type m_themeType;
  }
}
