/*
 * Builds a new ModelVisual3D on each call, holding a GeometryModel3D with the CameraFacingPlane
 * mesh and a diffuse solid-color material; the item itself is not read.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using Xceed.Wpf.Blendables.Windows.Media3D.Resources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Generates a colored plane.
  /// Useful to generate plane that is always facing the camera.
  /// </summary>
  /// <seealso>Xceed.Wpf.Blendables.Windows.Media3D.IItemVisual3DGenerator</seealso>
  public class PlaneModelGenerator : Visual3DGeneratorBase
  {
    public PlaneModelGenerator()
    {
    }

    #region CreateRandomColor Property

    public bool CreateRandomColor
    {
      get
      {
        return _createRandomColor;        
      }
      set
      {
        _createRandomColor = value;
      }
    }

    bool _createRandomColor;

    #endregion

    #region PlaneColor Property

    public Color PlaneColor
    {
      get
      {
        return _planeColor;

      }
      set
      {
        _planeColor = value;
      }
    }

    Color _planeColor;

    #endregion

    public override Visual3D GetItemVisual3D( object item )
    {
      GeometryModel3D model = new GeometryModel3D();

      // Every generated plane references the same mesh instance from the resource dictionary.
      model.Geometry = TestResources.CameraFacingPlane;
      // Random mode gives each plane its own color with a fixed alpha of 136; Next(255) returns 0
      // to 254, so each channel stays below 255.
      if( _createRandomColor )
      {
        Color color = new Color();
        color.A = 136;
        color.R = ( byte )_rand.Next( 255 );
        color.G = ( byte )_rand.Next( 255 );
        color.B = ( byte )_rand.Next( 255 );
        model.Material = new DiffuseMaterial( new SolidColorBrush( color ) );
      }
      else
      {
        model.Material = new DiffuseMaterial( new SolidColorBrush( _planeColor ) );
      }

      return new ModelVisual3D() { Content = model };
    }

    /// <summary>
    /// One generator per instance, so colors vary across successive calls to GetItemVisual3D.
    /// </summary>
    readonly Random _rand = new Random();

  }
}
