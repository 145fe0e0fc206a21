/*
 * Declares designer metadata for ChromelessWindow: seven Appearance settings covering glass,
 * corner radii and border thicknesses, two Behavior settings, and GlassColor as the one hidden
 * property. Each getter builds a fresh list on every call.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  internal sealed class ChromelessWindowMetadata : RegisterMetadataFactory
  {
    #region Protected Methods

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        var categorizedproperties = new List<CategorizedProperty>();
        // The Add order is the order in which the list yields the entries.
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.GlassBorderThicknessProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.IsGlassColorEnabledProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.IsGlassEffectEnabledProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.IsGlassTransparencyEnabledProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.RadiusXProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.RadiusYProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Appearance, ChromelessWindow.ResizeBorderThicknessProperty ) );
        // The maximized-size override and the window drag handle go under Behavior.
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, ChromelessWindow.IsMaximizedSizeOverriddenProperty ) );
        categorizedproperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, ChromelessWindow.IsWindowDragHandleProperty ) );
        return categorizedproperties;
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        var hiddenproperties = new List<HiddenProperty>();
        // GlassColor is hidden, although IsGlassColorEnabled stays listed under Appearance.
        hiddenproperties.Add( new HiddenProperty( ChromelessWindow.GlassColorProperty ) );
        return hiddenproperties;

      }
    }
    #endregion

    /// <summary>
    /// Names ChromelessWindow as the type these lists describe.
    /// </summary>
    protected override System.Type TargetType
    {
      get
      {
        return typeof( ChromelessWindow );
      }
    }
  }
}
