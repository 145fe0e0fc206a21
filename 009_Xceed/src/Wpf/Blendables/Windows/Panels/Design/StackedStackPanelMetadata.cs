/*
 * Describes StackedStackPanel to the designer. Its default stack length and orientation go under
 * Layout, and the scrolling properties are hidden along with its collection of stack definitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Panels;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class StackedStackPanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( StackedStackPanel );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Both entries refer to dependency property fields on StackedStackPanel, so renaming
        // either property shows up as a compile error here.
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackedStackPanel.DefaultStackLengthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackedStackPanel.OrientationProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "CanHorizontallyScroll" );
        yield return new HiddenProperty( "CanVerticallyScroll" );
        yield return new HiddenProperty( "ExtentHeight" );
        yield return new HiddenProperty( "ExtentWidth" );
        yield return new HiddenProperty( "HorizontalOffset" );
        yield return new HiddenProperty( "ScrollOwner" );
        // Apart from this name, the list is the nine IScrollInfo property names, the same set that
        // the StackPanel factory hides.
        yield return new HiddenProperty( "StackDefinitions" );
        yield return new HiddenProperty( "VerticalOffset" );
        yield return new HiddenProperty( "ViewportHeight" );
        yield return new HiddenProperty( "ViewportWidth" );
      }
    }
  }
}
