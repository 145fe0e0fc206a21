/*
 * Keeps the Primitives DefinitionBase type out of the toolbox and hides its SharedSizeGroup
 * property, the single entry the hidden-property iterator yields.
 */
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class DefinitionBaseMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( DefinitionBase );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }

    public DefinitionBaseMetadata()
    {
    }

    /// <summary>
    /// Only one property is hidden at this level; ColumnDefinitionMetadata hides its width
    /// properties separately.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( DefinitionBase.SharedSizeGroupProperty );
      }
    }
  }
}
