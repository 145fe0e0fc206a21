/*
 * Drawable content item, which adds the clipping path in force for it.
 */
namespace Xceed.PdfLibrary.NET
{
  // An abstract model describing an element that is drawable - as opposed to a marked content scope.
  internal interface IGraphicsObject : IContentItem
  {
    ClippingPath ClippingPath { get; }
  }
}
