/*
 * Immutable public quadratic Bezier segment with a start point, one control point and an end
 * point, all fixed at construction. PathObject reads all three for its bounds and maps each one
 * when resizing.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives


  #endregion

  public sealed class QuadraticBezierCurveSegmentObject : BezierCurveSegmentObject {
    #region Constructors: Internal

    internal QuadraticBezierCurveSegmentObject(Point startPoint, Point controlPoint, Point endPoint) {
      this.StartPoint = startPoint;
      this.ControlPoint = controlPoint;
      this.EndPoint = endPoint;
    }

    #endregion

    #region Public Members

    public Point StartPoint { get; }
    public Point ControlPoint { get; }
    public Point EndPoint { get; }

    #endregion
  }
}
