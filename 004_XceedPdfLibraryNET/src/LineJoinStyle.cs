/*
 * The implicit values 0, 1 and 2 equal the join codes taken by the j operator.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum LineJoinStyle
  {
    Miter,
    Round,
    Bevel
  }
}
