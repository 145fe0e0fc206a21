/*
 * Groups the dependency properties of EllipseLayout3D for the property panel. Three switches that
 * change how children are spaced, sorted and oriented go under Behavior. The five geometry
 * settings (depth, width, the front and up directions and the front delta angle) go under Layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class EllipseLayout3DMetadata : RegisterMetadataFactory
  {
    public EllipseLayout3DMetadata()
    {
    }

    protected override Type TargetType
    {
      get
      {
        return typeof( EllipseLayout3D );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Behavior, EllipseLayout3D.AutoSpaceChildrenProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, EllipseLayout3D.IsPrioritySortProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, EllipseLayout3D.MaintainItemModelFrontDirectionProperty );

        // The size and direction settings share the standard Layout category, the same one
        // GridLayout3D uses for its sizes.
        yield return new CategorizedProperty( CategoryAttribute.Layout, EllipseLayout3D.DepthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, EllipseLayout3D.FrontDirectionProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, EllipseLayout3D.FrontLoadLayoutItemDeltaAngleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, EllipseLayout3D.UpDirectionProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, EllipseLayout3D.WidthProperty );
      }
    }
  }
}
