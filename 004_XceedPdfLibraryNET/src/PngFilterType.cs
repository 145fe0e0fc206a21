/*
 * Per-row PNG filter codes, each stored as the first byte of a scanline.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PngFilterType
  {
    None = 0,
    Sub = 1,
    Up = 2,
    Average = 3,
    Paeth = 4
  }
}
