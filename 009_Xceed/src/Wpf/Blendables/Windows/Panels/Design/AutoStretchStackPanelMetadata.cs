/*
 * Registers three AutoStretchStackPanel properties with the designer, IsStackReversed under
 * Behavior and GapRatio and Orientation under Layout, and overrides neither attached nor hidden
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class AutoStretchStackPanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( AutoStretchStackPanel );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Behavior, AutoStretchStackPanel.IsStackReversedProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AutoStretchStackPanel.GapRatioProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, AutoStretchStackPanel.OrientationProperty );
      }
    }
  }
}
