/*
 * Holds an immutable list of clip shapes, each a filling rule plus subpaths. Intersect returns a
 * new path with one more shape appended. WithoutArea builds the rectangles left over after cutting
 * an area out of given bounds and appends them as one shape through Intersect. Translate rebuilds
 * each shape's subpaths shifted by an offset. None of these change the instance they are called
 * on, and Empty is the shared starting value with no shapes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class ClippingPath
  {
    private ClippingPath( IEnumerable<ClippingPathShape> shapes )
    {
      if( shapes == null )
        throw new ArgumentNullException( "shapes" );

      // ToList copies the sequence, so later changes to the caller's collection do not reach this
      // path.
      this.Shapes = new ReadOnlyCollection<ClippingPathShape>( shapes.ToList() );
    }

    internal bool IsEmpty
    {
      get
      {
        return this.Shapes.Count <= 0;
      }
    }

    internal ReadOnlyCollection<ClippingPathShape> Shapes
    {
      get;
    }

    internal ClippingPath Intersect( FillingRule fillingRule, ReadOnlyCollection<SubpathObject> subpaths )
    {
      if( subpaths == null )
        throw new ArgumentNullException( "subpaths" );

      // An empty subpath list adds nothing, so the same instance is returned instead of an equal
      // copy.
      if( subpaths.Count <= 0 )
        return this;

      return new ClippingPath( this.Shapes.Concat( new[] { new ClippingPathShape( fillingRule, subpaths ) } ) );
    }

    internal ClippingPath WithoutArea( Rectangle bounds, Rectangle area, out bool fullyCovered )
    {
      fullyCovered = false;

      if( bounds.IsEmpty || area.IsEmpty || area.Width <= 0 || area.Height <= 0 )
        return this;

      var areaToRemove = bounds.Intersect( area );
      if( areaToRemove.IsEmpty )
        return this;

      // When the area covers all of bounds, the caller learns it through fullyCovered and the path
      // comes back unchanged rather than clipped to nothing.
      if( area.Contains( bounds ) )
      {
        fullyCovered = true;
        return this;
      }

      var result = new List<SubpathObject>( 4 );
      foreach( var remainingArea in Rectangle.GetRemainingAreas( bounds, areaToRemove ) )
      {
        var segments = new SegmentObject[] { new RectangleSegmentObject( remainingArea ) };
        // Each leftover rectangle becomes its own closed one-segment subpath, and all of them are
        // appended as a single shape using the non-zero winding rule.
        result.Add( new SubpathObject( isClosed: true, segments: System.Array.AsReadOnly( segments ) ) );
      }

      return this.Intersect( FillingRule.NonZeroWindingNumber, result.AsReadOnly() );
    }

    internal ClippingPath Translate( double dx, double dy )
    {
      if( this.IsEmpty || ( dx == 0 && dy == 0 ) )
        return this;

      var shapes = new List<ClippingPathShape>( this.Shapes.Count );

      foreach( var shape in this.Shapes )
      {
        // A temporary PathObject is built only to read the bounds of the shape's subpaths.
        var path = new PathObject( null, null, FillingRule.None, null, ClippingPath.Empty, shape.Subpaths );
        var bounds = path.Bounds;
        if( bounds.IsEmpty )
          continue;

        // Keeps the size and moves the origin: bounds (10, 20, 30, 40) with dx 5 and dy -5 become
        // (15, 15, 30, 40), and ResizeSubpathsToBounds maps the subpaths onto that rectangle.
        var shifted = new Rectangle( bounds.Left + dx, bounds.Top + dy, bounds.Width, bounds.Height );
        var shiftedSubpaths = PathObject.ResizeSubpathsToBounds( shape.Subpaths, bounds, shifted );

        if( shiftedSubpaths.Count > 0 )
          shapes.Add( new ClippingPathShape( shape.FillingRule, shiftedSubpaths ) );
      }

      // Shapes with empty bounds or no resulting subpaths are dropped; if every shape is dropped,
      // the shared Empty is returned.
      return ( shapes.Count == 0 ) ? ClippingPath.Empty : new ClippingPath( shapes );
    }

    internal static readonly ClippingPath Empty = new ClippingPath( Enumerable.Empty<ClippingPathShape>() );
  }
}
