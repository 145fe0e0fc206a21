/*
 * Font style bits with values 1 through 64, matching bits 0 to 6 of the TrueType head table
 * macStyle field.
 */
namespace Xceed.PdfLibrary.NET
{
  // Represents optional flags in a FontDescriptor.
  enum MacStyle
  {
    None = 0,
    Bold = 1,
    Italic = 1 << 1,
    Underline = 1 << 2,
    Outline = 1 << 3,
    Shadow = 1 << 4,
    Condensed = 1 << 5,
    Extended = 1 << 6,
  }
}
