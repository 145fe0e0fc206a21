/*
 * Design metadata for Viewport2DVisual3DGenerator that hides its DefaultGeometry and ItemGeometry
 * dependency properties and leaves the type in the toolbox.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  sealed class Viewport2DVisual3DGeneratorMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( Viewport2DVisual3DGenerator );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // Each entry leads to a separate hide call in the base class.
        yield return new HiddenProperty( Viewport2DVisual3DGenerator.DefaultGeometryProperty );
        yield return new HiddenProperty( Viewport2DVisual3DGenerator.ItemGeometryProperty );
      }
    }
  }
}
