/*
 * Design metadata for Row3DDefinition: it hides the Height dependency property from the property
 * grid and keeps the type out of the toolbox, both applied through the base class's SetAttributes.
 */
using System;
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  sealed class Row3DDefinitionMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( Row3DDefinition );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( Row3DDefinition.HeightProperty );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }
  }
}
