/*
 * Presents the fonts in a document's resource repository as an enumerable collection, with lookup
 * by position or by font name. It also creates fonts for standard Type1 faces and from TrueType
 * files. Each member reads the repository again on every call, so the results follow later changes
 * to it. Fonts that this class creates are returned to the caller without being added to the
 * repository.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Indicates a collection of Fonts assigned to Elements.
  /// </summary>
  public class FontCollection : IEnumerable<Font>
  {
    /// <summary>
    /// GetFontFromFile passes this to PdfDocument.ValidateFileName along with the font path.
    /// </summary>
    internal const string TTFExtension = ".ttf";
    
    private PdfDocument m_pdfDocument;

    //Internal all FontCollections have to come from a PdfDocument.
    internal FontCollection(PdfDocument pdfDoc)
    {
      if (pdfDoc == null)
        throw new ArgumentNullException(nameof(pdfDoc));

      m_pdfDocument = pdfDoc;
    }

    /// <summary>
    /// The Number of Fonts in the collection.
    /// </summary>
    public int Count =>
      m_pdfDocument.ResourceRepository.Fonts.Count();

    public Font this[int fontId] =>
      m_pdfDocument.ResourceRepository.Fonts[fontId];

    /// <summary>
    /// Returns the first font whose Name matches exactly, comparing case and ordinal, or null when
    /// none does.
    /// </summary>
    public Font this[string fontName] => 
      m_pdfDocument.ResourceRepository.Fonts.FirstOrDefault(
                                        font => font.Name == fontName);

    /// <summary>
    /// Reuses a repository font only when both its name and its "Type1Standard" subtype match.
    /// Otherwise it returns a new font that has no object reference.
    /// </summary>
    public Font GetStandardFont(StandardFontType standardFont)
    {
      var fontName = Type1StandardFont.FontStandardNameMapping[standardFont];

      //Search Existing or create an new one.
      var font = m_pdfDocument.ResourceRepository.Fonts.FirstOrDefault(
        font2 => font2.Name == fontName &&
        font2.SubType == "Type1Standard");

      if (font != null)
        return font;

      return new Type1StandardFont(standardFont);
    }

    /// <summary>
    /// Auto gives the same result as Full, a Type0 font. Each call takes a new indirect object
    /// reference from the document, even when the same file was loaded before.
    /// </summary>
    public Font GetFontFromFile(
      string fontPath, 
      FontEmbeddingMode embeddingMode = FontEmbeddingMode.Auto)
    {
      PdfDocument.ValidateFileName(fontPath, TTFExtension);

      switch (embeddingMode)
      {
        //Simple Embedding use a TrueType font with Standard Encoding.
        case FontEmbeddingMode.Simple:
          return new TrueTypeSimpleFont(fontPath,
            m_pdfDocument.GetNewIndirectObjectReference());
        //The FullFont Embedding type uses an Type0 Font.
        case FontEmbeddingMode.Full:
        case FontEmbeddingMode.Auto:
          return new Type0Font(fontPath,
            m_pdfDocument.GetNewIndirectObjectReference());
        default:
          throw new NotSupportedException(
            "Font embedding mode is not supported.");
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through the FontCollection.
    /// </summary>
    /// <returns>An IEnumerator instance that can be used to iterate
    /// through the elements of the FontCollection.</returns>
    public IEnumerator<Font> GetEnumerator()
    {
      // The iterator is lazy: the repository is read only when enumeration starts.
      foreach (var font in m_pdfDocument.ResourceRepository.Fonts)
        yield return font;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
