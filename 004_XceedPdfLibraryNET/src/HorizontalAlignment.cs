/*
 * The implicit values 0, 1 and 2 line up with the quadding codes for left, centered and right.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines how the text in a FormField should be aligned horizontally. See section 12.7.4.3, 
  // table 233, page 494, in "PDF 32000-1:2008".
  public enum HorizontalAlignment
  {
    Left,
    Centered,
    Right
  }
}
