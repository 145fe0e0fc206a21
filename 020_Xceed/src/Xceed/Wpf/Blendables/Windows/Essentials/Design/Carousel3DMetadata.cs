/*
 * Declares the designer metadata for Carousel3D: which of its dependency properties go into which
 * category, and which members are hidden. Each override builds and returns a new list on every
 * get. A list entry pairs a category with a dependency property field, or names a hidden member by
 * string or by property field.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  internal sealed class Carousel3DMetadata : RegisterMetadataFactory
  {
    #region Protected Methods

    /// <summary>
    /// Animation comes from CustomCategoryAttribute, while the other groups use standard categories
    /// from System.ComponentModel.CategoryAttribute.
    /// </summary>
    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        var categorizedProperties = new List<CategorizedProperty>();
        // Each of the three transitions, collapse, expand and a selected index change, contributes
        // its acceleration ratio, duration and deceleration ratio, giving nine Animation entries.
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.CollapseAccelerationRatioProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.CollapseAnimationDurationProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.CollapseDecelerationRatioProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.ExpandAccelerationRatioProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.ExpandAnimationDurationProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.ExpandDecelerationRatioProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedAccelerationRatioProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedAnimationDurationProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CustomCategoryAttribute.Animation, Carousel3D.SelectedIndexChangedDecelerationRatioProperty ) );

        // Five Behavior entries follow; the order of the Add calls is the order in which the list
        // yields them.
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, Carousel3D.ClickInitiatesSelectedIndexChangeProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, Carousel3D.IsPrioritySortProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, Carousel3D.IsSpinDurationPerQuarterTurnProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, Carousel3D.MaintainItemModelFrontDirectionProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Behavior, Carousel3D.RemoveChildrenOnCollapseProperty ) );

        // The two hit-testing settings are grouped under Focus.
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Focus, Carousel3D.DoHitTestingProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Focus, Carousel3D.HitTestingEventSourceProperty ) );

        // Layout takes SelectedIndex and State alongside the size, angle and direction settings.
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.ExpandedDepthProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.ExpandedWidthProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.FrontLoadLayoutItemDeltaAngleProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.SelectedIndexProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.StateProperty ) );
        categorizedProperties.Add( new CategorizedProperty( CategoryAttribute.Layout, Carousel3D.UpDirectionProperty ) );
        return categorizedProperties;
      }
    }

    /// <summary>
    /// Children is hidden by its name as a string, while SelectedItemOffsetAngle is hidden through
    /// its dependency property field; HiddenProperty is built from either form.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        var hiddenProperties = new List<HiddenProperty>();
        hiddenProperties.Add( new HiddenProperty( "Children" ) );
        hiddenProperties.Add( new HiddenProperty( Carousel3D.SelectedItemOffsetAngleProperty ) );
        return hiddenProperties;
      }
    }
    #endregion

    /// <summary>
    /// Names Carousel3D as the type all of the entries above apply to.
    /// </summary>
    protected override System.Type TargetType
    {
      get
      {
        return typeof( Carousel3D );
      }
    }
  }
}
