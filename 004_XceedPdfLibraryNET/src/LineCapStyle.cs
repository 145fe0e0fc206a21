/*
 * The implicit values 0, 1 and 2 equal the cap codes taken by the J operator.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum LineCapStyle
  {
    Butt,
    Round,
    ProjectingSquare
  }
}
