/*
 * Describes design-time metadata for Column3DDefinition: the type is kept out of the toolbox, and
 * its Width dependency property is hidden from the property panel.
 */
using System;
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class Column3DDefinitionMetadata : RegisterMetadataFactory
  {
    public Column3DDefinitionMetadata()
    {
    }

    protected override Type TargetType
    {
      get
      {
        return typeof( Column3DDefinition );
      }
    }

    protected override Boolean IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( Column3DDefinition.WidthProperty );
      }
    }
  }
}
