/*
 * Byte-sized fill rule: None = 0, or one of the non-zero winding and even-odd rules.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum FillingRule : byte
  {
    None = 0,
    NonZeroWindingNumber = 1,
    EvenOdd = 2
  }
}
