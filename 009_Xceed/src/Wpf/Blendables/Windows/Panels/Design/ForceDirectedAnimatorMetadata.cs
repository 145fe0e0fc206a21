/*
 * Keeps ForceDirectedAnimator out of the toolbox and files its Force and Resistance properties
 * under Layout.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Extension = Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class ForceDirectedAnimatorMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( ForceDirectedAnimator );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }
    
    public ForceDirectedAnimatorMetadata()
    {
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Both properties are named by string rather than by dependency property field, so a
        // rename on ForceDirectedAnimator would not be flagged by the compiler.
        yield return new CategorizedProperty( CategoryAttribute.Layout, "Force" );
        yield return new CategorizedProperty( CategoryAttribute.Layout, "Resistance" );
      }
    }
  }
}
