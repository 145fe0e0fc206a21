/*
 * Supplies designer metadata for Pie: five of its dependency properties go into the Layout
 * category, and two properties, given only by name, are hidden from the property grid. The base
 * class's SetAttributes reads both sequences and applies them to Pie.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  internal sealed class PieMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( Pie );
      }
    }

    public PieMetadata()
    {
    }

    #region Categories

    #region CategorizedProperties Property

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The sequence is lazy, so it is rebuilt each time the base class enumerates it.
        yield return new CategorizedProperty( CategoryAttribute.Layout, Pie.EndAngleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Pie.ModeProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Pie.SliceProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Pie.StartAngleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, Pie.SweepDirectionProperty );
      }
    }

    #endregion

    #endregion

    #region HiddenProperties Property

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // These are given as name strings, so the base class passes on the raw string rather than
        // a DependencyProperty.
        yield return new HiddenProperty( "GeometryTransform" );
        yield return new HiddenProperty( "RenderedGeometry" );
      }
    }

    #endregion
  }
}
