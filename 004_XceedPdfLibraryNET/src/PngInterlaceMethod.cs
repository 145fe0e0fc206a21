/*
 * Byte-sized PNG header interlace method: none, or the Adam7 passes.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PngInterlaceMethod : byte
  {
    None = 0,
    Adam7 = 1
  }
}
