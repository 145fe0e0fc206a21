/*
 * Page numbering styles: digits, upper or lower Roman numerals, or upper or lower letters.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum PageNumberStyle
  {
    Numeric,
    UpperRoman,
    LowerRoman,
    UpperLatin,
    LowerLatin
  }
}
