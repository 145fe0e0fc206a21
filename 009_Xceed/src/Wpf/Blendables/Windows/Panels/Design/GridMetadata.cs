/*
 * Puts Grid's ShowGridLines under Appearance and hides the ColumnDefinitions and RowDefinitions
 * collections from the property grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Extension = Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class GridMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( Grid );
      }
    }

    public GridMetadata()
    {
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Appearance, Grid.ShowGridLinesProperty );
      }
    }

    /// <summary>
    /// The two collections are named by string, so they must match the member names on Grid
    /// exactly; a mismatch is not caught at compile time.
    /// </summary>
    protected override IEnumerable<HiddenProperty> HiddenProperties
    {
      get
      {
        yield return new HiddenProperty( "ColumnDefinitions" );
        yield return new HiddenProperty( "RowDefinitions" );
      }
    }
  }
}
