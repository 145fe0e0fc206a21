/*
 * The combined resource contracts, written from their callers. IResourceProvider gathers the
 * lookups content-stream processing needs (colour spaces, fonts, XObjects, ExtGStates and
 * marked-content properties), as ResourceRepository implements them. IResourceCreator gathers
 * what drawing on a page adds to it (fonts and images), as Page implements them.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IResourceProvider : IColorSpaceProvider, IFontProvider, IXObjectProvider, IExternalGraphicsStateProvider, IMarkedContentPropertiesProvider
  {
  }

  internal interface IResourceCreator : IFontCreator, IXObjectCreator
  {
  }
}
