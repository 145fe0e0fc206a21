/*
 * Rotation for printing in quarter turns; the implicit value times 90 gives degrees, for example
 * On270 = 3.
 */
namespace Xceed.PdfLibrary.NET
{
  // Represents the rotation of an page's content when eventually printed, in 
  // increment of 90 degrees.
  public enum Orientation
  {
    None,
    On90,
    On180,
    On270,
  }
}
