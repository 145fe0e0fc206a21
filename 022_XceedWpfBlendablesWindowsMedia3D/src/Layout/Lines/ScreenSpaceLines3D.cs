/*
 * Added from its caller (GridLayout3D.GetLayoutIndicators): a 3D visual drawing line segments, one per pair
 * of Points, filled with Fill. Each segment is built as a thin two-sided ribbon of Thickness world units
 * (this stand-in does not track the camera to keep a constant on-screen width).
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout.Lines
{
  public class ScreenSpaceLines3D : ModelVisual3D
  {
    public ScreenSpaceLines3D()
    {
      _points.Changed += delegate { this.RebuildGeometry(); };
    }

    public Point3DCollection Points
    {
      get
      {
        return _points;
      }
    }

    public Brush Fill
    {
      get
      {
        return _fill;
      }
      set
      {
        _fill = value;
        this.RebuildGeometry();
      }
    }

    public double Thickness
    {
      get
      {
        return _thickness;
      }
      set
      {
        _thickness = value;
        this.RebuildGeometry();
      }
    }

    private void RebuildGeometry()
    {
      MeshGeometry3D mesh = new MeshGeometry3D();

      for( int i = 0; i + 1 < _points.Count; i += 2 )
      {
        Point3D start = _points[ i ];
        Point3D end = _points[ i + 1 ];
        Vector3D direction = end - start;
        if( direction.LengthSquared == 0 )
          continue;

        // Widen across the segment, in a direction not parallel to it.
        Vector3D across = Vector3D.CrossProduct( direction, new Vector3D( 0, 0, 1 ) );
        if( across.LengthSquared == 0 )
          across = Vector3D.CrossProduct( direction, new Vector3D( 0, 1, 0 ) );
        across.Normalize();
        across *= _thickness / 2d;

        int first = mesh.Positions.Count;
        mesh.Positions.Add( start - across );
        mesh.Positions.Add( start + across );
        mesh.Positions.Add( end + across );
        mesh.Positions.Add( end - across );

        // Both windings, so the ribbon shows from either side.
        int[] triangles = { 0, 1, 2, 0, 2, 3, 0, 2, 1, 0, 3, 2 };
        foreach( int index in triangles )
          mesh.TriangleIndices.Add( first + index );
      }

      this.Content = new GeometryModel3D( mesh, new DiffuseMaterial( _fill ?? Brushes.Black ) );
    }

    private readonly Point3DCollection _points = new Point3DCollection();
    private Brush _fill;
    private double _thickness = 0.01d;
  }
}
