/*
 * Supplies design-time metadata for VisualBrushedVisual3DGenerator. TargetType names the control,
 * CategorizedProperties places four of its dependency properties under Appearance or Layout, and
 * HiddenProperties removes ItemGeometryProperty from the property editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Windows.Design.Metadata;
namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class VisualBrushedVisual3DGeneratorMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( VisualBrushedVisual3DGenerator );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // The entries are yielded lazily through an iterator, so they are rebuilt each time the
        // sequence is enumerated.
        yield return new CategorizedProperty( CategoryAttribute.Appearance, VisualBrushedVisual3DGenerator.BackMaterialKindProperty );
        yield return new CategorizedProperty( CategoryAttribute.Appearance, VisualBrushedVisual3DGenerator.ItemBackMaterialProperty );

        yield return new CategorizedProperty( CategoryAttribute.Layout, VisualBrushedVisual3DGenerator.DefaultGeometryProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, VisualBrushedVisual3DGenerator.ItemModelTransformProperty );
      }
    }

    #region HiddenProperties Property

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // Only ItemGeometryProperty is hidden; DefaultGeometryProperty stays visible under Layout.
        yield return new HiddenProperty( VisualBrushedVisual3DGenerator.ItemGeometryProperty );
      }
    }

    #endregion
  }
}
