/*
 * PNG header filter method; value 0 selects the five per-row filter types.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PngFilterMethod
  {
    Adaptive = 0
  }
}
