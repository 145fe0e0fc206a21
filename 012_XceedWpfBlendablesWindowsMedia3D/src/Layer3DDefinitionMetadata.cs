/*
 * Describes Layer3DDefinition from the Layout namespace for designers: it keeps the type out of
 * the toolbox and hides its Depth property.
 */
using System;
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class Layer3DDefinitionMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( Layer3DDefinition );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        // Returning false is what keeps this type out of the toolbox; the class supplies no
        // category entries.
        return false;
      }
    }

    protected override IEnumerable<RegisterMetadataFactory.HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new RegisterMetadataFactory.HiddenProperty( Layer3DDefinition.DepthProperty );
      }
    }
  }
}
