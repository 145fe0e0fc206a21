/*
 * Resolves a color space resource name within a context object; TryGetColorSpace returns its
 * success as a bool.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IColorSpaceProvider
  {
    ColorSpace GetColorSpace( string mappingName, IndirectObjectReference context );
    bool TryGetColorSpace( string mappingName, IndirectObjectReference context, out ColorSpace colorSpace );
  }
}
