/*
 * Gives design tools the metadata for AnimatedTimelinePanel by overriding members of
 * RegisterMetadataFactory: the target type, two attached properties, a category for each exposed
 * dependency property and the names of scroll-related properties to hide. Each list is built
 * lazily with yield return, so it is produced again every time it is enumerated.
 */
using System;
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Panels;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using System.Windows;
using Xceed.Utils.Wpf;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  #region AnimatedTimelinePanelMetadata Class

  internal sealed class AnimatedTimelinePanelMetadata : RegisterMetadataFactory
  {
    #region Properties
    /// <summary>
    /// Names the panel type that every list below describes.
    /// </summary>
    protected override Type TargetType
    {
      get
      {
        return typeof( Xceed.Wpf.Blendables.Windows.Panels.AnimatedTimelinePanel );
      }
    }

    /// <summary>
    /// DateEnd and Date are returned here as attached properties and also appear in the Layout list
    /// below.
    /// </summary>
    protected override IEnumerable<DependencyProperty> AttachedProperties
    {
      get
      {
        yield return AnimatedTimelinePanel.DateEndProperty;
        yield return AnimatedTimelinePanel.DateProperty;
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // KeepOriginalOrderForOverlap is the only property placed in Behavior; the other eight go
        // to Layout.
        yield return new CategorizedProperty( CategoryAttribute.Behavior, AnimatedTimelinePanel.KeepOriginalOrderForOverlapProperty );

        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.BeginDateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.DateEndProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.DateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.EndDateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.OrientationProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.OverlapBehaviorProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.UnitSizeProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AnimatedTimelinePanel.UnitTimeSpanProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // These entries are plain name strings rather than DependencyProperty fields, and they
        // cover the scroll extent, offset, viewport and owner members.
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
  #endregion
}
