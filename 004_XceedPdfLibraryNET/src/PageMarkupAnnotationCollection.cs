/*
 * Holds the markup annotations of one page and one type, exposing them as a read-only list through
 * GetVisibleItems, while removal and saving work on every stored item. Adding or removing an item
 * marks the collection dirty and invalidates the matching document-wide collection. Removal checks
 * the annotation permission, drops reply comments through the page, then deletes the item and
 * registers it with the page. Write passes every item to MarkupAnnotation.Write once anything has
 * changed or a full rewrite is requested.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public abstract class PageMarkupAnnotationCollection<T> : IEnumerable<T> where T : MarkupAnnotation
  {
    #region +Count
    public int Count
    {
      get
      {
        return ( GetVisibleItems().Count );
      }
    }
    #endregion

    #region +Indexer
    /// <summary>
    /// Indexes the visible items, so position 0 is the first item GetVisibleItems returns, which an
    /// override may make different from the first stored one.
    /// </summary>
    public T this[ int index ]
    {
      get
      {
        ValidateIndex( index );

        return ( GetVisibleItems()[ index ] );
      }
    }
    #endregion

    #region +Page
    internal Page Page
    {
      get;
    }
    #endregion

    #region +AllItems
    internal IEnumerable<T> AllItems
    {
      get
      {
        return ( m_items );
      }
    }
    #endregion

    #region +TotalCount
    /// <summary>
    /// Counts all stored items, including any that GetVisibleItems leaves out.
    /// </summary>
    internal int TotalCount
    {
      get
      {
        return ( m_items.Count );
      }
    }
    #endregion

    #region fields

    readonly List<T> m_items;

    bool m_isDirty;

    #endregion

    internal abstract void InvalidateDocumentCollection();

    #region public methods

    public bool Remove( T annotation )
    {
      // Membership is tested by reference, so a distinct TextMarkup instance that merely compares
      // equal is not removed and false is returned.
      if( annotation == null || !ContainsReference( annotation ) )
        return ( false );

      Page.Document.EnsurePermission( Permissions.ModifyAnnotations, "Remove annotations" );

      Page.RemoveReplyComments( annotation );

      return ( RemoveCore( annotation ) );
    }

    public void RemoveAt( int index )
    {
      ValidateIndex( index );

      T annotation = GetVisibleItems()[ index ];

      Remove( annotation );
    }

    public void Clear()
    {
      if( m_items.Count == 0 )
        return;

      // Iterates over a snapshot because each Remove deletes from m_items; every stored item is
      // removed, each going through its own permission check.
      foreach( T annotation in m_items.ToArray() )
      {
        Remove( annotation );
      }
    }

    #endregion

    #region constructors

    internal PageMarkupAnnotationCollection( Page page, IEnumerable<T> existingAnnotations )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( existingAnnotations == null )
        throw new ArgumentNullException( "existingAnnotations" );

      Page = page;
      m_items = new List<T>( existingAnnotations );
    }
    #endregion

    #region internal methods

    internal virtual IList<T> GetVisibleItems()
    {
      return ( m_items );
    }

    internal void AddCore( T annotation )
    {
      // The object cast avoids any == overload declared by the annotation type.
      if( ( object )annotation == null )
        throw new ArgumentNullException( "annotation" );

      // The annotation is attached to this page and given a new object reference before it is
      // listed.
      annotation.Initialize( Page );
      m_items.Add( annotation );
      OnCollectionChanged();
    }

    internal bool RemoveCore( T annotation )
    {
      for( int i = 0; i < m_items.Count; ++i )
      {
        // Reference comparison for the same reason as in ContainsReference; the page is notified
        // only when an item was actually removed.
        if( ( object )m_items[ i ] == ( object )annotation )
        {
          m_items.RemoveAt( i );
          Page.RegisterRemovedMarkupAnnotation( annotation );
          OnCollectionChanged();
          return ( true );
        }
      }
      return ( false );
    }

    internal bool IsDirty()
    {
      return ( m_isDirty );
    }

    internal bool IsAnyItemDirty()
    {
      return m_items.Any( annotation =>
        {
          return annotation.IsDirty();
        } );
    }
    #endregion
    #region write methods

    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      var newObjectTokens = new List<ObjectToken>();

      // Once anything is dirty, every item is visited, but each item's own Write still skips it
      // unless it is new or dirty or the save is a full rewrite.
      if( !IsDirty() && !IsAnyItemDirty() && !saveOptions.FullRewrite() )
        return ( newObjectTokens );

      foreach( var annotation in m_items )
      {
        var annotationObjects = annotation.Write( stream, saveOptions );
        newObjectTokens.AddRange( annotationObjects );
      }
      // Item dirty flags are cleared by each item's Write, not here.
      m_isDirty = false;

      return ( newObjectTokens );
    }
    #endregion

    #region private methods

    internal bool ContainsReference( T annotation )
    {
      foreach( var item in m_items )
      {
        if( ( object )item == ( object )annotation )
          return true;
      }
      return false;
    }

    void OnCollectionChanged()
    {
      m_isDirty = true;

      InvalidateDocumentCollection();
    }

    void ValidateIndex( int index )
    {
      if( index < 0 || index >= Count )
        throw new ArgumentOutOfRangeException( "index", index, "The index must refer to an item in the collection." );
    }
    #endregion
    #region IEnumerable<T> Members

    public IEnumerator<T> GetEnumerator()
    {
      return ( GetVisibleItems().GetEnumerator() );
    }
    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
      return ( GetEnumerator() );
    }

    #endregion
  }
}
