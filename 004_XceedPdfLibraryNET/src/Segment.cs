/*
 * Internal segments produced by the Subpath builders. Each one may link to the segment before it,
 * so a subpath holds only its newest segment and reaches the earlier ones by walking Previous.
 * CurrentPoint is where the next segment starts. Line and Bezier segments end at their last point.
 * Rectangle and quad segments always begin a chain with no predecessor and report the top-left of
 * their bounds.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives


  #endregion

  internal abstract class Segment {
    #region Non-Public Constructors

    /// <summary>
    /// Private protected, so only nested classes and derived classes in this assembly can create
    /// segments.
    /// </summary>
    private protected Segment(Segment previous) {
      this.Previous = previous;
    }

    #endregion

    #region Internal Properties

    internal abstract Point CurrentPoint { get; }
    /// <summary>
    /// Null for the first segment of a chain.
    /// </summary>
    internal Segment Previous { get; }

    #endregion

    #region LineSegment Class

    internal sealed class LineSegment : Segment {
      #region Constructors: Internal

      internal LineSegment(Point from, Point to, Segment previous)
        : base(previous) {
        this.From = from;
        this.To = to;
      }

      #endregion

      #region Internal Members

      internal Point From { get; }
      internal Point To { get; }
      /// <summary>
      /// The next LineTo or BezierCurveTo starts from here.
      /// </summary>
      internal override Point CurrentPoint { get { return this.To; } }

      #endregion
    }

    #endregion

    #region RectangleSegment Class

    internal sealed class RectangleSegment : Segment {
      #region Constructors: Internal

      /// <summary>
      /// Always starts a chain of its own, with no previous segment.
      /// </summary>
      internal RectangleSegment(Rectangle bounds)
        : base(null) {
        this.Bounds = bounds;
      }

      #endregion

      #region Internal Members

      internal Rectangle Bounds { get; }
      internal override Point CurrentPoint { get { return this.Bounds.TopLeft; } }

      #endregion
    }

    #endregion

    #region QuadraticSegment Class

    internal sealed class QuadraticSegment : Segment {
      #region Constructors: Internal

      /// <summary>
      /// The bounds are passed in separately, not computed from the four corners.
      /// </summary>
      internal QuadraticSegment(Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, Rectangle bounds)
        : base(null) {
        this.TopLeft = topLeft;
        this.TopRight = topRight;
        this.BottomLeft = bottomLeft;
        this.BottomRight = bottomRight;
        this.Bounds = bounds;
      }

      #endregion

      #region Internal Members

      internal Rectangle Bounds { get; }
      internal Point BottomLeft { get; }
      internal Point BottomRight { get; }
      internal Point TopLeft { get; }
      internal Point TopRight { get; }
      /// <summary>
      /// Comes from Bounds, not from the TopLeft corner property; the two differ when the corners
      /// do not sit on the box's top-left.
      /// </summary>
      internal override Point CurrentPoint { get { return this.Bounds.TopLeft; } }

      #endregion
    }

    #endregion

    #region CubicBezierCurveSegment Class

    internal sealed class CubicBezierCurveSegment : Segment {
      #region Constructors: Internal

      internal CubicBezierCurveSegment(Point startPoint, Point controlPoint1, Point controlPoint2, Point endPoint, Segment previous)
        : base(previous) {
        this.StartPoint = startPoint;
        this.ControlPoint1 = controlPoint1;
        this.ControlPoint2 = controlPoint2;
        this.EndPoint = endPoint;
      }

      #endregion

      #region Internal Members

      internal Point StartPoint { get; }
      internal Point ControlPoint1 { get; }
      internal Point ControlPoint2 { get; }
      internal Point EndPoint { get; }
      /// <summary>
      /// The end point becomes the start of the next segment.
      /// </summary>
      internal override Point CurrentPoint { get { return this.EndPoint; } }

      #endregion
    }

    #endregion

    #region QuadraticBezierCurveSegment Class

    internal sealed class QuadraticBezierCurveSegment : Segment {
      #region Constructors: Internal

      internal QuadraticBezierCurveSegment(Point startPoint, Point controlPoint, Point endPoint, Segment previous)
        : base(previous) {
        this.StartPoint = startPoint;
        this.ControlPoint = controlPoint;
        this.EndPoint = endPoint;
      }

      #endregion

      #region Internal Members

      internal Point StartPoint { get; }
      internal Point ControlPoint { get; }
      internal Point EndPoint { get; }
      /// <summary>
      /// Like the cubic case, the chain continues from the end point.
      /// </summary>
      internal override Point CurrentPoint { get { return this.EndPoint; } }

      #endregion
    }

    #endregion
  }
}
