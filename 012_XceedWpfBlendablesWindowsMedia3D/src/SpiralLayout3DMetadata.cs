/*
 * Design metadata for SpiralLayout3D that puts its five spiral-shape dependency properties in the
 * Layout category; nothing is hidden, and the type stays in the toolbox under the base defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  sealed class SpiralLayout3DMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( SpiralLayout3D );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Each entry becomes its own category call in the base class, in this order.
        yield return new CategorizedProperty( CategoryAttribute.Layout, SpiralLayout3D.AngularDistanceProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, SpiralLayout3D.PitchProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, SpiralLayout3D.RadiusProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, SpiralLayout3D.RotationDirectionProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, SpiralLayout3D.StartAngleProperty );
      }
    }
  }
}
