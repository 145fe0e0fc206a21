/*
 * Collects the images, paths and text objects found while content is processed. Only text objects
 * can afterwards be replaced, removed or tested for membership, and RemoveTextObject returns as a
 * bool whether one was removed.
 */
namespace Xceed.PdfLibrary.NET
{
  // Provides the ability to accumulate graphic objects during processing.
  internal interface IGraphicsObjectAccumulator
  {
    void AddImage( Image image );
    void AddPathObject( PathObject pathObject );
    void AddTextObject( TextObject textObject );
    void ReplaceTextObject( TextObject oldTextObject, TextObject newTextObject );
    bool RemoveTextObject( TextObject textObject );
    bool ContainsTextObject( TextObject textObject );
  }
}
