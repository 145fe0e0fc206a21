/*
 * Describes the StackLength value type to the designer. It is the only one of these four factories
 * that overrides IsToolboxBrowsable, and it hides four properties by name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Panels;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class StackLengthMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( StackLength );
      }
    }

    protected override Boolean IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }

    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        // The compiler doesn't check these strings, so they must match the StackLength property
        // names exactly.
        yield return new HiddenProperty( "IsAbsolute" );
        yield return new HiddenProperty( "IsAuto" );
        yield return new HiddenProperty( "IsDefault" );
        yield return new HiddenProperty( "Value" );
      }
    }
  }
}
