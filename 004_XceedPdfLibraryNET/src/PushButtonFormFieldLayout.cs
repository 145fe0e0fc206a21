/*
 * The explicit values 0 to 6 equal the TP codes for caption and icon placement, so each member
 * converts directly to that number.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines how the Icon and Label should be combined relatively to each other.
  // See section 12.5.6.19, in "PDF 32000-1:2008".
  public enum PushButtonFormFieldLayout
  {
    LabelOnly = 0,
    IconOnly = 1,
    LabelBelowIcon = 2,
    LabelAboveIcon = 3,
    LabelRightOfIcon = 4,
    LabelLeftOfIcon = 5,
    LabelOnIcon = 6
  }
}
