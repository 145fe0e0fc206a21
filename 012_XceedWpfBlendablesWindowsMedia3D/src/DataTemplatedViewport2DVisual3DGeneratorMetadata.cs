/*
 * Assigns the Template and TemplateSelector dependency properties of
 * DataTemplatedViewport2DVisual3DGenerator to the standard Layout category of the property panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class DataTemplatedViewport2DVisual3DGeneratorMetadata : RegisterMetadataFactory
  {
    public DataTemplatedViewport2DVisual3DGeneratorMetadata()
    {
    }

    protected override Type TargetType
    {
      get
      {
        return typeof( DataTemplatedViewport2DVisual3DGenerator );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Layout, DataTemplatedViewport2DVisual3DGenerator.TemplateProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, DataTemplatedViewport2DVisual3DGenerator.TemplateSelectorProperty );
      }
    }
  }
}
