/*
 * Immutable public four-corner segment, the public face of Segment.QuadraticSegment; its bounds
 * are given separately, not computed from the corners.
 */
namespace Xceed.PdfLibrary.NET {
  public sealed class QuadraticSegmentObject : SegmentObject {
    internal QuadraticSegmentObject(Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, Rectangle bounds) {
      this.TopLeft = topLeft;
      this.TopRight = topRight;
      this.BottomRight = bottomRight;
      this.BottomLeft = bottomLeft;
      this.Bounds = bounds;
    }

    public Rectangle Bounds { get; }
    public Point BottomLeft { get; }
    public Point BottomRight { get; }
    public Point TopLeft { get; }
    public Point TopRight { get; }
  }
}
