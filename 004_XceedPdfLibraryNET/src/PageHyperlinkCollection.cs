/*
 * Holds the hyperlinks of one page, extracted from the page on first access and kept in a list
 * that Add, Remove and Clear edit directly. Each change marks the collection dirty, records
 * removed annotations on the page and invalidates the document-wide hyperlink list. At save time,
 * Write emits annotation objects only when the list, any hyperlink or the save options call for
 * it. RemoveContent trims or splits hyperlinks that overlap an area being erased.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represent a collection of <see cref="Hyperlink"/> in a Page.
  /// </summary>
  public class PageHyperlinkCollection : IEnumerable<Hyperlink>
  {
    #region Private Fields

    // The page which contains the hyperlinks.
    private Page m_page;

    // The hyperlinks of the page.
    private List<Hyperlink> m_pageHyperlinks;

    // Flag indicating if the hyperlinks of the page are dirty.
    private bool m_isDirty;

    #endregion

    #region Constructors

    /// <summary>
    /// Initialize a new instance of the <see cref="PageHyperlinkCollection"/> class.
    /// </summary>
    /// <param name="page">The <see cref="Page"/> containing the hyperlinks.</param>
    internal PageHyperlinkCollection( Page page )
    {
      if( page == null )
      {
        throw new ArgumentNullException( "page" );
      }

      m_page = page;
    }

    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the number of hyperlinks in the <see cref="PageHyperlinkCollection"/>.
    /// </summary>
    public int Count
    {
      get
      {
        // Loads the page's existing hyperlinks only the first time; later calls reuse the list.
        InitHyperlinks();
        return m_pageHyperlinks.Count;
      }
    }

    /// <summary>
    /// Gets the hyperlink at the specified index.
    /// </summary>
    public Hyperlink this[ int index ]
    {
      get
      {
        // Reading Count first also loads the list, so the bounds checks run against the extracted
        // hyperlinks.
        if( index >= this.Count )
        {
          throw new ArgumentOutOfRangeException( "You are trying to get hyperlink index " + index.ToString() + " from an HyperlinkCollection containing " + this.Count.ToString() + " hyperlinks." );
        }

        if( index < 0 )
        {
          throw new ArgumentOutOfRangeException( "You are trying to get hyperlink index " + index.ToString() + ". The index must be greater than or equal to 0." );
        }

        InitHyperlinks();
        return m_pageHyperlinks[ index ];
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds an existing hyperlink to a page.
    /// </summary>
    /// <param name="hyperlink">The hyperlink to add.</param>
    public void Add(
      Hyperlink hyperlink )
    {
      // A null argument raises InvalidOperationException here, unlike Remove, which returns false
      // for null.
      if( hyperlink == null )
        throw new InvalidOperationException( "Can't add a null hyperlink." );

      InitHyperlinks();

      // Initialize validates any destination against this page's document, ties the hyperlink to
      // the page and gives it a fresh object reference. It runs before the list is touched, so a
      // validation failure leaves the list unchanged.
      hyperlink.Initialize( m_page );

      m_pageHyperlinks.Add( hyperlink );
      // The document-wide list is invalidated rather than updated, so it rebuilds on its next
      // access.
      m_page.Document.Hyperlinks.Invalidate();
      m_isDirty = true;
    }

    /// <summary>
    /// Removes a specified <see cref="Hyperlink"/> in the document.
    /// </summary>
    /// <param name="hyperlink">The <see cref="Hyperlink"/> to remove.</param>
    /// <returns>true if the input <see cref="Hyperlink"/> was successfully contained in the document, or false.</returns>
    public bool Remove( Hyperlink hyperlink )
    {
      if( hyperlink == null )
        return false;

      InitHyperlinks();

      // IndexOf uses Hyperlink.Equals, which compares bounds, destination and URL. An equal but
      // different instance therefore removes the first matching entry.
      var index = m_pageHyperlinks.IndexOf( hyperlink );
      if( index < 0 )
        return false;

      var removedHyperlink = m_pageHyperlinks[ index ];
      m_pageHyperlinks.RemoveAt( index );
      // The reference registered is the one held by the list entry, not the argument's.
      m_page.RegisterRemovedAnnotation( removedHyperlink.ObjectReference );
      m_isDirty = true;
      m_page.Document.Hyperlinks.Invalidate();

      return true;
    }

    /// <summary>
    /// Removes the <see cref="Hyperlink"/> at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the hyperlink to remove.</param>
    public void RemoveAt(
      int index )
    {
      // Reading Count loads the list if needed. The entry at that index is then fetched through
      // the indexer and removed by equality.
      if( index < 0 || index >= Count )
        throw new ArgumentOutOfRangeException( string.Format(
          "Removing an hyperlink can only be done between index 0 and the Hyperlinks.Count - 1, and hyperlink count is currently {0}.", this.Count ) );

      Remove( this[ index ] );
    }

    /// <summary>
    /// Removes all <see cref="Hyperlink"/> from the page.
    /// </summary>
    public void Clear()
    {
      InitHyperlinks();

      // An empty page returns without marking the collection dirty or invalidating the document
      // list.
      if( m_pageHyperlinks.Count == 0 )
        return;

      foreach( var hyperlink in m_pageHyperlinks )
      {
        m_page.RegisterRemovedAnnotation( hyperlink.ObjectReference );
      }

      m_pageHyperlinks.Clear();
      m_isDirty = true;
      m_page.Document.Hyperlinks.Invalidate();
    }

    #endregion

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal bool IsAnyHyperlinkDirty()
    {
      InitHyperlinks();

      return m_pageHyperlinks.Any( hyperlink => hyperlink.IsDirty() );
    }

    internal IList<ObjectToken> Write(
      Stream stream,
      SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();

      // Nothing is written when neither the list nor any hyperlink has changed, unless a full
      // rewrite is requested; an unchanged page then returns an empty list.
      if( IsDirty() || IsAnyHyperlinkDirty() || saveOptions.FullRewrite() )
      {
        foreach( var hyperlink in this )
        {
          // Each hyperlink returns its own objects: its annotation, plus an action dictionary and
          // an appearance stream when those are written. A hyperlink with no target returns none.
          var widgetObjectTokens = hyperlink.Write( stream, saveOptions );

          objectTokens.AddRange( widgetObjectTokens );
        }

        // Only the collection flag is reset here; each hyperlink clears its own flag inside its
        // Write.
        m_isDirty = false;
      }

      return objectTokens;
    }

    internal bool RemoveContent( Rectangle area, PartialElementHandling partialElementHandling )
    {
      // An empty or zero-sized area removes nothing.
      if( area.IsEmpty || area.Width <= 0 || area.Height <= 0 )
        return false;

      var contentRemoved = false;
      // Iterates over a snapshot, because Remove and Add change the underlying list during the
      // loop.
      foreach( var link in this.ToList() )
      {
        Rectangle bounds = link.Bounds;
        var action = Page.GetContentRemovalAction( bounds, area, partialElementHandling, true );
        if( action == ContentRemovalAction.None )
          continue;

        // The permission check runs only once a hyperlink is actually affected, so an area that
        // touches no links needs no annotation permission.
        m_page.Document.EnsurePermission( Permissions.ModifyAnnotations, "Remove hyperlink content" );

        if( action == ContentRemovalAction.Remove )
        {
          contentRemoved |= Remove( link );
          continue;
        }

        // For a partial overlap, the bounds minus the intersection can leave several rectangles.
        // The original hyperlink keeps the first one, and a clone is added for each of the others.
        // For example, if two pieces remain, the page ends up with two links that share the same
        // target.
        var intersection = bounds.Intersect( area );
        var remainingPieces = Rectangle.GetRemainingAreas( bounds, intersection ).ToList();

        if( remainingPieces.Count == 0 )
        {
          contentRemoved |= Remove( link );
          continue;
        }

        link.Bounds = remainingPieces[ 0 ];
        for( var i = 1; i < remainingPieces.Count; i++ )
        {
          Add( link.Clone( remainingPieces[ i ] ) );
        }

        // Trimming counts as content removed even though the hyperlink stays.
        contentRemoved = true;
      }

      return contentRemoved;
    }

    #region Private Methods

    private void InitHyperlinks()
    {
      if( m_pageHyperlinks != null )
        return;

      // The list is built once; later calls see the in-memory edits rather than re-reading the
      // page.
      m_pageHyperlinks = new List<Hyperlink>( HyperlinkExtractor.ExtractHyperlinksFromPage( m_page ) );
    }

    #endregion

    #region IEnumerable<Hyperlink> Members
    /// <summary>
    /// Returns an enumerator that can iterate through the HyperlinkCollection.
    /// </summary>
    /// <returns>An enumerator that can iterate through the HyperlinkCollection.</returns>
    public IEnumerator<Hyperlink> GetEnumerator()
    {
      InitHyperlinks();

      foreach( var hyperlink in m_pageHyperlinks )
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
