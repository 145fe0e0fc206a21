/*
 * Passes each item through as its own Visual3D, so items must already be Visual3D instances; any
 * other item, including null, raises ArgumentException. RegenerationRequired is raised only when a
 * derived class calls RaiseRegenerationRequired.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Creates a Visual3D when supplied an item which is of type Visual3D.
  /// </summary>
  public class Visual3DGenerator : IItemVisual3DGenerator
  {
    #region Visual3DGenerator Members

    public Visual3D GetItemVisual3D( object item )
    {
      if( !( item is Visual3D ) )
        throw new ArgumentException( ErrorMessages.GetMessage( "ItemMustBeMode3DOrVisual3D" ), "item" );

      return ( Visual3D )item;
    }

    public event EventHandler RegenerationRequired;

    #endregion

    protected void RaiseRegenerationRequired( EventArgs e )
    {
      if( RegenerationRequired != null )
        RegenerationRequired( this, e );
    }
  }
}
