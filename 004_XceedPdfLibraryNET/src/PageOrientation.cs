/*
 * Byte-sized page orientation: Portrait is 0 and Landscape is 1.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines the orientation of a Page object.
  public enum PageOrientation : byte
  {
    Portrait,
    Landscape
  }
}
