/*
 * Paragraph alignment for editable text, adding Justify to left, center and right.
 */
namespace Xceed.PdfLibrary.NET
{
  // Identifiers for the supported alignment style in an editable ParagraphSegment.
  public enum ParagraphHorizontalAlignment
  {
    Left,
    Center,
    Right,
    Justify
  }
}
