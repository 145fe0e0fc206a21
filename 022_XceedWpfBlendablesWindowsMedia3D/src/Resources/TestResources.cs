/*
 * Loads a XAML ResourceDictionary embedded in this assembly once, in the static constructor, and
 * exposes two named meshes from it. Each getter returns the same shared instance on every call. A
 * load failure surfaces as TypeInitializationException on first access, and an entry of the wrong
 * type throws InvalidCastException.
 */
using System.Windows.Markup;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Resources
{
  public static class TestResources
  {
    static ResourceDictionary _resources;

    static TestResources()
    {
      _resources =
        ( ResourceDictionary )XamlReader.Load(
          typeof( PlaneModelGenerator ).Assembly.GetManifestResourceStream(
          "Xceed.Wpf.Blendables.Windows.Media3D.Resources.ModelGeneratorResources.xaml" ) );
    }

    public static ResourceDictionary Resources
    {
      get
      {
        return _resources;
      }
    }

    public static MeshGeometry3D CameraFacingPlane
    {
      get
      {
        return ( MeshGeometry3D )Resources[ "CameraFacingPlane" ];
      }
    }

    public static MeshGeometry3D UnitSphere
    {
      get
      {
        return ( MeshGeometry3D )Resources[ "UnitSphere" ];
      }
    }
  }
}
