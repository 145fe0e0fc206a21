/*
 * Puts the Depth, Height and Width dependency properties of GridLayout3D in the Layout category.
 * It also hides the definition collections for columns, layers and rows from the property panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class GridLayout3DMetadata : RegisterMetadataFactory
  {
    #region Protected methods

    protected override Type TargetType
    {
      get
      {
        return typeof( GridLayout3D );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Layout, GridLayout3D.DepthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, GridLayout3D.HeightProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, GridLayout3D.WidthProperty );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "Column3DDefinitions" );
        yield return new HiddenProperty( "Layer3DDefinitions" );
        yield return new HiddenProperty( "Row3DDefinitions" );
      }
    }

    #endregion
  }
}
