/*
 * Byte-sized JPEG color kinds, with explicit values 0 for CMYK, 1 for Gray and 2 for RGB.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum JpegColorType : byte
  {
    CMYK = 0,
    Gray = 1,
    RGB = 2
  }
}
