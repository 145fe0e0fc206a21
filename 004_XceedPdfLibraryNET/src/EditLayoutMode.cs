/*
 * Layout options for text editing: keep the layout, keep the bounding box width, or reflow the
 * rest of the line.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum EditLayoutMode
  {
    PreserveLayout,
    PreserveBoundingBoxWidth,
    ReflowFollowingTextOnSameLine
  }
}
