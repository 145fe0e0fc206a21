/*
 * Groups the CreateRandomColor and PlaneColor properties of PlaneModelGenerator under the standard
 * Appearance category; the class hides nothing and does not override toolbox visibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class PlaneModelGeneratorMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get { return typeof( PlaneModelGenerator ); }
    }

    protected override IEnumerable<RegisterMetadataFactory.CategorizedProperty> CategorizedProperties
    {
      get
      {
        // Both properties are named by string, so renaming either on PlaneModelGenerator must be
        // mirrored here.
        yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Appearance, "CreateRandomColor" );

        yield return new RegisterMetadataFactory.CategorizedProperty( CategoryAttribute.Appearance, "PlaneColor" );
      }
    }
  }
}
