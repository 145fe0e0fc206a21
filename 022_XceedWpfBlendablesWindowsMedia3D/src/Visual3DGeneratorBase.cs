/*
 * Abstract base for item-to-Visual3D generators that are also DependencyObjects. Derived
 * generators can declare dependency properties whose change callbacks call
 * RaiseRegenerationRequired to signal that existing item visuals should be rebuilt.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Provides the base implemenation of IItemVisual3DGenerator for use by 
  /// derived classes.
  /// </summary>
  public abstract class Visual3DGeneratorBase : DependencyObject, IItemVisual3DGenerator
  {
    #region IItemVisual3DGenerator Members

    public abstract Visual3D GetItemVisual3D( object item );

    public event EventHandler RegenerationRequired;

    #endregion

    protected void RaiseRegenerationRequired()
    {
      if( this.RegenerationRequired != null )
        this.RegenerationRequired( this, new EventArgs() );
    }
  }
}
