/*
 * Keeps Grid3DLength out of the toolbox and hides its LengthType and Value members from the
 * property panel.
 */
using System.Collections.Generic;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
  internal sealed class Grid3DLengthMetadata : RegisterMetadataFactory
  {
    #region Protected methods

    protected override System.Type TargetType
    {
      get
      {
        return typeof( Grid3DLength );
      }
    }

    protected override bool IsToolboxBrowsable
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
        yield return new HiddenProperty( "LengthType" );
        yield return new HiddenProperty( "Value" );
      }
    }
    #endregion
  }
}
