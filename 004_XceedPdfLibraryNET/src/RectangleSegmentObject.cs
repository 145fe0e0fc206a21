/*
 * Immutable public rectangle segment holding only its bounds; PathObject measures and resizes it
 * through its TopLeft and BottomRight corners.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives


  #endregion

  public sealed class RectangleSegmentObject : SegmentObject {
    #region Constructors: Internal

    internal RectangleSegmentObject(Rectangle bounds) {
      this.Bounds = bounds;
    }

    #endregion

    #region Public Members

    public Rectangle Bounds { get; }

    #endregion
  }
}
