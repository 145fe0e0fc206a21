/*
 * Wraps each Visual item in a Viewport2DVisual3D, so the 2D visual is displayed on a 3D surface.
 * The surface comes from the item's ItemGeometry attached value or, failing that, from
 * DefaultGeometry. Changing DefaultGeometry raises RegenerationRequired, while setting
 * ItemGeometry on an item does not.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media;

using Xceed.Wpf.Blendables.Windows.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// An item model and container generator which generates a Viewport2DVisual3D for each item.
  /// </summary>
  public class Viewport2DVisual3DGenerator : Visual3DGeneratorBase
  {
    #region DefaultGeometry Property

    public static readonly DependencyProperty DefaultGeometryProperty = DependencyProperty.Register(
       "DefaultGeometry",
       typeof( Geometry3D ),
       typeof( Viewport2DVisual3DGenerator ),
       new UIPropertyMetadata( null, OnDefaultGeometryChanged ) );

    public Geometry3D DefaultGeometry
    {
      get
      {
        return ( Geometry3D )GetValue( DefaultGeometryProperty );
      }

      set
      {
        SetValue( DefaultGeometryProperty, value );
      }
    }

    /// <summary>
    /// A DefaultGeometry change asks consumers to rebuild, because geometry is read only when a
    /// visual is generated.
    /// </summary>
    private static void OnDefaultGeometryChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      Viewport2DVisual3DGenerator generator = ( Viewport2DVisual3DGenerator )d;
      generator.RaiseRegenerationRequired();
    }

    #endregion

    #region ItemGeometryProperty Attached Property

    public static readonly DependencyProperty ItemGeometryProperty = DependencyProperty.RegisterAttached(
      "ItemGeometry",
      typeof( Geometry3D ),
      typeof( Viewport2DVisual3DGenerator ),
      new UIPropertyMetadata( null ) );

    public static Geometry3D GetItemGeometry( DependencyObject obj )
    {
      return ( Geometry3D )obj.GetValue( ItemGeometryProperty );
    }

    public static void SetItemGeometry( DependencyObject obj, Geometry3D value )
    {
      obj.SetValue( ItemGeometryProperty, value );
    }

    #endregion

    #region IItemVisual3DGenerator Members

    public override Visual3D GetItemVisual3D( object item )
    {
      // Null items also fail this check and throw.
      if( !( item is Visual ) )
        throw new ArgumentException( ErrorMessages.GetMessage( "ItemMustBeAVisual" ), "item" );

      Visual visual = ( Visual )item;
      // The per-item attached geometry takes precedence; if both values are null, the surface gets
      // a null geometry.
      Geometry3D geometry = GetItemGeometry( visual );
      if( geometry == null )
        geometry = this.DefaultGeometry;

      DiffuseMaterial frontMaterial = new DiffuseMaterial();
      frontMaterial.Brush = new SolidColorBrush( Colors.White );
      // Flags this white material as the one that hosts the 2D visual, so the visual is rendered
      // onto it; each item gets its own material instance.
      Viewport2DVisual3D.SetIsVisualHostMaterial( frontMaterial, true );

      return new Viewport2DVisual3D()
      {
        Material = frontMaterial,
        Geometry = geometry,
        Visual = visual
      };
    }

    #endregion
  }
}
