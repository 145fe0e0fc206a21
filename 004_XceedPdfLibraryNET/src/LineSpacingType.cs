/*
 * Paragraph line spacing: single, one and a half, double, or a custom value.
 */
namespace Xceed.PdfLibrary.NET
{
  // Identifiers for the supported line spacing style in an editable ParagraphSegment.
  public enum LineSpacingType
  {
    Single,
    Line1_5,
    Double,
    Custom
  }
}
