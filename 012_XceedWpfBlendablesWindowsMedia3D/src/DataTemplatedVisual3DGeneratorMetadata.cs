/*
 * Assigns the Template and TemplateSelector dependency properties of
 * DataTemplatedVisual3DGenerator to the standard Layout category, matching the viewport
 * generator's metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class DataTemplatedVisual3DGeneratorMetadata : RegisterMetadataFactory
  {
    public DataTemplatedVisual3DGeneratorMetadata()
    {
    }

    protected override Type TargetType
    {
      get
      {
        return typeof( DataTemplatedVisual3DGenerator );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Layout, DataTemplatedVisual3DGenerator.TemplateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, DataTemplatedVisual3DGenerator.TemplateSelectorProperty );
      }
    }
  }
}
