/*
 * Click event data pairing the ray hit that found the interactive with the input arguments behind
 * it. One constructor fills the mouse arguments and the other fills the drag arguments; the other
 * field stays null until set through its property. The hit result is fixed at construction.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;

#pragma warning disable 1591   // Missing XML comment for publicly visible type or member

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  internal class InteractiveModel3DClickEventArgs : EventArgs
  {
    private MouseButtonEventArgs _mouseButtonEventArgs;
    private readonly RayHitTestResult _hitTestResult;
    private DragEventArgs _dragEventArgs;

    public InteractiveModel3DClickEventArgs( RayHitTestResult rayResult, MouseButtonEventArgs mouseArgs )
    {
      _hitTestResult = rayResult;
      _mouseButtonEventArgs = mouseArgs;      
    }

    public InteractiveModel3DClickEventArgs( RayHitTestResult rayResult, DragEventArgs dragEventArgs )
    {
      _hitTestResult = rayResult;
      _dragEventArgs = dragEventArgs;
    }

    public MouseButtonEventArgs MouseButtonEventArgs
    {
      get
      {
        return _mouseButtonEventArgs;
      }
      set
      {
        _mouseButtonEventArgs = value;
      }
    }

    public RayHitTestResult HitTestResult
    {
      get
      {
        return _hitTestResult;
      }
    }

    public DragEventArgs DragEventArgs
    {
      get
      {
        return _dragEventArgs;
      }
      set
      {
        _dragEventArgs = value;
      }
    }

  }
}
