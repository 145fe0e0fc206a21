/*
 * Describes the Zoombox control to the base metadata factory. TargetType names the control,
 * CategorizedProperties pairs twenty-four of its dependency properties with six categories, and
 * HiddenProperties names sixteen more to keep out of the property grid. Both lists are iterators,
 * so nothing is built until the base class reads them, and each read builds the entries again.
 * Entries are listed by category and then by name within each category.
 */
namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.Metadata;
  using Microsoft.Windows.Design.PropertyEditing;
  
  internal sealed class ZoomboxMetadata : RegisterMetadataFactory
  {
    protected override global::System.Type TargetType
    {
      get
      {
        return typeof( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox );
      }
    }
    
    public ZoomboxMetadata()
    {
    }
    
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.ZoomboxMetadata.CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The four animation settings use the Animation category from CustomCategoryAttribute,
        // because System.ComponentModel.CategoryAttribute has no Animation member.
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AnimationAccelerationRatioProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AnimationDecelerationRatioProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AnimationDurationProperty );
        yield return new CategorizedProperty( CustomCategoryAttribute.Animation, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.IsAnimatedProperty );
        // DragModifiers sits under Behavior, while the other three modifier properties go under
        // Key below.
        yield return new CategorizedProperty( CategoryAttribute.Behavior, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AutoWrapContentWithViewboxProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.DragModifiersProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.DragOnPreviewProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.KeepContentInBoundsProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewStackModeProperty );
        // ViewStackSource is the only Data entry.
        yield return new CategorizedProperty( CategoryAttribute.Data, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewStackSourceProperty );
        // Each of these modifier settings has a matching Are...Active property that is hidden
        // further down.
        yield return new CategorizedProperty( CategoryAttribute.Key, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.RelativeZoomModifiersProperty );
        yield return new CategorizedProperty( CategoryAttribute.Key, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomModifiersProperty );
        yield return new CategorizedProperty( CategoryAttribute.Key, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomToSelectionModifiersProperty );
        // Layout gathers the scale bounds, PanDistance, Position, Scale, ViewFinderVisibility and
        // ViewStackIndex. ViewFinder itself and CurrentViewIndex are hidden instead.
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.MaxScaleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.MinScaleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.PanDistanceProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.PositionProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ScaleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewFinderVisibilityProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewStackIndexProperty );
        // ZoomOrigin and ZoomPercentage are filed under Mouse with the two preview flags, not
        // under Layout with Scale.
        yield return new CategorizedProperty( CategoryAttribute.Mouse, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.NavigateOnPreviewProperty );
        yield return new CategorizedProperty( CategoryAttribute.Mouse, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomOnPreviewProperty );
        yield return new CategorizedProperty( CategoryAttribute.Mouse, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomOriginProperty );
        yield return new CategorizedProperty( CategoryAttribute.Mouse, Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomPercentageProperty );
      }
    }
    
    /// <summary>
    /// EffectiveViewStackMode, CurrentViewIndex and ZoomOn are hidden, while their near namesakes
    /// ViewStackMode, ViewStackIndex and ZoomOnPreview stay categorized above. Each entry names
    /// exactly one property.
    /// </summary>
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.ZoomboxMetadata.HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AreDragModifiersActiveProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AreRelativeZoomModifiersActiveProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AreZoomModifiersActiveProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.AreZoomToSelectionModifiersActiveProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.CurrentViewIndexProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.CurrentViewProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.EffectiveViewStackModeProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.HasBackStackProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.HasForwardStackProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.IsDraggingContentProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.IsSelectingRegionProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewFinderProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewportProperty );
        // ViewStack is given as a name string rather than a property identifier field, so the
        // compiler cannot catch a renamed or misspelled member here.
        yield return new HiddenProperty( "ViewStack" );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ViewStackCountProperty );
        yield return new HiddenProperty( Xceed.Wpf.Blendables.Windows.Essentials.Zoombox.ZoomOnProperty );
      }
    }
  }
}
