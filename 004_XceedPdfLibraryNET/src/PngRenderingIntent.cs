/*
 * Rendering intent codes 0 to 3 from the PNG sRGB chunk.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PngRenderingIntent
  {
    Perceptual = 0,
    Relative = 1,
    Saturation = 2,
    Absolute = 3
  }
}
