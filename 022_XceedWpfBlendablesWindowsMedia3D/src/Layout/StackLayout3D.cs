/*
 * Stacks the items one after another. First it measures each item, using Model3D.Bounds or the
 * descendant bounds of a Visual3D, and adds the sizes on every axis, plus padding between items,
 * to get the size of the whole stack. Starting at minus half of that size, a running offset on
 * each axis is advanced by each item's size plus the padding. Each translation is the offset
 * scaled by the matching component of the normalized StackDirection, plus half the item's own size
 * on that axis.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using System.Windows.Media;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  public class StackLayout3D : Layout3D
  {
    /// <summary>
    /// Defaults to +Y; only its direction matters, because its length is divided out before use.
    /// </summary>
    public static readonly DependencyProperty StackDirectionProperty =
        DependencyProperty.Register( "StackDirection", typeof( Vector3D ), typeof( StackLayout3D ),
                                    new UIPropertyMetadata( _positiveYAxis) );

    /// <summary>
    /// With no metadata, the default is 0, so items touch each other.
    /// </summary>
    public static readonly DependencyProperty ItemsPaddingProperty =
        DependencyProperty.Register( "ItemsPadding", typeof( double ), typeof( StackLayout3D ) );

    public Vector3D StackDirection
    {
      get
      {
        return ( Vector3D )this.GetValue( StackDirectionProperty );
      }
      set
      {
        this.SetValue( StackDirectionProperty, value );
      }
    }

    public double ItemsPadding
    {
      get
      {
        return ( double )this.GetValue( ItemsPaddingProperty );
      }
      set
      {
        this.SetValue( ItemsPaddingProperty, value );
      }
    }

    public override List<Transform3D> GetItemTransforms( IList models, IList dataItems )
    {
      List< Transform3D > modelTransformationList = new List< Transform3D >( models.Count );

      List< Rect3D > boundsList = new List< Rect3D >( models.Count );
      Rect3D totalStackSize = new Rect3D();
      Rect3D model3DRect = new Rect3D();

      double offsetX, offsetY;
      double offsetZ = 0;

      // Fills boundsList with one Rect3D per model, in order, and sets totalStackSize to the
      // summed sizes plus padding.
      CalculateStackSize( models, boundsList, ref totalStackSize, ref model3DRect );

      offsetX = -( totalStackSize.SizeX / 2 );
      offsetY = -( totalStackSize.SizeY / 2 );
      offsetZ = -( totalStackSize.SizeZ / 2 );

      // Declare & initialize directional vector
      Vector3D directional = this.StackDirection / this.StackDirection.Length;

      // For two 2x2x2 items, padding 1 and direction (0,1,0), the total is 5 on each axis, so Y is
      // -2.5+1 = -1.5, then 0.5+1 = 1.5, while X and Z are 1 for both items.
      for( int index = 0; index < models.Count; index++ )
      {
        // Apply offset to Position TranslateTransform
        modelTransformationList.Add( new TranslateTransform3D( directional.X * offsetX + boundsList[ index ].SizeX / 2,
          directional.Y * offsetY + boundsList[ index ].SizeY / 2,
          directional.Z * offsetZ + boundsList[ index ].SizeZ / 2 ) );

        // Calculate the offset for the next model
        offsetX += boundsList[ index ].SizeX + ItemsPadding;
        offsetY += boundsList[ index ].SizeY + ItemsPadding;
        offsetZ += boundsList[ index ].SizeZ + ItemsPadding;
      }

      return modelTransformationList;
    }

    protected override System.Windows.Freezable CreateInstanceCore()
    {
      return new StackLayout3D();
    }

    private void CalculateStackSize( IList models, List< Rect3D > bounds, ref Rect3D totalStackSize, ref Rect3D model3DRect )
    {
      for( int i = 0; i < models.Count; i++ )
      {
        // An entry that is neither Model3D nor Visual3D reuses the previous item's bounds, or the
        // zero-sized default rect if it is the first.
        if( models[ i ] is Model3D )
        {
          model3DRect = ( models[ i ] as Model3D ).Bounds;
        }
        else if( models[ i ] is Visual3D )
        {
          model3DRect = GetBounds( models[ i ] as Visual3D );
        }

        totalStackSize.SizeX += model3DRect.SizeX;
        totalStackSize.SizeY += model3DRect.SizeY;
        totalStackSize.SizeZ += model3DRect.SizeZ;

        bounds.Add( model3DRect );
      }

      // add the padding to the totalStackSize.
      double paddingSize = ( models.Count - 1 ) * this.ItemsPadding;
      totalStackSize.SizeX += paddingSize;
      totalStackSize.SizeY += paddingSize;
      totalStackSize.SizeZ += paddingSize;
    }

    /// <summary>
    /// Gets the bounds through VisualTreeHelper.GetDescendantBounds for the visual.
    /// </summary>
    private Rect3D GetBounds(Visual3D visual3D)
    {
      return VisualTreeHelper.GetDescendantBounds(visual3D);
    }
  }
}
