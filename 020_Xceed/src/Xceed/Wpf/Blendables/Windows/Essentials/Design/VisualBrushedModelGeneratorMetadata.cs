/*
 * Supplies the base metadata factory with the VisualBrushedModelGenerator type and two
 * iterator-built lists: dependency properties paired with a property-grid category, and dependency
 * properties to hide. Each time the base class enumerates a list, the iterator runs again from the
 * start and creates fresh entry objects. Two properties go under Appearance and two under Layout.
 */
namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Windows;
  using Microsoft.Windows.Design.Features;
  using Microsoft.Windows.Design.Metadata;
  
  internal sealed class VisualBrushedModelGeneratorMetadata : RegisterMetadataFactory
  {
    protected override global::System.Type TargetType
    {
      get
      {
        return typeof( VisualBrushedModelGenerator );
      }
    }
    
    public VisualBrushedModelGeneratorMetadata()
    {
    }
    
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.VisualBrushedModelGeneratorMetadata.CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Appearance, VisualBrushedModelGenerator.BackMaterialKindProperty );
        yield return new CategorizedProperty( CategoryAttribute.Appearance, VisualBrushedModelGenerator.ItemBackMaterialProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, VisualBrushedModelGenerator.DefaultGeometryProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, VisualBrushedModelGenerator.ItemModelTransformProperty );
      }
    }
    
    /// <summary>
    /// Only ItemGeometry is hidden; DefaultGeometry is a separate identifier and stays listed under
    /// Layout above.
    /// </summary>
    protected override global::System.Collections.Generic.IEnumerable<global::Xceed.Wpf.Blendables.Windows.Essentials.Design.VisualBrushedModelGeneratorMetadata.HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( VisualBrushedModelGenerator.ItemGeometryProperty );
      }
    }
  }
}
