/*
 * Describes TimelinePanel to the designer: its Date and DateEnd attached properties are offered on
 * the panel's children and descendants, and its properties are split between the Behavior and
 * Layout categories. Nine more properties are hidden by name. The base class's SetAttributes
 * consumes all three sequences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  internal sealed class TimelinePanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( TimelinePanel );
      }
    }

    public TimelinePanelMetadata()
    {
    }

    #region AttachedProperties Property

    protected override IEnumerable<DependencyProperty> AttachedProperties
    {
      get
      {
        // These two properties are also listed under Layout below, so each gets both the
        // child-browsable attribute and a category.
        yield return TimelinePanel.DateEndProperty;
        yield return TimelinePanel.DateProperty;
      }
    }

    #endregion

    #region CategorizedProperties Property

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Only KeepOriginalOrderForOverlap goes to Behavior; the other eight entries all go to
        // Layout, OverlapBehavior included.
        yield return new CategorizedProperty( CategoryAttribute.Behavior, TimelinePanel.KeepOriginalOrderForOverlapProperty );
        
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.BeginDateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.DateEndProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.DateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.EndDateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.OrientationProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.OverlapBehaviorProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.UnitSizeProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, TimelinePanel.UnitTimeSpanProperty );
      }
    }

    #endregion

    #region HiddenProperties Property

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // These are passed as names rather than DependencyProperty fields, and each one becomes
        // BrowsableAttribute.No on TimelinePanel.
        yield return new HiddenProperty( "CanHorizontallyScroll" );
        yield return new HiddenProperty( "CanVerticallyScroll" );
        yield return new HiddenProperty( "ExtentHeight" );
        yield return new HiddenProperty( "ExtentWidth" );
        yield return new HiddenProperty( "HorizontalOffset" );
        yield return new HiddenProperty( "ScrollOwner" );
        yield return new HiddenProperty( "VerticalOffset" );
        yield return new HiddenProperty( "ViewportHeight" );
        yield return new HiddenProperty( "ViewportWidth" );
      }
    }

    #endregion
  }
}
