/*
 * Immutable path segments: a cubic Bézier given by start, two control and end points, and a
 * straight line between two points.
 */
namespace Xceed.PdfLibrary.NET
{
    public abstract class BezierCurveSegmentObject : SegmentObject
    {
        /// <summary>
        /// Private protected, so only types in this assembly can derive from it.
        /// </summary>
        private protected BezierCurveSegmentObject()
        {
        }
    }

    public sealed class CubicBezierCurveSegmentObject : BezierCurveSegmentObject
    {
        /// <summary>
        /// Internal, so callers read segments but cannot create them.
        /// </summary>
        internal CubicBezierCurveSegmentObject(
            Point startPoint,
            Point controlPoint1,
            Point controlPoint2,
            Point endPoint )
        {
            StartPoint = startPoint;
            ControlPoint1 = controlPoint1;
            ControlPoint2 = controlPoint2;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; }

        public Point ControlPoint1 { get; }

        public Point ControlPoint2 { get; }

        public Point EndPoint { get; }
    }

    public sealed class LineSegmentObject : SegmentObject
    {
        internal LineSegmentObject( Point from, Point to )
        {
            From = from;
            To = to;
        }

        public Point From { get; }

        public Point To { get; }
    }
}
