/*
 * Routes mouse clicks, right-clicks and drops on a Viewport3D to the nearest registered
 * Interactive3D under the pointer. Static tables map each registered viewport to one manager and
 * to its list of interactives. A side list holds interactives whose viewport was not found when
 * they registered. Each manager hooks the pointer events of its viewport or of a supplied element,
 * runs a WPF hit test at the pointer, and visits every ray hit to keep the nearest one. A nearer
 * non-interactive model hides interactives behind it. A click fires on release only if the press
 * hit the same interactive and the pointer did not move in between; a drop fires on the hit alone.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Utils.Media;

#pragma warning disable 1591   // Missing XML comment for publicly visible type or member

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  internal sealed class HitManager3D
  {
    /// <summary>
    /// Interactives for each viewport. The list is created when the viewport registers or when its
    /// first interactive does, whichever comes first.
    /// </summary>
    static readonly Dictionary<Viewport3D, List<Interactive3D>> _registeredInteractives;
    /// <summary>
    /// Interactives whose Viewport3D ancestor was not found at registration. OnHitTestResult moves
    /// one into its viewport's list the first time it is hit there.
    /// </summary>
    static readonly List<Interactive3D> _unknownViewportInteractives;
    /// <summary>
    /// One manager per registered viewport; the key check in RegisterViewport3D keeps it to one.
    /// </summary>
    static readonly Dictionary<Viewport3D, HitManager3D> _activeHitManagers;

    /// <summary>
    /// Attached flag read from the Model3D a ray hits. When it is true the hit is skipped entirely,
    /// so the model neither receives events nor hides interactives behind it.
    /// </summary>
    public static readonly DependencyProperty IgnoreHitProperty = 
      DependencyProperty.RegisterAttached( "IgnoreHit", typeof( bool ), typeof( HitManager3D ), new PropertyMetadata( false ) );

    readonly Viewport3D _managedViewport;
    readonly FrameworkElement _eventSource;
    /// <summary>
    /// Scratch state for one hit test, cleared by HitTestPoint: the nearest interactive so far and
    /// the nearest ray hit of any kind so far.
    /// </summary>
    Interactive3D _closestInteractiveHit;
    RayHitTestResult _interactiveRayResult;
    /// <summary>
    /// Interactive and viewport position recorded on a button press, compared on release to decide
    /// whether a click happened.
    /// </summary>
    Interactive3D _lastHitInteractive;
    Point _lastHitLocation;

    static HitManager3D()
    {
      _activeHitManagers = new Dictionary<Viewport3D, HitManager3D>();
      _registeredInteractives = new Dictionary<Viewport3D, List<Interactive3D>>();
      _unknownViewportInteractives = new List<Interactive3D>();
    }

    private HitManager3D( Viewport3D viewport3D )
      : this( viewport3D, null )
    {
    }

    /// <summary>
    /// Handlers go on eventSource when one is given, otherwise on the viewport itself. Either way,
    /// positions are measured relative to the viewport, so hit tests stay in its coordinates.
    /// </summary>
    private HitManager3D( Viewport3D viewport3D, FrameworkElement eventSource )
    {
      _managedViewport = viewport3D;
      _eventSource = ( eventSource != null ) ? eventSource : viewport3D;
      if( eventSource == null )
      {
        _managedViewport.MouseLeftButtonDown += EventSourceMouseLeftButtonDown;
        _managedViewport.MouseLeftButtonUp += EventSourceMouseLeftButtonUp;
        _managedViewport.MouseRightButtonDown += EventSourceMouseRightButtonDown;
        _managedViewport.MouseRightButtonUp += EventSourceMouseRightButtonUp;
        _managedViewport.MouseMove += EventSourceMouseMove;
        _managedViewport.Drop += EventSourceDrop;
      }
      else
      {
        eventSource.MouseLeftButtonDown += EventSourceMouseLeftButtonDown;
        eventSource.MouseLeftButtonUp += EventSourceMouseLeftButtonUp;
        eventSource.MouseRightButtonDown += EventSourceMouseRightButtonDown;
        eventSource.MouseRightButtonUp += EventSourceMouseRightButtonUp;
        eventSource.MouseMove += EventSourceMouseMove;
        eventSource.Drop += EventSourceDrop;
      }
    }

    public static void SetIgnoreHit( DependencyObject element, bool value )
    {
      if( element == null )
      {
        throw new ArgumentNullException( "element" );
      }

      element.SetValue( IgnoreHitProperty, value );
    }

    public static void RegisterViewport3D( Viewport3D viewport3D )
    {
      RegisterViewport3D( viewport3D, null );
    }

    public static void RegisterViewport3D( Viewport3D viewport3D, FrameworkElement eventSource )
    {
      //attempting to register an already registered Viewport is simply ignored.
      if( _activeHitManagers.ContainsKey( viewport3D ) )
        return;
      
      HitManager3D hitManager = new HitManager3D( viewport3D, eventSource );

      _activeHitManagers.Add( viewport3D, hitManager );

      // Guarantees a list for this viewport, so OnHitTestResult can index _registeredInteractives
      // by it.
      if( !_registeredInteractives.ContainsKey( viewport3D ) )
      {
        _registeredInteractives.Add( viewport3D, new List<Interactive3D>() );
      }
    }

    public static void UnregisterViewport3D( Viewport3D viewport3D )
    {
      HitManager3D hitManager;
      if( _activeHitManagers.TryGetValue( viewport3D, out hitManager ) )
      {
        hitManager.DetachHandlers();
      }
      _activeHitManagers.Remove( viewport3D );
    }

    private void DetachHandlers()
    {
      _eventSource.MouseLeftButtonDown -= EventSourceMouseLeftButtonDown;
      _eventSource.MouseLeftButtonUp -= EventSourceMouseLeftButtonUp;
      _eventSource.MouseRightButtonDown -= EventSourceMouseRightButtonDown;
      _eventSource.MouseRightButtonUp -= EventSourceMouseRightButtonUp;
      _eventSource.MouseMove -= EventSourceMouseMove;
      _eventSource.Drop -= EventSourceDrop;
    }

    public static void RegisterInteractive3D( Interactive3D interactive )
    {
      // Interactive3D calls this from its constructor, possibly before it has a parent. If no
      // Viewport3D ancestor is found, the interactive waits in the unknown list.
      Viewport3D viewport = VisualTreeHelperEx.FindAncestorByType<Viewport3D>( interactive );
      if( viewport == null )
      {
        _unknownViewportInteractives.Add( interactive );
        return;
      }

      List<Interactive3D> registeredInteractives;

      if( _registeredInteractives.ContainsKey( viewport ) )
      {
        registeredInteractives = _registeredInteractives[viewport];
      }
      else
      {
        registeredInteractives = new List<Interactive3D>();
        _registeredInteractives.Add( viewport, registeredInteractives );
      }

      registeredInteractives.Add( interactive );
    }

    private void EventSourceMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      HitTestPoint( p );

      // Remembers which interactive lay under the press and where, for the matching release
      // handler.
      if( _closestInteractiveHit != null )
      {
        _lastHitInteractive = _closestInteractiveHit;
        _lastHitLocation = p;
      }
    }

    private void EventSourceMouseRightButtonDown( object sender, MouseButtonEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      HitTestPoint( p );

      if( _closestInteractiveHit != null )
      {
        _lastHitInteractive = _closestInteractiveHit;
        _lastHitLocation = p;
      }
    }

    /// <summary>
    /// Resets the scratch state, then lets WPF call OnHitTestResult once per hit under p.
    /// Afterwards _closestInteractiveHit is the nearest interactive, unless a nearer model covered
    /// it.
    /// </summary>
    private void HitTestPoint( Point p )
    {
      _closestInteractiveHit = null;
      _interactiveRayResult = null;

      VisualTreeHelper.HitTest( _managedViewport, null, new HitTestResultCallback( OnHitTestResult ), new PointHitTestParameters( p ) );
    }


    private void EventSourceMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      HitTestPoint( p );

      // Clicks only when the release hits the interactive the press recorded. EventSourceMouseMove
      // clears that record on any movement, so a press at (10,20), a move to (11,20) and a release
      // on the same object give no click.
      if( _closestInteractiveHit != null && _lastHitInteractive == _closestInteractiveHit )
      {
        _closestInteractiveHit.DispatchClick( _interactiveRayResult, e );        
      }
    }

    private void EventSourceMouseRightButtonUp( object sender, MouseButtonEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      HitTestPoint( p );

      if( _closestInteractiveHit != null && _lastHitInteractive == _closestInteractiveHit )
      {
        _closestInteractiveHit.DispatchRightClick( _interactiveRayResult, e );
      }
    }

    /// <summary>
    /// Rotates v by q as q * v * conj(q), treating v as a pure quaternion, and returns a
    /// unit-length direction. The conjugate acts as the inverse only when q is a unit quaternion.
    /// </summary>
    static Vector3D RotateVector( Vector3D v, Quaternion q )
    {
      Quaternion r = new Quaternion( v.X, v.Y, v.Z, 0.0 );
      Quaternion qInverse = q;
      
      qInverse.Conjugate();
      Quaternion overall = ( ( q * r ) * qInverse );

      Vector3D result = new Vector3D( overall.X, overall.Y, overall.Z );
      result.Normalize();
      return ( result );
    }

    private HitTestResultBehavior OnHitTestResult( HitTestResult result )
    {
      RayHitTestResult rayResult = result as RayHitTestResult;
      
      // Non-ray results are ignored. Every path returns Continue, so all hits along the ray are
      // visited, not just the first.
      if( rayResult != null )
      {
        Model3D modelHit = rayResult.ModelHit;

        if( (bool)modelHit.GetValue( IgnoreHitProperty ) )
          return HitTestResultBehavior.Continue;

        if( modelHit != null )
        {
          List<Interactive3D> registeredInteractives = _registeredInteractives[_managedViewport];
          Interactive3D hitInteractive = FindHitInteractive( rayResult, modelHit, registeredInteractives );

          //if we have not found an hit interactive, look in the unknown ones.
          //if we find an hit unknown interactive, move it to the registered dictionary.
          if( hitInteractive == null )
          {
            hitInteractive = FindHitInteractive( rayResult, modelHit, _unknownViewportInteractives );
            if( hitInteractive != null )
            {
              _unknownViewportInteractives.Remove( hitInteractive );
              registeredInteractives.Add( hitInteractive );
            }
          }

          //See if the model hit is closer than the previous one found.
          CheckCloserModel3D( rayResult, modelHit );
          return HitTestResultBehavior.Continue;
        }
      }

      return HitTestResultBehavior.Continue;
    }

    /// <summary>
    /// Returns the first interactive in the list that owns modelHit. SetClosestInteractive3D
    /// records it only if it is nearer than the best ray hit so far.
    /// </summary>
    private Interactive3D FindHitInteractive( RayHitTestResult rayResult, Model3D modelHit, List<Interactive3D> interactives )
    {
      Interactive3D interactiveHit = null;
      foreach( Interactive3D interactive in interactives )
      {
        // For a group model, the ray must hit this interactive visual itself and the model may sit
        // anywhere inside the group. Otherwise the model is searched through the visual's content
        // and children, and the hit visual must lie inside this interactive.
        if( interactive.InteractiveModel3D is Model3DGroup )
        {
          Model3DGroup group = (Model3DGroup)interactive.InteractiveModel3D;        
          if( Model3DGroupContainsChild( group, modelHit ) && interactive == rayResult.VisualHit )
          {
            SetClosestInteractive3D( rayResult, interactive );
            interactiveHit = interactive;
            break;
          }
        }
        else
        {
          if( ModelVisual3DContainsModel( interactive, modelHit ) && interactive.IsAncestorOf( rayResult.VisualHit ) )
          {
            SetClosestInteractive3D( rayResult, interactive );
            interactiveHit = interactive;
            break;
          }
        }
      }

      return interactiveHit;
    }

    /// <summary>
    /// Searches Content, recursing into groups, then plain ModelVisual3D children depth first.
    /// Nested Interactive3D children are skipped, so their models count for the inner interactive.
    /// </summary>
    private bool ModelVisual3DContainsModel( ModelVisual3D parent, Model3D child )
    {
      bool foundModel = false;
      Model3D content = parent.Content;

      //check content
      if( content != null )
      {
        if( content is Model3DGroup )
        {
          foundModel = Model3DGroupContainsChild( content as Model3DGroup, child );
        }
        else
          foundModel = ( content == child );

        if( foundModel )
          return foundModel;
      }
      
      //foreach child
      foreach( Visual3D visual in parent.Children )
      {
        if( visual is ModelVisual3D && !( visual is Interactive3D ) )
        {
          ModelVisual3D childVisual = ( visual as ModelVisual3D );
          foundModel = ModelVisual3DContainsModel( childVisual, child );
        }

        if( foundModel )
          return foundModel;
      }

      return false;
    }

    /// <summary>
    /// Checks direct children first, then recurses into nested groups, returning on the first
    /// match.
    /// </summary>
    private bool Model3DGroupContainsChild( Model3DGroup group, Model3D child )
    {
      bool foundModel = group.Children.Contains( child );

      if( !foundModel )
      {
        foreach( Model3D m3d in group.Children )
        {
          if( m3d is Model3DGroup )
          {
            Model3DGroup childGroup = ( m3d as Model3DGroup );
            foundModel = Model3DGroupContainsChild( childGroup, child );

            if( foundModel )
              return foundModel;
          }
        }
      }

      return foundModel;
    }

    /// <summary>
    /// If this hit is strictly nearer, it becomes the best and clears the interactive. Example: an
    /// interactive at 5 then a plain model at 3 clears the interactive. In reverse order, the
    /// interactive at 5 fails the test against 3, so either way nothing is clicked.
    /// </summary>
    private void CheckCloserModel3D( RayHitTestResult rayResult, Model3D model3D )
    {
      if( _interactiveRayResult == null )
      {
        _interactiveRayResult = rayResult;
        return;
      }

      if( rayResult.DistanceToRayOrigin < _interactiveRayResult.DistanceToRayOrigin )
      {
        _closestInteractiveHit = null;
        _interactiveRayResult = rayResult;
      }

      return;
    }

    /// <summary>
    /// Strictly nearer wins; on an equal distance the earlier interactive is kept.
    /// </summary>
    private void SetClosestInteractive3D( RayHitTestResult rayResult, Interactive3D interactive )
    {
      if( _interactiveRayResult == null )
      {
        _closestInteractiveHit = interactive;
        _interactiveRayResult = rayResult;
        return;
      }

      if( rayResult.DistanceToRayOrigin < _interactiveRayResult.DistanceToRayOrigin )
      {
        _closestInteractiveHit = interactive;
        _interactiveRayResult = rayResult;
      }

      return;
    }

    private void EventSourceMouseMove( object sender, MouseEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      // Any movement away from the press position cancels a pending click.
      if( p != _lastHitLocation )
      {
        _lastHitInteractive = null;
      }
    }

    private void EventSourceDrop( object sender, DragEventArgs e )
    {
      Point p = e.GetPosition( _managedViewport );
      HitTestPoint( p );

      // Drops need no prior press; the nearest interactive under the drop point receives it
      // directly.
      if( _closestInteractiveHit != null )
      {
        _closestInteractiveHit.DispatchDrop( _interactiveRayResult, e );
      }
    }
  }
}
