/*
 * Added from the callers (ItemsControl3D, Carousel3D): the per-item records of the 3D items control. An
 * ItemModelInfo holds the data item, its generated Visual3D, the Visual3D container placed among the
 * control's children, the lifecycle flags and the running animation. ItemModelAnimationState ties one
 * record to its Matrix3DAnimationHelper for one animation: each tick writes the animated matrix into the
 * container's transform; on completion a removed item is released from the owner's manager, an added one
 * stops being new, and Completed reports the kind of animation that ended. The records are kept by
 * ItemModelInfoManager (compiled from 023_XceedWpfBlendablesWindows/src/Media3D/ItemModelInfoManager.cs).
 */
using System;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  internal sealed class ItemModelInfo
  {
    public object _item;
    public Visual3D _itemVisual3D;
    public Visual3D _container;
    public bool _isNew;
    public bool _animateToNextPosition;
    public bool _removeNeeded;
    public Matrix3DAnimationHelper _itemChangeAnimationHelper;
    public ItemModelAnimationState _animationState;
  }

  internal class ItemModelManagerChildrenChangeEventArgs : EventArgs
  {
    public ItemModelManagerChildrenChangeEventArgs( Visual3D containerVisual3D, int visualChildIndex )
    {
      this.ContainerVisual3D = containerVisual3D;
      this.VisualChildIndex = visualChildIndex;
    }

    public Visual3D ContainerVisual3D { get; private set; }
    public int VisualChildIndex { get; private set; }
  }

  internal delegate void AnimatedMatrix3DEventHandler( object sender, AnimatedMatrix3DChangedEventArgs e );

  internal sealed class ItemModelAnimationState
  {
    public enum AnimationKind
    {
      Layout,
      New,
      Remove
    }

    public delegate void CompletedEventHandler( object sender, EventArgs e );

    public event CompletedEventHandler Completed;

    public ItemModelAnimationState( ItemModelInfo modelInfo, ItemsControl3D owner, bool isRemoveAnimation )
    {
      _itemModelInfo = modelInfo;
      _owner = owner;
      _kind = isRemoveAnimation ? AnimationKind.Remove : ( modelInfo._isNew ? AnimationKind.New : AnimationKind.Layout );

      _itemModelInfo._animationState = this;
      _itemModelInfo._itemChangeAnimationHelper.AnimatedValueChanged += new AnimatedMatrix3DEventHandler( this.HandleAnimationTick );
      _itemModelInfo._itemChangeAnimationHelper.Completed += new EventHandler( this.HandleAnimationCompleted );
    }

    public AnimationKind Kind
    {
      get
      {
        return _kind;
      }
    }

    public void Start()
    {
      _itemModelInfo._itemChangeAnimationHelper.Start();
    }

    private void HandleAnimationTick( object sender, AnimatedMatrix3DChangedEventArgs e )
    {
      if( ( _kind == AnimationKind.Remove ) || _itemModelInfo._isNew || _itemModelInfo._animateToNextPosition )
        ( ( MatrixTransform3D )_itemModelInfo._container.Transform ).Matrix = e.Value;
    }

    private void HandleAnimationCompleted( object sender, EventArgs e )
    {
      if( _kind == AnimationKind.Remove )
      {
        if( _owner._itemModelManager.IsItemRemoved( _itemModelInfo ) )
          _owner._itemModelManager.ReleaseItem( _itemModelInfo );
      }
      else
      {
        _itemModelInfo._isNew = false;
      }

      _itemModelInfo._animateToNextPosition = false;
      if( _itemModelInfo._animationState == this )
        _itemModelInfo._animationState = null;

      if( this.Completed != null )
        this.Completed( this, EventArgs.Empty );
    }

    private readonly ItemModelInfo _itemModelInfo;
    private readonly ItemsControl3D _owner;
    private readonly AnimationKind _kind;
  }

  public delegate void Carousel3DItemClickedEventHandler( object sender, Carousel3DItemClickedEventArgs e );
}
