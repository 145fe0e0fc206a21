/*
 * Choices for how a TrueType font is embedded, with Auto as the zero default.
 */
namespace Xceed.PdfLibrary.NET
{
  // This is to let a user, if need be, selectively pick how a TrueType is embedded
  // in the document: as its full version or as its subset. 
  public enum FontEmbeddingMode
  {
    Auto,
    Simple,
    Full,
  }
}
