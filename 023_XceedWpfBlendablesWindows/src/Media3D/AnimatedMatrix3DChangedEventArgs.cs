/*
 * Immutable event data that carries a single Matrix3D. The constructor sets it once, and Value
 * reads it back, so handlers cannot replace it.
 */
using System;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Windows;

#pragma warning disable 1591   // Missing XML comment for publicly visible type or member

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  internal sealed class AnimatedMatrix3DChangedEventArgs : EventArgs
  {
    readonly Matrix3D _value;

    public AnimatedMatrix3DChangedEventArgs( Matrix3D value )
    {
      _value = value;
    }

    public Matrix3D Value
    {
      get
      {
        return _value;
      }
    }
  }
}
