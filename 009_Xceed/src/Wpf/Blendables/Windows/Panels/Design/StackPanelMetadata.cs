/*
 * Describes StackPanel to the designer with the smallest lists of the four factories. Orientation
 * is its only categorized property, and the hidden set holds only the scrolling properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Panels;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class StackPanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( StackPanel );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Orientation goes under Layout, the same category as StackedStackPanel's orientation.
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackPanel.OrientationProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // These nine names are exactly the properties of WPF's IScrollInfo interface.
        // StackDefinition and StackedStackPanel hide the same nine plus extras of their own.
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
  }
}
