/*
 * Added from the callers (ItemsControl3D, Visual3DGenerator*, GridLayout3D, Grid3DLength, Layout3D,
 * SpiralLayout3D): the item event arguments and handler, the item-to-Visual3D generator contract, and the
 * enumerations of the 3D layouts.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  public delegate void ItemActionEventHandler( object sender, ItemActionEventArgs e );

  public class ItemActionEventArgs : RoutedEventArgs
  {
    public ItemActionEventArgs( int itemIndex, Visual3D itemVisual3D )
    {
      this.ItemIndex = itemIndex;
      this.ItemVisual3D = itemVisual3D;
    }

    public int ItemIndex { get; private set; }
    public Visual3D ItemVisual3D { get; private set; }
  }

  public interface IItemVisual3DGenerator
  {
    Visual3D GetItemVisual3D( object item );

    event EventHandler RegenerationRequired;
  }
}

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  // Where a model stands along one axis of its cell: centered, at the positive or negative end, or stretched over it.
  public enum AxisDirectionAlignment
  {
    Center,
    Positive,
    Negative,
    Stretch
  }

  // A fixed length, or a share (weight) of the space left.
  public enum Grid3DLengthType
  {
    Pixel,
    Star
  }

  public enum RotationDirection
  {
    Clockwise,
    CounterClockwise
  }
}
