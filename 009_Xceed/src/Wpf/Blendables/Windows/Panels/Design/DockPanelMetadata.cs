/*
 * Places DockPanel's LastChildFill property in the Behavior category. No toolbox or
 * hidden-property overrides are given, so those come from the base class.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class DockPanelMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( DockPanel );
      }
    }

    public DockPanelMetadata()
    {
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Behavior, DockPanel.LastChildFillProperty );
      }
    }
  }
}
