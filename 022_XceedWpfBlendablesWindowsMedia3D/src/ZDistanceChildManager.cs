/*
 * Orders a host's Visual3D children by their depth along the camera's look direction. The
 * constructor walks the visual tree once to find the top-most Visual3D ancestor and the enclosing
 * Viewport3D, and caches that viewport's ProjectionCamera. ReorderForZDistance maps each child's
 * CenterPoint into scene space and measures its depth from the camera position. It then either
 * returns a list ordered farthest to nearest or returns null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Controls;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// A simple helper class which re-orders a number of children by Z-distance for a particular parent Visual.
  /// This class is private to the Media3D resource and not meant for consumption outside of the assembly.
  /// The ItemVisualManager is a Visual which needs to re-arrange its children by Z-distance.
  /// Note: z reordering is not supported for group 3D which returns a mixed tree
  /// of ModelVisual3D and Visual2D.
  /// </summary>
  internal class ZDistanceChildManager
  {
    #region CenterPoint Property

    /// <summary>
    /// Per-child point in the host's local space whose depth decides the order; it defaults to the
    /// origin.
    /// </summary>
    public static readonly DependencyProperty CenterPointProperty = DependencyProperty.RegisterAttached(
      "CenterPoint",
      typeof( Point3D ),
      typeof( ZDistanceChildManager ),
      new FrameworkPropertyMetadata( new Point3D( 0, 0, 0 ) ) );

    public static Point3D GetCenterPoint( DependencyObject d )
    {
      return ( Point3D )d.GetValue( CenterPointProperty );
    }

    public static void SetCenterPoint( DependencyObject d, Point3D value )
    {
      d.SetValue( CenterPointProperty, value );
    }

    #endregion

    public ZDistanceChildManager( Visual3D hostVisual3D )
    {
      _hostVisual3D = hostVisual3D;

      // If the host's parent is not a 2D Visual, the loop climbs 3D parents until the next one up
      // is a 2D Visual, which is where the Visual3D tree meets its 2D container.
      DependencyObject parentVisual = VisualTreeHelper.GetParent( hostVisual3D );

      //We are potentially a Visual2D inside (and whatever it’s in the subtree of) a Visual3D.
      if( !( parentVisual is Visual ) )
      {
        //Walk up until we get to a Visual2D or leave the Visual3D tree
        while( !( VisualTreeHelper.GetParent( parentVisual ) is Visual ) )
        {
          parentVisual = VisualTreeHelper.GetParent( parentVisual );
        }

        _topMostVisual3DAncestor = ( Visual3D )parentVisual;
      }
      else
      {
        _topMostVisual3DAncestor = hostVisual3D;
      }

      // Climbs from there to the enclosing Viewport3D, so the host must sit inside one.
      DependencyObject parentViewport = VisualTreeHelper.GetParent( parentVisual );

      while( !( parentViewport is Viewport3D ) )
      {
        parentViewport = VisualTreeHelper.GetParent( parentViewport );
      }

      // The camera is cast with as, so a camera that is not a ProjectionCamera leaves this null.
      _camera = ( ( Viewport3D )parentViewport ).Camera as ProjectionCamera;
    }

    public List<Visual3D> ReorderForZDistance( List<Visual3D> children )
    {
      MatrixTransform3D hostTransformFromTopMostAncestor =
	        ( MatrixTransform3D )_hostVisual3D.TransformToAncestor( _topMostVisual3DAncestor );

      // Combines the top-most ancestor's own transform with the host's transform relative to it,
      // giving the matrix that is applied to every child's center.
      Matrix3D modelWorldMatrix =
        ( _topMostVisual3DAncestor.Transform == null ) ?
          Matrix3D.Identity :
          _topMostVisual3DAncestor.Transform.Value;

      modelWorldMatrix.Prepend( hostTransformFromTopMostAncestor.Value );

      if( _camera == null )
        return null;

      Point3D cameraPosition = _camera.Position;
      Vector3D cameraLookDirection = _camera.LookDirection;
      cameraLookDirection.Normalize();

      SortedDictionary<double, Visual3D> childrenMap =
        new SortedDictionary<double, Visual3D>();

      int numChildren = children.Count;
      for( int i = 0; i < numChildren; i++ )
      {
        Visual3D child = children[ i ];

        Vector3D vectorFromCamera = Point3D.Subtract( modelWorldMatrix.Transform( GetCenterPoint( child ) ), cameraPosition );
        // Depth is the length of the offset's projection onto the unit look direction. Example:
        // with the camera at the origin looking along -Z and a center at (3, 0, -5), the dot
        // product is 5, so the distance is 5 and the sideways 3 is ignored.
        Vector3D projectionOnZ = cameraLookDirection * Vector3D.DotProduct( vectorFromCamera, cameraLookDirection );
        double distance = projectionOnZ.Length;

        // nudge the distance so that each child gets a unique key.
        while( childrenMap.ContainsKey( distance ) )
          distance = distance + .00000001;

        childrenMap.Add( distance, child );
      }

      SortedDictionary<double, Visual3D>.ValueCollection sortedValues = childrenMap.Values;
      Visual3D[] sortedChildren = new Visual3D[ sortedValues.Count ];
      sortedValues.CopyTo( sortedChildren, 0 );

      //Only re-order if we have to. This is a large performance savings because
      //it avoids updating the device unnecessarily.

      bool listNeedsReparenting = false;
      // Compares the input against the ascending, nearest-first array read from its end; the first
      // mismatch is enough to build a new list.
      for( int i = 0; i < numChildren; i++ )
      {
        if( children[ i ] != sortedChildren[ numChildren - 1 - i ] )
        {
          listNeedsReparenting = true;
          break;
        }
      }

      if( listNeedsReparenting )
      {
        List<Visual3D> reorderResult = new List<Visual3D>();
        // Copies in reverse, so the returned list runs from farthest to nearest.
        for( int i = numChildren - 1; -1 < i; i-- )
          reorderResult.Add( sortedChildren[ i ] );

        return reorderResult;
      }

      // Null tells the caller that no new order was produced.
      return null;
    }

    readonly ProjectionCamera _camera;
    readonly Visual3D _hostVisual3D;
    readonly Visual3D _topMostVisual3DAncestor;
  }
}
