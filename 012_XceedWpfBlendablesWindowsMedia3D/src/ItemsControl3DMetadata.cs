/*
 * Supplies design-time metadata for ItemsControl3D by overriding members of
 * RegisterMetadataFactory: TargetType names the control, CategorizedProperties assigns
 * property-grid categories, and HiddenProperties lists properties to keep out of the designer.
 * Both lists are iterator properties, so their entries are produced lazily, in the order written,
 * each time they are enumerated. A property is identified either by its DependencyProperty field
 * or by a string name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class ItemsControl3DMetadata : RegisterMetadataFactory
  {
    /// <summary>
    /// Returns the control type that the category and hidden-property entries in this class
    /// describe.
    /// </summary>
    protected override Type TargetType
    {
      get { return typeof( ItemsControl3D ); }
    }

    protected override IEnumerable<RegisterMetadataFactory.CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The fourteen entries that follow put every added-item, removed-item and layout-change
        // animation property, including the Default variants, under the library's own Animation
        // category rather than a standard CategoryAttribute one.
        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.AddedItemAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.AddedItemAnimationModeProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.AddedItemAnimationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.DefaultAddedItemAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.DefaultAddedItemEnterLocationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.DefaultLayoutChangeAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.DefaultRemovedItemAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.DefaultRemovedItemExitLocationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.LayoutChangeAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.LayoutChangeAnimationModeProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.LayoutChangeAnimationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.RemovedItemAnimationDurationProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.RemovedItemAnimationModeProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CustomCategoryAttribute.Animation, ItemsControl3D.RemovedItemAnimationProperty );

        // Only these last three entries use the standard System.ComponentModel categories
        // Behavior, Data and Layout.
        yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Behavior, ItemsControl3D.ReorderChildrenForCameraDistanceProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Data, ItemsControl3D.ItemsSourceProperty );

        yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Layout, ItemsControl3D.LayoutProperty );
      }
    }

    protected override IEnumerable<RegisterMetadataFactory.HiddenProperty> HiddenProperties
    {
      get
      {
        // "Items" and "ItemVisual3DPropertySources" are given by name rather than by a property
        // field, and the compiler does not check these strings, so renaming either member means
        // updating it here.
        yield return new RegisterMetadataFactory.HiddenProperty( "Items" );

        yield return new RegisterMetadataFactory.HiddenProperty( ItemsControl3D.ItemModelGeneratorProperty );

        yield return new RegisterMetadataFactory.HiddenProperty( "ItemVisual3DPropertySources" );

        // Both layout-indicator properties are hidden, so the indicator fill and the switch that
        // shows indicators do not appear in the property grid.
        yield return new RegisterMetadataFactory.HiddenProperty( ItemsControl3D.LayoutIndicatorFillProperty );

        yield return new RegisterMetadataFactory.HiddenProperty( ItemsControl3D.ShowLayoutIndicatorsProperty );
      }
    }
  }
}
