/*
 * Presents the annotations of all pages of a document as one read-only list, built lazily by
 * concatenating each page's collection in page order. Count, the indexer and enumeration all read
 * the cached list. Removal and clearing go through the owning page's collection, and Invalidate
 * discards the cache so the next read rebuilds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  #region MarkupAnnotationCollection class

  /// <summary>
  /// Represents the markup annotations of all the pages of a document.
  /// </summary>
  public abstract class MarkupAnnotationCollection<T> : IEnumerable<T> where T : MarkupAnnotation
  {
    /// <summary>
    /// The cached concatenation; null means it must be rebuilt.
    /// </summary>
    private List<T> m_items;

    internal MarkupAnnotationCollection( PdfDocument document )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      this.Document = document;
    }

    #region Public Properties

    /// <summary>
    /// Gets the number of annotations in the document.
    /// </summary>
    public int Count
    {
      get
      {
        return this.GetItems().Count;
      }
    }

    /// <summary>
    /// Gets the annotation at the specified index.
    /// </summary>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/> does not refer to an item in the collection.</exception>
    public T this[ int index ]
    {
      get
      {
        var items = this.GetItems();
        // Indexes into the concatenated list; e.g. with three annotations on page 1 and two on
        // page 2, index 3 is the first annotation of page 2.
        if( ( index < 0 ) || ( index >= items.Count ) )
          throw new ArgumentOutOfRangeException( "index", index, "The index must refer to an item in the collection." );

        return items[ index ];
      }
    }

    #endregion Public Properties

    internal PdfDocument Document
    {
      get;
    }

    #region Public Methods

    /// <summary>
    /// Removes the specified annotation from its page.
    /// </summary>
    public bool Remove( T annotation )
    {
      if( ReferenceEquals( annotation, null ) )
        return false;

      Page page = annotation.Page;
      // Annotations with no page, or from another document, are refused with false rather than an
      // exception.
      if( ( page == null ) || ( page.Document != this.Document ) )
        return false;

      return this.GetPageCollection( page ).Remove( annotation );
    }

    /// <summary>
    /// Removes the annotations of every page.
    /// </summary>
    public void Clear()
    {
      // Each page collection clears itself, and the cache is dropped afterwards so Count reads 0
      // on the next access.
      foreach( Page page in this.Document.Pages )
        this.GetPageCollection( page ).Clear();

      this.Invalidate();
    }

    public IEnumerator<T> GetEnumerator()
    {
      // Enumerates the cached list itself, so calling Invalidate during an enumeration clears that
      // list and makes List<T> throw on the next step.
      foreach( T item in this.GetItems() )
        yield return item;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion Public Methods

    internal abstract PageMarkupAnnotationCollection<T> GetPageCollection( Page page );

    internal void Invalidate()
    {
      if( m_items != null )
        m_items.Clear();

      m_items = null;
    }

    private List<T> GetItems()
    {
      if( m_items == null )
      {
        var items = new List<T>();
        // Page order comes from Document.Pages, and each page contributes its items in its own
        // enumeration order.
        foreach( Page page in this.Document.Pages )
          items.AddRange( this.GetPageCollection( page ) );

        m_items = items;
      }

      return m_items;
    }
  }

  #endregion MarkupAnnotationCollection class
}
