/*
 * Check box glyph styles, with implicit values from 0 for Check through 5 for Star.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines the available check box styles, as per section 12.7.4.2, table 226,
  // in "PDF 32000-1:2008". Warning: order matters.
  public enum CheckBoxFormFieldStyle
  {
    Check,
    Circle,
    Cross,
    Diamond,
    Square,
    Star
  }
}
