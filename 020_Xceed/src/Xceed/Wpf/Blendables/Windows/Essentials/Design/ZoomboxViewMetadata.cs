/*
 * Gives the base metadata factory the ZoomboxView type, files its Position, Region and Scale under
 * Layout, and hides ViewKind. All four are given as name strings, whereas the other factories use
 * dependency property fields for their control properties.
 */
namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.Metadata;
  using Microsoft.Windows.Design.PropertyEditing;
  
  internal sealed class ZoomboxViewMetadata : RegisterMetadataFactory
  {
    protected override global::System.Type TargetType
    {
      get
      {
        return typeof( Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxView );
      }
    }
    
    public ZoomboxViewMetadata()
    {
    }
    
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.ZoomboxViewMetadata.CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The compiler does not check these string names, so renaming one of these members leaves
        // its entry stale without a build error.
        yield return new CategorizedProperty( CategoryAttribute.Layout, "Position" );
        yield return new CategorizedProperty( CategoryAttribute.Layout, "Region" );
        yield return new CategorizedProperty( CategoryAttribute.Layout, "Scale" );
      }
    }
    
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.ZoomboxViewMetadata.HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "ViewKind" );
      }
    }
  }
}
