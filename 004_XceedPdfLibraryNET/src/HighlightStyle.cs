/*
 * Form field highlight modes, in the same order as the N, I, O and P codes.
 */
namespace Xceed.PdfLibrary.NET
{
  // See "PDF Reference, fifth edition", section 8.6.3.
  public enum HighlightStyle
  {
    None,
    Invert,
    Outline,
    Push
  }
}
