/*
 * Design metadata for ValuePropertySource that hides its Value property and keeps the type out of
 * the toolbox.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  sealed class ValuePropertySourceMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( ValuePropertySource );
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // Given by name rather than DependencyProperty, so the string itself is passed on as the
        // member to hide.
        yield return new HiddenProperty( "Value" );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }
  }
}
