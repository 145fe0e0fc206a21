/*
 * Keeps PropertySource out of the toolbox and hides its Property member, giving it no category
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class PropertySourceMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( PropertySource );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }

    protected override IEnumerable<RegisterMetadataFactory.HiddenProperty> HiddenProperties
    {
      get
      {
        // The member is named by string, so the compiler will not flag a mismatch if it is
        // renamed.
        yield return new RegisterMetadataFactory.HiddenProperty( "Property" );
      }
    }
  }
}
