/*
 * Supplies design-time metadata for the Carousel panel by overriding RegisterMetadataFactory
 * members: the target type, the properties assigned to a category, and the properties to hide.
 * Both lists are C# iterators, so their entries are created lazily and anew each time they are
 * enumerated. The toolbox setting is not overridden and comes from the base class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class CarouselMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( Carousel );
      }
    }

    public CarouselMetadata()
    {
    }

    /// <summary>
    /// All eleven entries use the Layout category and refer to Carousel's static dependency
    /// property fields. Removing or renaming one of those properties therefore breaks compilation
    /// here instead of leaving a stale entry.
    /// </summary>
    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.AngularExtentProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.AngularOffsetProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.AreChildrenOrderedProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.AreChildrenScaledProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.DistantChildScaleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.MaximumAngularSeparationProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.MaximumRadiusProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.MinimumAngularSeparationProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.MinimumRadiusProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.OrientationProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Carousel.TiltProperty );
      }
    }

    /// <summary>
    /// Six properties are hidden rather than categorized, and no property appears in both lists, so
    /// each one is either grouped under Layout or kept out of the grid.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( Carousel.CenteredChildProperty );
        yield return new HiddenProperty( Carousel.ChildHasScaleTransformProperty );
        yield return new HiddenProperty( Carousel.ChildOffsetProperty );
        yield return new HiddenProperty( Carousel.ChildScaleProperty );
        yield return new HiddenProperty( Carousel.ChildZIndexProperty );
        yield return new HiddenProperty( Carousel.RadiusProperty );
      }
    }
  }
}
