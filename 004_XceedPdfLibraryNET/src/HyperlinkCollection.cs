/*
 * Presents every hyperlink of a document as one list, built lazily from the pages' own
 * collections. The flat list is only a cache: it is filled on first use from each page in page
 * order. Page collections call Invalidate after each add, remove or clear, so the next access
 * rebuilds the cache. Removal and clearing are forwarded to the pages, which own the hyperlinks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a collection of <see cref="Hyperlink"/>.
  /// </summary>
  public class HyperlinkCollection : IEnumerable<Hyperlink>
  {
    #region Private Fields

    // The pdf document
    private PdfDocument m_pdfDoc;

    // The hyperlink collection.
    // All the hyperlinks in the PDF.
    private List<Hyperlink> m_hyperlinks;

    #endregion

    #region Constructors

    /// <summary>
    /// Hide implicit public constructor.
    /// </summary>
    internal HyperlinkCollection( PdfDocument pdfDoc )
    {
      if (pdfDoc == null)
      {
        throw new ArgumentNullException( "pdfDoc" );
      }

      m_pdfDoc = pdfDoc;
    }
    #endregion //Constructors

    #region Public Properties
    /// <summary>
    /// Gets the number of hyperlinks in the document.
    /// </summary>
    public int Count
    {
      get
      {
        // Rebuilds the cache if a page change or Clear has invalidated it.
        if( m_hyperlinks == null )
          InitHyperlinks();

        return m_hyperlinks.Count;
      }
    }

    /// <summary>
    /// Gets the hyperlink at the given index.
    /// </summary>
    public Hyperlink this[ int index ]
    {
      get
      {
        if( m_hyperlinks == null )
          InitHyperlinks();

        if( index < 0 )
        {
          throw new ArgumentOutOfRangeException(
            string.Format( "You are trying to get hyperlink index {0}. The index must be >= 0.", index ) );
        }

        if( index >= m_hyperlinks.Count )
        {
          throw new ArgumentOutOfRangeException( string.Format( "You are trying to get hyperlink index {0} from an HyperlinkCollection containing {1} hyperlinks.", index, m_hyperlinks.Count ) );
        }

        return m_hyperlinks[ index ];
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Removes the specified hyperlink from the document.
    /// </summary>
    /// <param name="hyperlink">The hyperlink.</param>
    /// <returns>true if the input <see cref="Hyperlink"/> was successfully contained in the document, or false.</returns>
    public bool Remove( Hyperlink hyperlink )
    {
      if( hyperlink == null || hyperlink.Page == null )
        return false;

      // Removal goes through the owning page, so the page records the removed annotation and
      // invalidates this cache. A hyperlink with no page, one never added, returns false.
      return hyperlink.Page.Hyperlinks.Remove( hyperlink );
    }

    /// <summary>
    /// Removes all hyperlinks from the document.
    /// </summary>
    public void Clear()
    {
      // A page's Clear returns early when it has no hyperlinks, without invalidating anything. The
      // call after the loop makes sure the cache is dropped in every case.
      foreach( var page in m_pdfDoc.Pages )
      {
        page.Hyperlinks.Clear();
      }

      Invalidate();
    }

    #endregion

    internal void Invalidate()
    {
      // Clearing before dropping changes the old list's version. An enumerator already walking it
      // therefore stops with InvalidOperationException instead of yielding hyperlinks that are
      // gone.
      if( m_hyperlinks != null )
        m_hyperlinks.Clear();

      m_hyperlinks = null;
    }

    #region Private Methods

    private void InitHyperlinks()
    {
      // The resulting order is page order, then each page's own order, and this indexer exposes
      // that same order.
      m_hyperlinks = new List<Hyperlink>();
      foreach( var page in m_pdfDoc.Pages )
      {
        m_hyperlinks.AddRange( page.Hyperlinks );
      }
    }

    #endregion

    #region IEnumerable<Hyperlink> Members

    /// <summary>
    /// Returns an enumerator that can iterate through the HyperlinkCollection.
    /// </summary>
    /// <returns>An enumerator that can iterate through the HyperlinkCollection.</returns>
    public IEnumerator<Hyperlink> GetEnumerator()
    {
      // Because this is an iterator method, the cache is checked when enumeration starts, not when
      // GetEnumerator is called.
      if( m_hyperlinks == null )
        InitHyperlinks();

      foreach( var hyperlink in m_hyperlinks )
      {
        yield return hyperlink;
      }
    }
    #endregion

    #region IEnumerable Members

    /// <summary>
    /// Returns an enumerator that can iterate through the HyperlinkCollection.
    /// </summary>
    /// <returns>An enumerator that can iterate through the HyperlinkCollection.</returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    #endregion
  }
}
