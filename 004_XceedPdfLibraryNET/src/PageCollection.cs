/*
 * Keeps the document's pages as an ordered list, built by walking the page tree. Each edit that
 * changes the list (set, add, insert, remove, clear, move, import) also marks the collection dirty
 * and keeps watermarks, headers and footers in step. Edits that drop pages snapshot bookmarks and
 * hyperlinks before changing the list. They then clear bookmark destinations, remove hyperlinks
 * and clear catalog targets that point at dropped pages. Pages from another document are copied
 * through a PageImporter, whose objects wait for WriteImportedObjects. On save, Write writes every
 * page, then rewrites the root Pages dictionary when the list changed or a full rewrite is asked
 * for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class PageCollection : IEnumerable<Page>
  {
    /// <summary>
    /// Flat list in document order; a page's position here is its page index. Remove and Clear add
    /// a blank page rather than leave it empty.
    /// </summary>
    private readonly List<Page> m_pages = new List<Page>();
    private readonly PdfDocument m_pdfDocument;
    /// <summary>
    /// Root Pages node. New and imported pages get it as Parent, and Write lists every page in its
    /// Kids, so the tree it writes is one level deep.
    /// </summary>
    private readonly PageTreeNode m_catalogPages;
    /// <summary>
    /// Objects copied from other documents by imports or by the indexer setter. They are held until
    /// WriteImportedObjects emits them and then clears the list.
    /// </summary>
    private readonly List<ObjectToken> m_importedObjects = new List<ObjectToken>();
    /// <summary>
    /// Set by each edit that changes the list. It makes Write rewrite the Pages dictionary and
    /// check the AssembleDocument permission, and only that rewrite resets it.
    /// </summary>
    private bool m_isDirty;

    internal PageCollection( PdfDocument pdfDocument, PageTreeNode catalogPages )
    {
      if( pdfDocument == null )
        throw new ArgumentNullException( "pdfDocument" );

      if( catalogPages == null )
        throw new ArgumentNullException( "catalogPages" );

      m_pdfDocument = pdfDocument;
      m_catalogPages = catalogPages;
      // InitPages recurses depth-first through Kids, so the list order matches the order of the
      // leaves in the tree.
      this.InitPages( catalogPages );
    }

    public int Count
    {
      get
      {
        return m_pages.Count;
      }
    }

    public Page this[ int index ]
    {
      get
      {
        // The upper bound is checked first, so on an empty list index 0 reports the page count.
        if( index >= m_pages.Count )
          throw new ArgumentOutOfRangeException( "You are trying to get page index " + index + " from a document containing " + m_pages.Count + " pages." );

        if( index < 0 )
          throw new ArgumentOutOfRangeException( "You are trying to get page index " + index + ". The index must be greater than or equal to 0." );

        return m_pages[ index ];
      }
      // Replaces the page at index. A page of this document is stored as is; a page of another
      // document is copied with a new object reference.
      internal set
      {
        if( index >= m_pages.Count )
          throw new ArgumentOutOfRangeException( "You are trying to set page index " + index + " in a document containing " + m_pages.Count + " pages." );

        if( index < 0 )
          throw new ArgumentOutOfRangeException( "You are trying to set page index " + index + ". The index must be greater than or equal to 0." );

        if( value == null )
          throw new ArgumentNullException( "value", "Cannot set a null page in the collection." );

        // Setting the same instance again is a no-op and leaves the dirty flag and links
        // untouched.
        if( ReferenceEquals( m_pages[ index ], value ) )
          return;

        // Putting an instance that sits at another position would list one page twice, so Move
        // must be used instead.
        if( m_pages.Exists( page => ReferenceEquals( page, value ) ) )
          throw new ArgumentException( "The page already belongs to this collection. Use Move to change its position.", "value" );

        m_pdfDocument.Watermarks.EnsureInitialized();
        m_pdfDocument.HeaderFooterManager.EnsureInitialized();

        // Snapshots are taken while the replaced page is still in the list. ToList also lets the
        // clearing loops change bookmarks and remove hyperlinks without altering the sequence
        // being iterated.
        var bookmarksSnapshot = m_pdfDocument.AllBookmarks.ToList();
        var hyperlinksSnapshot = m_pdfDocument.Hyperlinks.ToList();
        var replacedPage = m_pages[ index ];

        this.ClonePage( index, value );
        ClearBookmarkTargets( bookmarksSnapshot, new HashSet<Page>(){ replacedPage } );
        ClearHyperlinkTargets( hyperlinksSnapshot, new HashSet<Page>(){ replacedPage } );
        m_pdfDocument.Catalog.ClearPageTargets( m_pdfDocument, new HashSet<Page>(){ replacedPage } );
        // This reads m_pages[index] rather than value, because for a foreign page the stored page
        // is the clone made by ClonePage.
        m_pdfDocument.Watermarks.ApplyToPage( m_pages[ index ] );
        m_pdfDocument.HeaderFooterManager.ApplyToPage( m_pages[ index ] );
        m_pdfDocument.InvalidatePageObjectCollections();

        m_isDirty = true;
      }
    }

    /// <summary>
    /// Appends a blank page sized by the document's PageSettings, applies watermarks and the header
    /// and footer, then refreshes dynamic headers and footers because the count changed.
    /// </summary>
    public Page Add()
    {
      m_pdfDocument.Watermarks.EnsureInitialized();
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      Page newPage = this.CreateNewPage();
      m_pages.Add( newPage );
      m_pdfDocument.Watermarks.ApplyToPage( newPage );
      m_pdfDocument.HeaderFooterManager.ApplyToPage( newPage );
      m_pdfDocument.HeaderFooterManager.InvalidateDynamicHeaderFooters();

      m_isDirty = true;

      return newPage;
    }

    /// <summary>
    /// Uses the document-wide PageSettings; the internal overload also falls back to them when
    /// given null.
    /// </summary>
    public Page Insert( int index )
    {
      return this.Insert( index, m_pdfDocument.PageSettings );
    }

    /// <summary>
    /// Returns false, changing nothing, for null or for a page not in this collection; otherwise
    /// returns true.
    /// </summary>
    public bool Remove( Page page )
    {
      if( page == null )
        return false;

      if( !m_pages.Contains( page ) )
        return false;

      m_pdfDocument.Watermarks.EnsureInitialized();
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      List<Bookmark> bookmarksSnapshot = m_pdfDocument.AllBookmarks.ToList();
      var hyperlinksSnapshot = m_pdfDocument.Hyperlinks.ToList();

      m_pages.Remove( page );
      // Removing the only page leaves one fresh blank page, and Add refreshes dynamic headers
      // itself. For example, Remove on a one-page document still leaves Count at 1.
      if( m_pages.Count == 0 )
      {
        this.Add();
      }
      else
      {
        m_pdfDocument.HeaderFooterManager.InvalidateDynamicHeaderFooters();
      }

      // Link targets are cleared only after the list change, using the snapshots taken while the
      // page was still present.
      ClearBookmarkTargets( bookmarksSnapshot, new HashSet<Page>(){ page } );
      ClearHyperlinkTargets( hyperlinksSnapshot, new HashSet<Page>(){ page } );
      m_pdfDocument.Catalog.ClearPageTargets( m_pdfDocument, new HashSet<Page>(){ page } );
      m_pdfDocument.InvalidatePageObjectCollections();

      m_isDirty = true;

      return true;
    }

    public void RemoveAt( int index )
    {
      // Checked here so the index gets a range message instead of the indexer's message.
      if( ( index < 0 ) || ( index >= this.Count ) )
        throw new ArgumentOutOfRangeException( string.Format( "Removing a page can only be done between index 0 and the page.Count - 1, and page Count is currently {0}.", this.Count ) );

      this.Remove( this[ index ] );
    }

    /// <summary>
    /// Drops every page and leaves exactly one blank page. Bookmarks, hyperlinks and catalog
    /// targets pointing at any dropped page are cleared.
    /// </summary>
    public void Clear()
    {
      m_pdfDocument.Watermarks.EnsureInitialized();
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      var bookmarksSnapshot = m_pdfDocument.AllBookmarks.ToList();
      var hyperlinksSnapshot = m_pdfDocument.Hyperlinks.ToList();
      var clearedPages = new HashSet<Page>( m_pages );

      m_pages.Clear();
      this.Add();

      ClearBookmarkTargets( bookmarksSnapshot, clearedPages );
      ClearHyperlinkTargets( hyperlinksSnapshot, clearedPages );
      m_pdfDocument.Catalog.ClearPageTargets( m_pdfDocument, clearedPages );
      m_pdfDocument.InvalidatePageObjectCollections();

      m_isDirty = true;
    }

    public void Move( int fromIndex, int toIndex )
    {
      if( ( fromIndex < 0 ) || ( fromIndex >= this.Count ) )
        throw new ArgumentOutOfRangeException( "The fromIndex must be between 0 and Pages count - 1." );

      if( fromIndex == toIndex )
        return;

      // toIndex is clamped to 0..Count using the count before removal, so it means a position in
      // the original order. A value above Count appends, and a negative value moves the page to
      // the front.
      toIndex = Math.Max( 0, Math.Min( toIndex, this.Count ) );

      Page page = m_pages[ fromIndex ];
      m_pages.RemoveAt( fromIndex ); // remove the page from it's old position

      //if the new index is bigger then the old one
      //then we need to reduce the new index by 1, because we are
      //moving the page from it's old position
      if( toIndex >= fromIndex )
      {
        // The page lands before the page that was at toIndex. For 5 pages, Move(1, 3) removes page
        // 1 and inserts at 2, so it ends just before the old page 3. Move(1, 9) clamps to 5 and
        // inserts at 4, the end. Math.Max keeps the index at 0 when fromIndex is 0 and a negative
        // toIndex was clamped to 0.
        m_pages.Insert( Math.Max( 0, toIndex - 1 ), page );
      }
      else
      {
        m_pages.Insert( toIndex, page );
      }

      m_pdfDocument.HeaderFooterManager.InvalidateDynamicHeaderFooters();
      m_isDirty = true;
    }

    public void Move( Page pageToMove, int toIndex )
    {
      if( pageToMove == null )
        throw new ArgumentNullException( "pageToMove" );

      // A page that is not in the list throws InvalidDataException, not an argument exception.
      int fromIndex = this.IndexOf( pageToMove );
      if( fromIndex == -1 )
        throw new InvalidDataException( "PageToMove does not exist in the Page Collection." );

      this.Move( fromIndex, toIndex );
    }

    public IEnumerator<Page> GetEnumerator()
    {
      // The enumerator reads the live list, so changing the collection during a foreach makes
      // List<T> throw InvalidOperationException.
      foreach( var page in m_pages )
      {
        yield return page;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Returns the 0 based index position of the first occurrence
    /// of a spcecified page.
    /// </summary>
    public int IndexOf( Page page )
    {
      // Returns -1 when the page is not present.
      return m_pages.IndexOf( page );
    }

    /// <summary>
    /// Applies a header definition to the specified page range.
    /// Dynamic header definitions are resolved per page.
    /// </summary>
    public void SetHeader( HeaderDefinition headerDefinition, PageRange pageRange )
    {
      if( headerDefinition == null )
        throw new ArgumentNullException( "headerDefinition" );

      // Only the header and footer manager is initialized; this method does not set the dirty
      // flag.
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      var pages = this.GetPages( pageRange ).ToList();
      // An empty range returns without validating or changing anything.
      if( pages.Count == 0 )
        return;

      int startIndex = this.IndexOf( pages[ 0 ] );
      var pageHeaderDefinition = headerDefinition;
      // A dynamic definition applied to less than the whole document is cloned, and its page
      // numbering is limited to the range, so the caller's definition is not modified. With 10
      // pages and a range of the 3rd to 5th, startIndex is 2 and SetPageNumberScope(2, 3) is
      // called. Every page in the range shares one definition instance.
      if( headerDefinition.HasDynamicContent
        && ( startIndex != 0 || pages.Count != this.Count ) )
      {
        var scopedHeaderDefinition = (HeaderDefinition)headerDefinition.Clone();
        scopedHeaderDefinition.SetPageNumberScope( startIndex, pages.Count );
        pageHeaderDefinition = scopedHeaderDefinition;
      }

      // Every page's layout is checked before any page changes, so a check that throws leaves all
      // pages as they were.
      foreach( Page page in pages )
      {
        Header.ValidateLayout( page, pageHeaderDefinition );
      }

      foreach( Page page in pages )
      {
        page.SetHeader( pageHeaderDefinition );
      }
    }

    public bool RemoveHeader( PageRange pageRange )
    {
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      bool removed = false;
      foreach( Page page in this.GetPages( pageRange ) )
      {
        // Using |= instead of || makes every page in the range run RemoveHeader. The result is
        // true if at least one page had a header.
        removed |= page.RemoveHeader();
      }

      return removed;
    }

    /// <summary>
    /// Applies a footer definition to the specified page range.
    /// Dynamic footer definitions are resolved per page.
    /// </summary>
    public void SetFooter( FooterDefinition footerDefinition, PageRange pageRange )
    {
      if( footerDefinition == null )
        throw new ArgumentNullException( "footerDefinition" );

      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      var pages = this.GetPages( pageRange ).ToList();
      if( pages.Count == 0 )
        return;

      int startIndex = this.IndexOf( pages[ 0 ] );
      var pageFooterDefinition = footerDefinition;
      // Same scoping as SetHeader: a dynamic footer covering only part of the document is cloned
      // and limited to the start index and page count of the range.
      if( footerDefinition.HasDynamicContent
        && ( startIndex != 0 || pages.Count != this.Count ) )
      {
        var scopedFooterDefinition = (FooterDefinition)footerDefinition.Clone();
        scopedFooterDefinition.SetPageNumberScope( startIndex, pages.Count );
        pageFooterDefinition = scopedFooterDefinition;
      }

      // All layouts are validated first, so a failing page leaves no footer half-applied.
      foreach( Page page in pages )
      {
        Footer.ValidateLayout( page, pageFooterDefinition );
      }

      foreach( Page page in pages )
      {
        page.SetFooter( pageFooterDefinition );
      }
    }

    public bool RemoveFooter( PageRange pageRange )
    {
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      bool removed = false;
      foreach( Page page in this.GetPages( pageRange ) )
      {
        // Every page is visited; the result is true when any page had a footer removed.
        removed |= page.RemoveFooter();
      }

      return removed;
    }

    private IEnumerable<Page> GetPages( PageRange pageRange )
    {
      // The end index is resolved against the current count, and both ends are inclusive. An index
      // outside the list throws from the List indexer, during enumeration.
      int endIndex = pageRange.GetEndIndex( this.Count );
      for( int pageIndex = pageRange.StartIndex; pageIndex <= endIndex; pageIndex++ )
      {
        yield return m_pages[ pageIndex ];
      }
    }

    internal Page Insert( int index, PageSettings settings = null )
    {
      // index may equal Count, which appends the page.
      if( ( index < 0 ) || ( index > this.Count ) )
        throw new ArgumentOutOfRangeException( string.Format( "Page insertion can only be done between index 0 and the page count of {0}.", this.Count ) );

      m_pdfDocument.Watermarks.EnsureInitialized();
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      Page newPage = this.CreateNewPage( settings );

      m_pages.Insert( index, newPage );
      // If applying the watermark or header fails, the new page is taken out again, so the list
      // and the dirty flag are unchanged before the exception is rethrown.
      try
      {
        m_pdfDocument.Watermarks.ApplyToPage( newPage );
        m_pdfDocument.HeaderFooterManager.ApplyToPage( newPage );
        m_pdfDocument.HeaderFooterManager.InvalidateDynamicHeaderFooters();
      }
      catch
      {
        m_pages.RemoveAt( index );
        throw;
      }

      m_isDirty = true;

      return newPage;
    }

    /// <summary>
    /// Search and get page object from indirect reference.
    /// </summary>
    internal Page GetPageFromFormPageReference( IndirectObjectReference pageReference )
    {
      if( pageReference == null )
        throw new ArgumentNullException( "pageReference" );

      // Linear search by object reference; returns null when no page matches.
      return m_pages.FirstOrDefault( page => page.ObjectReference.Equals( pageReference ) );
    }

    /// <summary>
    /// Get page that has a reference to the given annotation.
    /// </summary>
    internal Page GetPageForFormReference( IndirectObjectReference formReference )
    {
      if( formReference == null )
        throw new ArgumentNullException( "formReference" );

      // Annots may be a direct array or an indirect reference to an array. A page matches only
      // when every element is an indirect reference and one of them equals formReference. An array
      // holding any other kind of element never matches.
      return m_pages.FirstOrDefault( page =>
      {
        IToken token;
        if( page.PageTreeNode.Dictionary.TryGetValue( NameToken.Annots, out token ) )
        {
          var arrayToken = token as ArrayToken;
          if( arrayToken != null )
          {
            if( arrayToken.Data.All( annotToken => annotToken is IndirectObjectReferenceToken ) )
              return arrayToken.Data.Any( annotToken => ( (IndirectObjectReferenceToken)annotToken ).Data.Equals( formReference ) );
          }

          var indirectObjectReferenceToken = token as IndirectObjectReferenceToken;
          if( indirectObjectReferenceToken != null )
          {
            // The indirect Annots array is resolved through the document's object finder before
            // its elements are compared.
            var annotsArrayToken = page.Document.ObjectFinder.GetIndirectObject( indirectObjectReferenceToken.Data ).Data as ArrayToken;
            if( annotsArrayToken != null )
            {
              if( annotsArrayToken.Data.All( annotToken => annotToken is IndirectObjectReferenceToken ) )
                return annotsArrayToken.Data.Any( annotToken => ( (IndirectObjectReferenceToken)annotToken ).Data.Equals( formReference ) );
            }
          }
        }

        return false;
      } );
    }

    internal void WriteImportedObjects( Stream stream, IList<ObjectToken> writtenObjectTokens, SaveOptions saveOptions )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( writtenObjectTokens == null )
        throw new ArgumentNullException( "writtenObjectTokens" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      // Arguments are validated even when nothing is pending.
      if( m_importedObjects.Count == 0 )
        return;

      // References already written by the caller are seeded into the set. Add then skips both
      // those and duplicates within the pending list, so each object is written once.
      var writtenReferences = new HashSet<IndirectObjectReference>( writtenObjectTokens.Select( token => token.IndirectObjectReference ) );
      foreach( var importedObject in m_importedObjects )
      {
        if( !writtenReferences.Add( importedObject.IndirectObjectReference ) )
          continue;

        importedObject.Write( stream, saveOptions.WriteContext );
        // Appending keeps the caller's list complete for whatever it does with written objects
        // after this call.
        writtenObjectTokens.Add( importedObject );
      }

      // Pending objects are dropped after writing, so a later save does not emit them again unless
      // new pages are imported.
      m_importedObjects.Clear();
    }

    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      var objectTokenArray = new List<ObjectToken>();

      foreach( var page in this )
      {
        // Each page receives the tokens written so far, and its own written tokens are appended in
        // page order.
        objectTokenArray.AddRange( page.Write( stream, objectTokenArray, saveOptions ) );
      }

      m_pdfDocument.Watermarks.ClearDirtyFlag();
      m_pdfDocument.Images.ClearDirtyFlag();
      m_pdfDocument.HeaderFooterManager.ClearDirtyFlag();

      // A full rewrite forces the Pages dictionary out even when the page list is unchanged. The
      // permission check below runs only when pages were changed, and it runs after the pages have
      // been written to the stream.
      bool shouldRewriteCatalogPages = m_isDirty || saveOptions.FullRewrite();

      if( m_isDirty )
      {
        m_pdfDocument.EnsurePermission( Permissions.AssembleDocument, "Modify document pages" );
      }

      if( shouldRewriteCatalogPages )
      {
        // Works on a copy of the root dictionary's entries, so the cleanup and the Count change do
        // not replace entries in the stored dictionary.
        var pagesDictionary = new Dictionary<NameToken, IToken>( m_catalogPages.Dictionary );
        CleanPageCollectionDictionaryForPdfStandardConversion( m_pdfDocument, pagesDictionary, saveOptions );

        IToken kidsToken;
        // Kids must exist as an array both in the stored dictionary and in the cleaned copy;
        // otherwise InvalidDataException is thrown.
        if( !m_catalogPages.Dictionary.TryGetValue( NameToken.Kids, out kidsToken ) )
          throw new InvalidDataException( "Can't find Kids entry in Dictionary." );

        if( !( kidsToken is ArrayToken ) )
          throw new InvalidDataException( "Pages Kids token must be an ArrayToken." );

        IToken kidsTokenClone;
        if( !pagesDictionary.TryGetValue( NameToken.Kids, out kidsTokenClone ) )
          throw new InvalidDataException( "Can't find Kids entry in Dictionary." );

        var kidsArrayClone = kidsTokenClone as ArrayToken;
        if( kidsArrayClone == null )
          throw new InvalidDataException( "Pages Kids token must be an ArrayToken." );

        // Kids is rebuilt from the current list, one indirect reference per page in order. For 3
        // pages it becomes [r1 r2 r3] and Count becomes 3.
        kidsArrayClone.Data.Clear();
        foreach( var page in this )
        {
          kidsArrayClone.Data.Add( new IndirectObjectReferenceToken( page.ObjectReference ) );
        }

        pagesDictionary[ NameToken.Count ] = new NumberToken( m_pages.Count );

        // Written under the root node's existing reference, so references to the Pages node
        // elsewhere stay valid.
        var objectToken = WriterHelper.WriteObjectToken( stream, m_catalogPages.ObjectReference, new DictionaryToken( pagesDictionary ), saveOptions.WriteContext );
        objectTokenArray.Add( objectToken );

        m_isDirty = false;
      }

      return objectTokenArray;
    }

    /// <summary>
    /// from and to are inclusive source indexes. The method returns the index just after the last
    /// imported page: inserting pages 0..2 at index 2 returns 5. With replaceFirstPage, the
    /// one-page target's page is replaced, insertion happens at 0, and insertionIndex is only
    /// range-checked.
    /// </summary>
    internal int ImportPageRange( PdfDocument source, int from, int to, int insertionIndex, bool replaceFirstPage )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );

      if( ReferenceEquals( source, m_pdfDocument ) )
        throw new ArgumentException( "A document cannot import its own pages.", "source" );

      if( from < 0 || from >= source.Pages.Count )
        throw new ArgumentOutOfRangeException( "from", "The first source page is out of range." );

      if( to < from || to >= source.Pages.Count )
        throw new ArgumentOutOfRangeException( "to", "The last source page is out of range." );

      if( insertionIndex < 0 || insertionIndex > m_pages.Count )
        throw new ArgumentOutOfRangeException( "insertionIndex", "The insertion index is out of range." );

      if( replaceFirstPage && m_pages.Count != 1 )
        throw new ArgumentException( "Replacing the initial page requires a one-page target document.", "replaceFirstPage" );

      m_pdfDocument.Watermarks.EnsureInitialized();
      m_pdfDocument.HeaderFooterManager.EnsureInitialized();

      Page replacedPage = null;
      List<Bookmark> bookmarksSnapshot = null;
      List<Hyperlink> hyperlinksSnapshot = null;
      // Snapshots are needed only when replacing, since a plain import removes no page.
      if( replaceFirstPage )
      {
        replacedPage = m_pages[ 0 ];
        bookmarksSnapshot = m_pdfDocument.AllBookmarks.ToList();
        hyperlinksSnapshot = m_pdfDocument.Hyperlinks.ToList();
      }

      int sourcePageCount = to - from + 1;
      int targetInsertionIndex = replaceFirstPage ? 0 : insertionIndex;
      var importer = new PageImporter( m_pdfDocument );
      var sourcePages = new Page[ sourcePageCount ];
      var targetPageReferences = new IndirectObjectReference[ sourcePageCount ];

      // Every source page gets its new reference registered before any page is copied. While
      // copying a page, the importer then already has the mapping for every page in the range.
      for( int pageOffset = 0; pageOffset < sourcePageCount; pageOffset++ )
      {
        Page sourcePage = source.Pages[ from + pageOffset ];
        IndirectObjectReference targetReference = m_pdfDocument.GetNewIndirectObjectReference();
        sourcePages[ pageOffset ] = sourcePage;
        targetPageReferences[ pageOffset ] = targetReference;
        importer.RegisterPageReference( sourcePage.ObjectReference, targetReference );
      }

      var importedPages = new List<Page>( sourcePageCount );
      var importedPageMap = new Dictionary<Page, Page>( sourcePageCount );
      for( int pageOffset = 0; pageOffset < sourcePageCount; pageOffset++ )
      {
        // Each copy is created with its final position: the insertion index plus its offset in the
        // range.
        Page importedPage = this.CreateImportedPageCore(
          sourcePages[ pageOffset ],
          targetPageReferences[ pageOffset ],
          targetInsertionIndex + pageOffset,
          importer );
        importedPages.Add( importedPage );
        importedPageMap.Add( sourcePages[ pageOffset ], importedPage );
      }

      // The objects copied by the importer are queued here and written by WriteImportedObjects
      // during the next save.
      m_importedObjects.AddRange( importer.ImportedObjects );

      // The replaced page is removed before InsertRange, so the imported pages start at index 0 of
      // an empty list.
      if( replaceFirstPage )
        m_pages.RemoveAt( 0 );

      m_pages.InsertRange( targetInsertionIndex, importedPages );
      m_isDirty = true;

      if( replacedPage != null )
      {
        var removedPages = new HashSet<Page>(){ replacedPage };
        ClearBookmarkTargets( bookmarksSnapshot, removedPages );
        ClearHyperlinkTargets( hyperlinksSnapshot, removedPages );
        m_pdfDocument.Catalog.ClearPageTargets( m_pdfDocument, removedPages );
      }

      foreach( Page importedPage in importedPages )
      {
        m_pdfDocument.Watermarks.ApplyToPage( importedPage );
        m_pdfDocument.HeaderFooterManager.ApplyToPage( importedPage );
      }

      // Hyperlinks are copied after all pages exist, so a link can be retargeted to any other page
      // imported in the same call.
      this.CopyImportedHyperlinks( importedPageMap );
      m_pdfDocument.HeaderFooterManager.InvalidateDynamicHeaderFooters();
      m_pdfDocument.InvalidatePageObjectCollections();

      return targetInsertionIndex + sourcePageCount;
    }

    private static void CleanPageCollectionDictionaryForPdfStandardConversion( PdfDocument document, IDictionary<NameToken, IToken> pagesDictionary, SaveOptions saveOptions )
    {
      if( document == null )
        throw new ArgumentNullException( "document" );

      // Each cleanup option works on the copied Pages dictionary, removing embedded-file or
      // dynamic-behavior entries for standard conversion.
      if( saveOptions.PdfWriteCleanupOptions.RemoveEmbeddedFiles )
      {
        PdfAEmbeddedFileCleaner.CleanOwnerDictionary( pagesDictionary );
      }

      if( saveOptions.PdfWriteCleanupOptions.RemoveDynamicBehavior )
      {
        PdfADynamicBehaviorCleaner.CleanOwnerDictionary( document, pagesDictionary );
      }
    }

    /// <summary>
    /// Bookmarks are kept; only a destination on a dropped page is set to null. A null destination
    /// is skipped.
    /// </summary>
    private static void ClearBookmarkTargets( IEnumerable<Bookmark> bookmarks, HashSet<Page> removedPages )
    {
      if( bookmarks == null )
        throw new ArgumentNullException( "bookmarks" );

      if( removedPages == null )
        throw new ArgumentNullException( "removedPages" );

      foreach( var bookmark in bookmarks )
      {
        var destination = bookmark.Destination;
        if( destination != null && removedPages.Contains( destination.Page ) )
        {
          bookmark.Destination = null;
        }
      }
    }

    /// <summary>
    /// Hyperlinks pointing at a dropped page are removed from the page that holds them, which is
    /// why callers pass a snapshot rather than a live collection.
    /// </summary>
    private static void ClearHyperlinkTargets( IEnumerable<Hyperlink> hyperlinks, HashSet<Page> removedPages )
    {
      if( hyperlinks == null )
        throw new ArgumentNullException( "hyperlinks" );

      if( removedPages == null )
        throw new ArgumentNullException( "removedPages" );

      foreach( var hyperlink in hyperlinks )
      {
        var destination = hyperlink.Destination;
        if( destination != null && removedPages.Contains( destination.Page ) )
        {
          hyperlink.Page.Hyperlinks.Remove( hyperlink );
        }
      }
    }

    /// <summary>
    /// Only boxes that have a value are written. MediaBox is set by CreateNewPage, and a null
    /// settings object or dictionary is ignored.
    /// </summary>
    private void ApplyPageSettingBoxes( Dictionary<NameToken, IToken> pageDict, PageSettings settings )
    {
      if( settings == null || pageDict == null )
        return;

      if( settings.CropBox.HasValue )
        pageDict[ NameToken.CropBox ] = this.CreateBoxArrayToken( settings.CropBox.Value );

      if( settings.BleedBox.HasValue )
        pageDict[ NameToken.BleedBox ] = this.CreateBoxArrayToken( settings.BleedBox.Value );

      if( settings.TrimBox.HasValue )
        pageDict[ NameToken.TrimBox ] = this.CreateBoxArrayToken( settings.TrimBox.Value );

      if( settings.ArtBox.HasValue )
        pageDict[ NameToken.ArtBox ] = this.CreateBoxArrayToken( settings.ArtBox.Value );
    }

    /// <summary>
    /// Follows the PDF rectangle order left, bottom, right, top: a box with Left 0, Bottom 0, Right
    /// 612 and Top 792 becomes [0 0 612 792].
    /// </summary>
    private ArrayToken CreateBoxArrayToken( PdfRectangle box )
    {
      return new ArrayToken( new IToken[]
      {
        new NumberToken( box.Left ),
        new NumberToken( box.Bottom ),
        new NumberToken( box.Right ),
        new NumberToken( box.Top )
      } );
    }

    private void InitPages( PageTreeNode pageTreeNode )
    {
      if( pageTreeNode == null )
        throw new ArgumentNullException( "pageTreeNode" );

      // Leaves become pages, indexed by their position in the list so far; intermediate nodes are
      // walked in Kids order.
      if( pageTreeNode.IsPage() )
      {
        m_pages.Add( new Page( m_pdfDocument, pageTreeNode, m_pages.Count ) );
      }
      else
      {
        foreach( var child in pageTreeNode.Kids )
        {
          this.InitPages( child );
        }
      }
    }

    /// <summary>
    /// Builds a page dictionary with a new object reference and the root Pages node as Parent, but
    /// does not add it to the list; callers insert it. MediaBox spans from 0,0 to the settings'
    /// width and height.
    /// </summary>
    private Page CreateNewPage( PageSettings settings = null )
    {
      PageSettings pageSettings = settings ?? m_pdfDocument.PageSettings;
      var width = pageSettings.Width;
      var height = pageSettings.Height;

      var pageDict = new Dictionary<NameToken, IToken>
      {
        { NameToken.Type, NameToken.Page },
        { NameToken.Parent, new IndirectObjectReferenceToken( m_catalogPages.ObjectReference ) },
        { NameToken.ProcSet, WriterHelper.DefaultProcSet },
        { NameToken.MediaBox, WriterHelper.CreateMediaBox( 0, 0, width, height ) }
      };

      this.ApplyPageSettingBoxes( pageDict, pageSettings );

      var pageTreeNode = new PageTreeNode( m_pdfDocument.GetNewIndirectObjectReference(), pageDict, m_catalogPages );
      return new Page( m_pdfDocument, pageTreeNode, m_pages.Count ) { PageSettings = pageSettings };
    }

    private void ClonePage( int index, Page sourcePage )
    {
      if( sourcePage == null )
        throw new ArgumentNullException( "sourcePage" );

      // A page of this document is stored without copying. The indexer setter has already rejected
      // an instance that is elsewhere in the list.
      if( ReferenceEquals( sourcePage.Document, m_pdfDocument ) )
      {
        m_pages[ index ] = sourcePage;
        return;
      }

      // A page from another document is imported with a fresh importer and a new reference. Its
      // objects are queued like those of ImportPageRange.
      var importer = new PageImporter( m_pdfDocument );
      IndirectObjectReference targetReference = m_pdfDocument.GetNewIndirectObjectReference();
      Page clone = this.CreateImportedPageCore( sourcePage, targetReference, index, importer );

      m_importedObjects.AddRange( importer.ImportedObjects );
      m_pages[ index ] = clone;
      // With only this pair in the map, copied links keep a Destination only when it points at the
      // source page itself.
      this.CopyImportedHyperlinks( new Dictionary<Page, Page>() { { sourcePage, clone } } );
    }

    private Page CreateImportedPageCore( Page sourcePage, IndirectObjectReference targetReference, int targetIndex, PageImporter importer )
    {
      if( importer == null )
        throw new ArgumentNullException( "importer" );

      var importedPageDictionary = importer.ImportPage( sourcePage, targetReference );
      // Parent is overwritten so the copy hangs under this document's root Pages node.
      importedPageDictionary[ NameToken.Parent ] = new IndirectObjectReferenceToken( m_catalogPages.ObjectReference );

      var importedPageNode = new PageTreeNode( targetReference, importedPageDictionary, m_catalogPages );
      return new Page( m_pdfDocument, importedPageNode, targetIndex );
    }

    /// <summary>
    /// For each source-to-copy pair, each link with a target is cloned with the same bounds. A link
    /// with an internal destination is retargeted to the copy of its destination page, and is
    /// skipped when that page was not imported in the same call. Links with a target but no
    /// Destination are added as cloned.
    /// </summary>
    private void CopyImportedHyperlinks( Dictionary<Page, Page> importedPages )
    {
      if( importedPages == null )
        throw new ArgumentNullException( "importedPages" );

      foreach( var importedPage in importedPages )
      {
        foreach( var hyperlink in importedPage.Key.Hyperlinks )
        {
          if( !hyperlink.HasTarget )
            continue;

          var copiedHyperlink = hyperlink.Clone( hyperlink.Bounds );
          if( hyperlink.Destination != null )
          {
            Page targetPage;
            if( !importedPages.TryGetValue( hyperlink.Destination.Page, out targetPage ) )
              continue;

            copiedHyperlink.Destination = hyperlink.Destination.WithPage( targetPage );
          }

          importedPage.Value.Hyperlinks.Add( copiedHyperlink );
        }
      }
    }
  }
}
