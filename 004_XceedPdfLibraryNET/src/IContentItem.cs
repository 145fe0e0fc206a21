/*
 * Base contract for content items: each exposes the marked-content scope it belongs to.
 */
namespace Xceed.PdfLibrary.NET
{
  // An abstract model describing a content element.
  internal interface IContentItem
  {
    MarkedContentScope MarkedContentScope { get; }
  }
}
