/*
 * When an icon is scaled to fit its field, in the same order as the A, B, S and N codes.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines the scale behavior between an icon added to a PDF and the field drawn. See section
  // 12.5.6.19, table 8.20, in "PDF 32000-1:2008".
  public enum IconScaleBehavior
  {
    Always,
    IconTooBig,
    IconTooSmall,
    Never
  }
}
