/*
 * Describes StackDefinition to the designer by overriding three members of
 * RegisterMetadataFactory: the target type, a list that pairs scroll and length dependency
 * properties with a category, and a list of properties to hide. Each list is a yield iterator, so
 * its entries are built anew on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Panels;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class StackDefinitionMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( StackDefinition );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The four scroll flags go under Behavior and the three length settings under Layout,
        // listed alphabetically within each category.
        yield return new CategorizedProperty( CategoryAttribute.Behavior, StackDefinition.CanScrollDownProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, StackDefinition.CanScrollLeftProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, StackDefinition.CanScrollRightProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, StackDefinition.CanScrollUpProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackDefinition.LengthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackDefinition.MaxLengthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackDefinition.MinLengthProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // Nine of these names match the properties of WPF's IScrollInfo interface, and
        // ActualLength, Offset and the scroll offset are hidden alongside them.
        yield return new HiddenProperty( "ActualLength" );
        yield return new HiddenProperty( "CanHorizontallyScroll" );
        yield return new HiddenProperty( "CanVerticallyScroll" );
        yield return new HiddenProperty( "ExtentHeight" );
        yield return new HiddenProperty( "ExtentWidth" );
        yield return new HiddenProperty( "HorizontalOffset" );
        yield return new HiddenProperty( "Offset" );
        // This entry passes the dependency property field, so the compiler checks it, while the
        // compiler never checks the string entries against any member.
        yield return new HiddenProperty( StackDefinition.ScrollOffsetProperty );
        yield return new HiddenProperty( "ScrollOwner" );
        yield return new HiddenProperty( "VerticalOffset" );
        yield return new HiddenProperty( "ViewportHeight" );
        yield return new HiddenProperty( "ViewportWidth" );
      }
    }
  }
}
