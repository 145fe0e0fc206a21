/*
 * Byte-sized JPEG 2000 color kinds, with Unknown last at value 4.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum Jpeg2000ColorType : byte
  {
    Gray,
    RGB,
    YCbCr,
    CMYK,
    Unknown
  }
}
