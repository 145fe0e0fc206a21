/*
 * Immutable builder for subpaths: every drawing call returns a new Subpath and leaves the receiver
 * unchanged. StartAt gives a StartSubpath with no segment. LineTo or BezierCurveTo turns it into
 * an OpenedSubpath holding the newest segment, which links back to the earlier ones. Close yields
 * a ClosedSubpath that refuses further drawing. Rectangle and Quad build closed subpaths directly
 * from a single standalone segment. Since earlier instances never change, one subpath can branch
 * into several different continuations.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System;

  #endregion

  public abstract class Subpath {
    #region Constructors: Non-Public

    private protected Subpath() {
    }

    #endregion

    #region Internal Properties

    internal abstract bool IsClosed { get; }
    internal abstract Segment CurrentSegment { get; }
    /// <summary>
    /// True for a StartSubpath, and for a ClosedSubpath made by closing one, because that closed
    /// subpath carries a null segment.
    /// </summary>
    internal bool IsEmpty { get { return (this.CurrentSegment == null); } }
    internal abstract Point StartPoint { get; }

    #endregion

    #region Public Methods: Static

    public static Subpath StartAt(Point location) {
      return new StartSubpath(location);
    }

    /// <summary>
    /// Closed at once, with the rectangle's top-left as its start point.
    /// </summary>
    public static Subpath Rectangle(Rectangle bounds) {
      return new ClosedSubpath(new Segment.RectangleSegment(bounds), bounds.TopLeft);
    }

    #endregion

    #region Public Methods: Instance

    public abstract Subpath LineTo(Point to);
    public abstract Subpath BezierCurveTo(Point controlPoint1, Point controlPoint2, Point endPoint);
    public abstract Subpath BezierCurveTo(Point controlPoint, Point endPoint);
    public abstract Subpath Close();

    #endregion

    #region Internal Methods: Static

    /// <summary>
    /// The start point is the bounds' top-left, not the topLeft argument.
    /// </summary>
    internal static Subpath Quad(Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, Rectangle bounds) {
      return new ClosedSubpath(new Segment.QuadraticSegment(topLeft, topRight, bottomRight, bottomLeft, bounds), bounds.TopLeft);
    }

    #endregion

    #region OpenedSubpath Class

    /// <summary>
    /// The constructor requires a segment; the empty, not-yet-drawn state belongs to StartSubpath.
    /// </summary>
    internal class OpenedSubpath : Subpath {
      #region Constructors: Internal

      internal OpenedSubpath(Segment segment, Point startPoint) {
        if (segment == null) {
          throw new ArgumentNullException("segment");
        }

        this.CurrentSegment = segment;
        this.StartPoint = startPoint;
      }

      #endregion

      #region Internal Members: Instance

      internal override bool IsClosed { get { return false; } }
      internal override Segment CurrentSegment { get; }
      internal override Point StartPoint { get; }

      #endregion

      #region Public Members: Instance

      public override Subpath LineTo(Point to) {
        // The new segment starts at the current segment's end and links back to it. StartPoint is
        // carried over unchanged so that Close can keep it.
        return new OpenedSubpath(new Segment.LineSegment(this.CurrentSegment.CurrentPoint, to, this.CurrentSegment), this.StartPoint);
      }

      public override Subpath BezierCurveTo(Point controlPoint1, Point controlPoint2, Point endPoint) {
        return new OpenedSubpath(new Segment.CubicBezierCurveSegment(this.CurrentSegment.CurrentPoint, controlPoint1, controlPoint2, endPoint, this.CurrentSegment), this.StartPoint);
      }

      public override Subpath BezierCurveTo(Point controlPoint, Point endPoint) {
        return new OpenedSubpath(new Segment.QuadraticBezierCurveSegment(this.CurrentSegment.CurrentPoint, controlPoint, endPoint, this.CurrentSegment), this.StartPoint);
      }

      /// <summary>
      /// Keeps the same segment chain and adds no closing line; closure is recorded only through
      /// IsClosed.
      /// </summary>
      public override Subpath Close() {
        return new ClosedSubpath(this.CurrentSegment, this.StartPoint);
      }

      #endregion
    }

    #endregion

    #region ClosedSubpath Class

    internal sealed class ClosedSubpath : Subpath {
      #region Constructors: Internal

      /// <summary>
      /// No null check, so that closing an empty StartSubpath works.
      /// </summary>
      internal ClosedSubpath(Segment segment, Point startPoint) {
        this.CurrentSegment = segment;
        this.StartPoint = startPoint;
      }

      #endregion

      #region Internal Members: Instance

      internal override bool IsClosed { get { return true; } }
      internal override Segment CurrentSegment { get; }
      internal override Point StartPoint { get; }

      #endregion

      #region Public Members: Instance

      /// <summary>
      /// Every drawing call on a closed subpath throws InvalidOperationException.
      /// </summary>
      public override Subpath LineTo(Point to) {
        return this.ThrowSubpathIsClosed();
      }

      public override Subpath BezierCurveTo(Point controlPoint1, Point controlPoint2, Point endPoint) {
        return this.ThrowSubpathIsClosed();
      }

      public override Subpath BezierCurveTo(Point controlPoint, Point endPoint) {
        return this.ThrowSubpathIsClosed();
      }

      /// <summary>
      /// Closing again returns the same instance.
      /// </summary>
      public override Subpath Close() {
        return this;
      }

      #endregion

      #region Non-Public Members: Instance

      /// <summary>
      /// The Subpath return type lets callers write "return ThrowSubpathIsClosed()", although the
      /// method always throws.
      /// </summary>
      private Subpath ThrowSubpathIsClosed() {
        throw new InvalidOperationException("The subpath is closed.");
      }

      #endregion
    }

    #endregion

    #region StartSubpath Class

    internal sealed class StartSubpath : Subpath {
      #region Constructors: Internal

      internal StartSubpath(Point startAt) {
        this.StartPoint = startAt;
      }

      #endregion

      #region Internal Members: Instance

      internal override bool IsClosed { get { return false; } }
      /// <summary>
      /// Always null: nothing has been drawn yet.
      /// </summary>
      internal override Segment CurrentSegment { get { return null; } }
      internal override Point StartPoint { get; }

      #endregion

      #region Public Members: Instance

      public override Subpath LineTo(Point to) {
        // The first segment starts at StartPoint and has no previous segment, because
        // CurrentSegment is null here.
        return new OpenedSubpath(new Segment.LineSegment(this.StartPoint, to, this.CurrentSegment), this.StartPoint);
      }

      public override Subpath BezierCurveTo(Point controlPoint1, Point controlPoint2, Point endPoint) {
        return new OpenedSubpath(new Segment.CubicBezierCurveSegment(this.StartPoint, controlPoint1, controlPoint2, endPoint, this.CurrentSegment), this.StartPoint);
      }

      public override Subpath BezierCurveTo(Point controlPoint, Point endPoint) {
        return new OpenedSubpath(new Segment.QuadraticBezierCurveSegment(this.StartPoint, controlPoint, endPoint, this.CurrentSegment), this.StartPoint);
      }

      /// <summary>
      /// Produces a closed subpath with no segments.
      /// </summary>
      public override Subpath Close() {
        return new ClosedSubpath(this.CurrentSegment, this.StartPoint);
      }

      #endregion
    }

    #endregion
  }
}
