/*
 * Gives the base metadata factory the ZoomboxViewFinderDisplay type and files five of its
 * dependency properties. The background, shadow brush, viewport brush and viewport pen go under
 * Appearance, and the viewport rectangle goes under Layout. Unlike the Zoombox and model generator
 * factories, this one overrides no hidden-property list.
 */
namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.Metadata;
  using Microsoft.Windows.Design.PropertyEditing;
  
  internal sealed class ZoomboxViewFinderDisplayMetadata : RegisterMetadataFactory
  {
    protected override global::System.Type TargetType
    {
      get
      {
        return typeof( Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay );
      }
    }
    
    public ZoomboxViewFinderDisplayMetadata()
    {
    }
    
    /// <summary>
    /// The iterator creates the five entries anew on each enumeration. ViewportRect is the sole
    /// Layout entry.
    /// </summary>
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.ZoomboxViewFinderDisplayMetadata.CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Appearance, Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay.BackgroundProperty );
        yield return new CategorizedProperty( CategoryAttribute.Appearance, Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay.ShadowBrushProperty );
        yield return new CategorizedProperty( CategoryAttribute.Appearance, Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay.ViewportBrushProperty );
        yield return new CategorizedProperty( CategoryAttribute.Appearance, Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay.ViewportPenProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.ZoomboxViewFinderDisplay.ViewportRectProperty );
      }
    }
  }
}
