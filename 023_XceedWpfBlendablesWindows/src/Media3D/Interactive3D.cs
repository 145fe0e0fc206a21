/*
 * A ModelVisual3D that registers itself with HitManager3D as it is constructed and exposes Click,
 * RightClick and Drop events. HitManager3D calls the internal Dispatch methods on the nearest
 * interactive under the pointer. Each one wraps or forwards the input data and raises its event
 * through an overridable On method. InteractiveModel3D decides which model hit matching uses and
 * defaults to Content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;

#pragma warning disable 1591   // Missing XML comment for publicly visible type or member

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  internal class Interactive3D : ModelVisual3D
  {
    public static readonly DependencyProperty ContentChildNameProperty = DependencyProperty.RegisterAttached( "ContentChildName", typeof( string ), typeof( Interactive3D ) );
    public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached( "Name", typeof( string ), typeof( Interactive3D ) );

    public Interactive3D()
    {
      HitManager3D.RegisterInteractive3D( this );
    }

    public string Name 
    {
      get 
      {
        return ( string )GetValue( NameProperty );
      }
      set 
      {
        SetValue( NameProperty, value );
      }
    }

    /// <summary>
    /// Override to point hit matching at another model. Returning a Model3DGroup makes HitManager3D
    /// require the ray to hit this visual itself.
    /// </summary>
    internal virtual Model3D InteractiveModel3D
    {
      get
      {
        return ( Content );
      }
    }
    
    #region ClickEvent

    public event ClickEventHandler Click;

    protected virtual void OnClick( object o, InteractiveModel3DClickEventArgs e )
    {
      // Copying the delegate to a local keeps a handler removed between the check and the call
      // from causing a null invocation.
      ClickEventHandler handler = Click;
      if( handler != null )
        handler( o, e );
    }

    public event ClickEventHandler RightClick;

    protected virtual void OnRightClick( object o, InteractiveModel3DClickEventArgs e )
    {
      ClickEventHandler handler = RightClick;
      if( handler != null )
        handler( o, e );
    }

    #endregion //ClickEvent

    #region DropEvent

    public event DragEventHandler Drop;

    protected virtual void OnDrop( object o, DragEventArgs e )
    {
      DragEventHandler handler = Drop;
      if( handler != null )
        handler( o, e );
    }

    #endregion //DropEvent

    #region methods

    internal void DispatchClick( RayHitTestResult hitResult, MouseButtonEventArgs args )
    {
      InteractiveModel3DClickEventArgs e = new InteractiveModel3DClickEventArgs( hitResult, args ); ;
      OnClick( this, e );
    }

    internal void DispatchRightClick( RayHitTestResult hitResult, MouseButtonEventArgs args )
    {
      InteractiveModel3DClickEventArgs e = new InteractiveModel3DClickEventArgs( hitResult, args ); ;
      OnRightClick( this, e );
    }

    /// <summary>
    /// The hit result is not passed on; Drop handlers get the original DragEventArgs with this
    /// element as sender.
    /// </summary>
    internal void DispatchDrop( RayHitTestResult hitResult, DragEventArgs args )
    {
      OnDrop( this, args );
    }
    #endregion //methods
  }
}
