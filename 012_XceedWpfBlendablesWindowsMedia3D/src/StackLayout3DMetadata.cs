/*
 * Design metadata for StackLayout3D that files ItemsPadding under Appearance and StackDirection
 * under Layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  sealed class StackLayout3DMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( StackLayout3D );
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        // ItemsPadding goes to Appearance rather than Layout, unlike every other property
        // categorized in these files.
        yield return new CategorizedProperty( CategoryAttribute.Appearance, StackLayout3D.ItemsPaddingProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, StackLayout3D.StackDirectionProperty );
      }
    }
  }
}
