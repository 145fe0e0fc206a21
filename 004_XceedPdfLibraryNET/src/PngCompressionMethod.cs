/*
 * PNG header compression method; 0 is the only defined value.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PngCompressionMethod: byte
  {
    DeflateWithSlidingWindow = 0
  }
}
