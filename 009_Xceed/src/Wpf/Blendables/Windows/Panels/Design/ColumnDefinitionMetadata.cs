/*
 * Keeps the Primitives ColumnDefinition type out of the toolbox and hides five of its
 * width-related properties from the property grid.
 */
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class ColumnDefinitionMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( ColumnDefinition );
      }
    }

    protected override bool IsToolboxBrowsable
    {
      get
      {
        return false;
      }
    }
    
    public ColumnDefinitionMetadata()
    {
    }

    /// <summary>
    /// ActualWidth and Offset are named by string. Unlike the three field-based entries, a renamed
    /// member there is not caught at compile time.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "ActualWidth" );
        yield return new HiddenProperty( ColumnDefinition.MaxWidthProperty );
        yield return new HiddenProperty( ColumnDefinition.MinWidthProperty );
        yield return new HiddenProperty( "Offset" );
        yield return new HiddenProperty( ColumnDefinition.WidthProperty );
      }
    }
  }
}
