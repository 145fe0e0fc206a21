/*
 * Represents one drawable path, made of its pen, brush, filling rule, clipping path and an
 * immutable list of subpaths. Bounds is recomputed on each read from every point of every segment,
 * Bezier control points included. Setting Bounds rebuilds all subpaths by mapping each point
 * linearly from the old box to the new one. The Pen, Brush, FillingRule and Bounds setters and a
 * successful clip in RemoveContent raise a dirty flag, which IsDirty reports and SetIsDirty can
 * clear. RemoveContent compares the stroke-inflated bounds with a removal area and reports whether
 * the caller should drop the path, narrow its clipping path, or leave it alone.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;

  #endregion

  public sealed class PathObject : IGraphicsObject, IContentItem {
    #region Constructors: Internal

    /// <summary>
    /// Only subpaths is required; pen and brush may be null, and RemoveContent treats a null pen as
    /// no stroke. A null clipping path becomes ClippingPath.Empty, so RemoveContent can call
    /// WithoutArea on it without a null check.
    /// </summary>
    internal PathObject(Pen pen, Brush brush, FillingRule fillingRule, MarkedContentScope markedContentScope, ClippingPath clippingPath, ReadOnlyCollection<SubpathObject> subpaths) {
      if (subpaths == null) {
        throw new ArgumentNullException("subpaths");
      }

      m_pen = pen;
      m_brush = brush;
      m_fillingRule = fillingRule;
      this.MarkedContentScope = markedContentScope;
      this.ClippingPath = clippingPath ?? ClippingPath.Empty;
      m_subpaths = subpaths;
    }

    #endregion

    #region Public Members

    public Rectangle Bounds {
      get {
        // No cached value: each read walks every point of every segment.
        return GetBounds(m_subpaths);
      }
      // An empty target throws, and so does a path with no points, because there is no box to map
      // from. Setting the current bounds again returns early without marking the path dirty.
      // Example: current (0,0,10,10) set to (0,0,20,10) doubles every X coordinate and leaves Y
      // unchanged.
      set {
        if (value.IsEmpty) {
          throw new ArgumentException("The bounds cannot be empty.", "value");
        }

        Rectangle currentBounds = this.Bounds;

        if (currentBounds.IsEmpty) {
          throw new InvalidOperationException("The path does not contain any segment.");
        }

        if (currentBounds == value) {
          return;
        }

        // The collection is replaced rather than edited, so any Subpaths reference taken before
        // this call still holds the old geometry.
        m_subpaths = ResizeSubpathsToBounds(m_subpaths, currentBounds, value);
        this.SetIsDirty(true);
      }
    }

    public Brush Brush {
      get {
        return m_brush;
      }
      set {
        if (m_brush == value) {
          return;
        }

        m_brush = value;
        this.SetIsDirty(true);
      }
    }

    public FillingRule FillingRule {
      get {
        return m_fillingRule;
      }
      set {
        if (m_fillingRule == value) {
          return;
        }

        m_fillingRule = value;
        this.SetIsDirty(true);
      }
    }

    public Pen Pen {
      get {
        return m_pen;
      }
      set {
        if (m_pen == value) {
          return;
        }

        m_pen = value;
        this.SetIsDirty(true);
      }
    }

    /// <summary>
    /// Returns whatever collection is current; it changes identity each time Bounds is resized.
    /// </summary>
    public ReadOnlyCollection<SubpathObject> Subpaths {
      get {
        return m_subpaths;
      }
    }

    #endregion

    #region Internal Members

    /// <summary>
    /// The setter is private and only RemoveContent assigns it after construction.
    /// </summary>
    internal ClippingPath ClippingPath { get; private set; }
    internal MarkedContentScope MarkedContentScope { get; }

    /// <summary>
    /// Builds a fresh SubpathObject and fresh segments for each input, keeping IsClosed and segment
    /// order. An unknown segment type makes ResizeSegmentToBounds throw NotSupportedException.
    /// Points land inside newBounds only when currentBounds is the box GetBounds computed for these
    /// same subpaths.
    /// </summary>
    internal static ReadOnlyCollection<SubpathObject> ResizeSubpathsToBounds(ReadOnlyCollection<SubpathObject> subpaths, Rectangle currentBounds, Rectangle newBounds) {
      if (subpaths == null) {
        throw new ArgumentNullException("subpaths");
      }

      List<SubpathObject> newSubpaths = new List<SubpathObject>(subpaths.Count);

      foreach (SubpathObject subpath in subpaths) {
        List<SegmentObject> newSegments = new List<SegmentObject>(subpath.Segments.Count);

        foreach (SegmentObject segment in subpath.Segments) {
          newSegments.Add(ResizeSegmentToBounds(segment, currentBounds, newBounds));
        }

        newSubpaths.Add(new SubpathObject(subpath.IsClosed, new ReadOnlyCollection<SegmentObject>(newSegments)));
      }

      return new ReadOnlyCollection<SubpathObject>(newSubpaths);
    }

    internal bool IsDirty() {
      return m_isDirty;
    }

    /// <summary>
    /// Returns true when the path was clipped or must be removed; removePath is true only in the
    /// second case, and the caller is expected to do the actual removal.
    /// </summary>
    internal bool RemoveContent(Rectangle area, Page page, PartialElementHandling partialElementHandling, out bool removePath) {
      if (page == null) {
        throw new ArgumentNullException("page");
      }

      removePath = false;

      // A degenerate area, with zero or negative width or height, removes nothing.
      if (area.IsEmpty || area.Width <= 0 || area.Height <= 0) {
        return false;
      }

      // With no pen, the path is left untouched when there is no brush or when FillingRule is
      // None.
      if (this.Pen == null) {
        if (this.Brush == null || this.FillingRule == FillingRule.None) {
          return false;
        }
      }

      // A path with no points has nothing to compare against the area.
      Rectangle bounds = this.Bounds;

      if (bounds.IsEmpty) {
        return false;
      }

      // Each side grows by thickness times miter limit, so stroke ink outside the raw geometry
      // still counts. Example: thickness 2 and miter limit 10 inflate each side by 20. A thickness
      // of 0 or less keeps the raw bounds.
      if (this.Pen != null) {
        double thickness = this.Pen.Thickness;

        if (thickness > 0) {
          double delta = thickness * this.Pen.MiterLimit;

          bounds = bounds.Inflate(delta, delta, delta, delta);
        }
      }

      ContentRemovalAction action = Page.GetContentRemovalAction(bounds, area, partialElementHandling, true);

      if (action == ContentRemovalAction.None) {
        return false;
      }

      // On full removal the path object itself is neither changed nor marked dirty.
      if (action == ContentRemovalAction.Remove) {
        removePath = true;
        return true;
      }

      // For any other action the area is cut out of the clipping path, using the page's MediaBox.
      bool hasChanged;
      ClippingPath newClippingPath = this.ClippingPath.WithoutArea(page.MediaBox, area, out hasChanged);

      // If WithoutArea gives back a clipping path equal to the current one, nothing changed, so
      // the method returns false and the dirty flag stays as it was.
      if (newClippingPath == this.ClippingPath) {
        return false;
      }

      this.ClippingPath = newClippingPath;
      this.SetIsDirty(true);

      return true;
    }

    internal void SetIsDirty(bool isDirty) {
      m_isDirty = isDirty;
    }

    #endregion

    #region Non-Public Members

    /// <summary>
    /// Returns the axis-aligned box of all points. Because control points are included, the box can
    /// be larger than the drawn curve. The first point seeds both the minimum and the maximum, so
    /// the starting zeros never count. Example: points (2,5) and (8,1) give Rectangle(2,1,6,4).
    /// With no subpaths, or only subpaths without segments, it returns Rectangle.Empty.
    /// </summary>
    private static Rectangle GetBounds(ReadOnlyCollection<SubpathObject> subpaths) {
      if (subpaths == null) {
        throw new ArgumentNullException("subpaths");
      }

      bool atLeastOnePoint = false;
      double minX = 0;
      double minY = 0;
      double maxX = 0;
      double maxY = 0;

      foreach (SubpathObject subpath in subpaths) {
        foreach (SegmentObject segment in subpath.Segments) {
          foreach (Point point in GetPoints(segment)) {
            if (!atLeastOnePoint) {
              maxX = minX = point.X;
              maxY = minY = point.Y;
              atLeastOnePoint = true;
              continue;
            }

            minX = Math.Min(minX, point.X);
            minY = Math.Min(minY, point.Y);
            maxX = Math.Max(maxX, point.X);
            maxY = Math.Max(maxY, point.Y);
          }
        }
      }

      if (!atLeastOnePoint) {
        return Rectangle.Empty;
      }

      return new Rectangle(minX, minY, maxX - minX, maxY - minY);
    }

    /// <summary>
    /// This is an iterator, so the null check and the NotSupportedException for an unknown type run
    /// only when enumeration starts. A rectangle contributes only its TopLeft and BottomRight
    /// corners, while a quad contributes all four corners.
    /// </summary>
    private static IEnumerable<Point> GetPoints(SegmentObject segment) {
      if (segment == null) {
        throw new ArgumentNullException("segment");
      }

      LineSegmentObject lineSegment = segment as LineSegmentObject;

      if (lineSegment != null) {
        yield return lineSegment.From;
        yield return lineSegment.To;
        yield break;
      }

      RectangleSegmentObject rectangleSegment = segment as RectangleSegmentObject;

      if (rectangleSegment != null) {
        yield return rectangleSegment.Bounds.TopLeft;
        yield return rectangleSegment.Bounds.BottomRight;
        yield break;
      }

      CubicBezierCurveSegmentObject cubicBezierCurveSegment = segment as CubicBezierCurveSegmentObject;

      if (cubicBezierCurveSegment != null) {
        yield return cubicBezierCurveSegment.StartPoint;
        yield return cubicBezierCurveSegment.ControlPoint1;
        yield return cubicBezierCurveSegment.ControlPoint2;
        yield return cubicBezierCurveSegment.EndPoint;
        yield break;
      }

      QuadraticBezierCurveSegmentObject quadraticBezierCurveSegment = segment as QuadraticBezierCurveSegmentObject;

      if (quadraticBezierCurveSegment != null) {
        yield return quadraticBezierCurveSegment.StartPoint;
        yield return quadraticBezierCurveSegment.ControlPoint;
        yield return quadraticBezierCurveSegment.EndPoint;
        yield break;
      }

      QuadraticSegmentObject quadraticSegment = segment as QuadraticSegmentObject;

      if (quadraticSegment != null) {
        yield return quadraticSegment.TopLeft;
        yield return quadraticSegment.TopRight;
        yield return quadraticSegment.BottomRight;
        yield return quadraticSegment.BottomLeft;
        yield break;
      }

      throw new NotSupportedException("Unexpected segment type.");
    }

    /// <summary>
    /// Mirrors GetPoints type by type and maps every stored point to build a new segment of the
    /// same kind.
    /// </summary>
    private static SegmentObject ResizeSegmentToBounds(SegmentObject segment, Rectangle currentBounds, Rectangle newBounds) {
      if (segment == null) {
        throw new ArgumentNullException("segment");
      }

      LineSegmentObject lineSegment = segment as LineSegmentObject;

      if (lineSegment != null) {
        return new LineSegmentObject(ResizePointToBounds(lineSegment.From, currentBounds, newBounds), ResizePointToBounds(lineSegment.To, currentBounds, newBounds));
      }

      RectangleSegmentObject rectangleSegment = segment as RectangleSegmentObject;

      if (rectangleSegment != null) {
        return new RectangleSegmentObject(new Rectangle(ResizePointToBounds(rectangleSegment.Bounds.TopLeft, currentBounds, newBounds), ResizePointToBounds(rectangleSegment.Bounds.BottomRight, currentBounds, newBounds)));
      }

      CubicBezierCurveSegmentObject cubicBezierCurveSegment = segment as CubicBezierCurveSegmentObject;

      if (cubicBezierCurveSegment != null) {
        return new CubicBezierCurveSegmentObject(ResizePointToBounds(cubicBezierCurveSegment.StartPoint, currentBounds, newBounds), ResizePointToBounds(cubicBezierCurveSegment.ControlPoint1, currentBounds, newBounds), ResizePointToBounds(cubicBezierCurveSegment.ControlPoint2, currentBounds, newBounds), ResizePointToBounds(cubicBezierCurveSegment.EndPoint, currentBounds, newBounds));
      }

      QuadraticBezierCurveSegmentObject quadraticBezierCurveSegment = segment as QuadraticBezierCurveSegmentObject;

      if (quadraticBezierCurveSegment != null) {
        return new QuadraticBezierCurveSegmentObject(ResizePointToBounds(quadraticBezierCurveSegment.StartPoint, currentBounds, newBounds), ResizePointToBounds(quadraticBezierCurveSegment.ControlPoint, currentBounds, newBounds), ResizePointToBounds(quadraticBezierCurveSegment.EndPoint, currentBounds, newBounds));
      }

      QuadraticSegmentObject quadraticSegment = segment as QuadraticSegmentObject;

      if (quadraticSegment != null) {
        Point topLeft = ResizePointToBounds(quadraticSegment.TopLeft, currentBounds, newBounds);
        Point topRight = ResizePointToBounds(quadraticSegment.TopRight, currentBounds, newBounds);
        Point bottomRight = ResizePointToBounds(quadraticSegment.BottomRight, currentBounds, newBounds);
        Point bottomLeft = ResizePointToBounds(quadraticSegment.BottomLeft, currentBounds, newBounds);

        // The quad's bounds are rebuilt from the mapped top-left and bottom-right corners, not
        // mapped from its old Bounds.
        return new QuadraticSegmentObject(topLeft, topRight, bottomRight, bottomLeft, new Rectangle(topLeft, bottomRight));
      }

      throw new NotSupportedException("Unexpected segment type.");
    }

    /// <summary>
    /// Maps each axis linearly. Example: old left 0 and width 10, new left 100 and width 50; x = 4
    /// becomes 100 + 0.4 × 50 = 120.
    /// </summary>
    private static Point ResizePointToBounds(Point point, Rectangle currentBounds, Rectangle newBounds) {
      double x;

      // A zero-width source, such as a vertical line, would divide by zero, so every X goes to the
      // horizontal centre of the new box instead; Y is handled the same way below.
      if (currentBounds.Width == 0) {
        x = newBounds.Left + (newBounds.Width / 2);
      } else {
        x = newBounds.Left + (((point.X - currentBounds.Left) / currentBounds.Width) * newBounds.Width);
      }

      double y;

      if (currentBounds.Height == 0) {
        y = newBounds.Top + (newBounds.Height / 2);
      } else {
        y = newBounds.Top + (((point.Y - currentBounds.Top) / currentBounds.Height) * newBounds.Height);
      }

      return new Point(x, y);
    }

    #endregion

    #region Private Members

    private Pen m_pen;
    private Brush m_brush;
    private FillingRule m_fillingRule;
    /// <summary>
    /// The field is replaced whole by the Bounds setter and never edited in place.
    /// </summary>
    private ReadOnlyCollection<SubpathObject> m_subpaths;
    /// <summary>
    /// Starts false; only the setters, RemoveContent and SetIsDirty change it.
    /// </summary>
    private bool m_isDirty;

    #endregion

    #region IGraphicsObject Members

    /// <summary>
    /// The interface reads the same value as the internal property; callers through the interface
    /// cannot set it.
    /// </summary>
    ClippingPath IGraphicsObject.ClippingPath {
      get {
        return this.ClippingPath;
      }
    }

    #endregion

    #region IContentItem Members

    MarkedContentScope IContentItem.MarkedContentScope {
      get {
        return this.MarkedContentScope;
      }
    }

    #endregion
  }
}
