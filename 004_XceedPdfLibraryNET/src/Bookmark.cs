/*
 * Represents one outline entry: title, bold/italic style, colour, expanded state, target
 * destination and child bookmarks, either created by the caller or read from an outline
 * dictionary. Setters mark the entry dirty, and IsDirty also consults the Children collection.
 * Write emits a GoTo action object when there is a destination, then the entry's own dictionary
 * with parent, sibling, child and signed-count links. It then writes the children through
 * BookmarkCollection.Write.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public class Bookmark
  {
    private bool m_isBold;
    private bool m_isItalic;
    private PdfDestination m_destination;
    private string m_title;
    private bool m_isDirty = false;
    /// <summary>
    /// Defaults to true; a loaded bookmark becomes collapsed when its Count entry is zero or
    /// negative.
    /// </summary>
    private bool m_isExpanded = true;
    private Color m_titleColor = Color.Black;

    #region Constructors

    public Bookmark( string title )
    {
      if( string.IsNullOrEmpty( title ) )
        throw new ArgumentNullException( "title" );

      m_title = title;
      this.Children = new BookmarkCollection( this );
    }

    /// <summary>
    /// Every outline entry is optional: a missing or wrongly typed entry keeps the field's default
    /// (null title, not bold or italic, black, expanded).
    /// </summary>
    internal Bookmark( PdfDocument document, IDictionary<NameToken, IToken> dict, IndirectObjectReference objectReference,
      Dictionary<IndirectObjectReference, Page> pagesByReference )
    {
      this.SetObjectReference( objectReference );
      this.Children = new BookmarkCollection( this );

      BookmarkExtractor.TryReadDestination( document, dict, pagesByReference, out m_destination );

      IToken titleToken;
      if( dict.TryGetValue( NameToken.Title, out titleToken ) )
        m_title = BookmarkExtractor.ResolveTitleToken( document, titleToken );

      IToken formatToken;
      if( dict.TryGetValue( NameToken.Formatting, out formatToken ) )
      {
        NumberToken formatNumber = formatToken as NumberToken;
        if( formatNumber != null )
        {
          // Formatting is a bit field where 2 means bold and 1 italic, so 3 gives both and 0
          // neither; GetNumberFormFormattingFlags produces the same values when writing.
          m_isBold = ( ( (int)formatNumber.Data & 2 ) != 0 );
          m_isItalic = ( ( (int)formatNumber.Data & 1 ) != 0 );
        }
      }

      IToken colorToken;
      if( dict.TryGetValue( NameToken.Color, out colorToken ) )
      {
        ArrayToken colorArr = colorToken as ArrayToken;
        if( colorArr != null )
          m_titleColor = DeviceRGBColorSpace.ColorFromParameters( colorArr.Data );
      }

      IToken expandToken;
      if( dict.TryGetValue( NameToken.Count, out expandToken ) )
      {
        NumberToken arr = expandToken as NumberToken;
        // Only a positive value means expanded; -3 or 0 read as collapsed.
        if( arr != null )
          m_isExpanded = arr.Data > 0;

      }
    }

    #endregion

    #region Public Properties

    public BookmarkCollection Children
    {
      get;
    }

    public PdfDestination Destination
    {
      get
      {
        return m_destination;
      }
      set
      {
        // Assigning an equal destination leaves the dirty flag alone; the other setters mark the
        // entry dirty even when the value is unchanged.
        if( PdfDestination.Equals( m_destination, value ) )
          return;

        m_destination = value;
        this.SetIsDirty( true );

      }
    }

    public bool IsBold
    {
      get
      {
        return m_isBold;
      }
      set
      {
        m_isBold = value;
        this.SetIsDirty( true );
      }
    }

    public bool IsItalic
    {
      get
      {
        return m_isItalic;
      }
      set
      {
        m_isItalic = value;
        this.SetIsDirty( true );
      }
    }

    public bool IsExpanded
    {
      get
      {
        return m_isExpanded;
      }
      set
      {
        m_isExpanded = value;
        this.SetIsDirty( true );
      }
    }

    public bool IsLeaf
    {
      get
      {
        return ( Children == null ) || ( Children.Count == 0 );
      }
    }

    /// <summary>
    /// Counts depth through ParentBookmark: a top-level entry is 1, its children 2, and so on.
    /// </summary>
    public int Level
    {
      get
      {
        if( ParentBookmark != null )
          return ParentBookmark.Level + 1;

        return 1;
      }
    }

    public string Title
    {
      get
      {
        return m_title;
      }
      set
      {
        if( string.IsNullOrEmpty( value ) )
          throw new ArgumentNullException( "value" );

        m_title = value;
        this.SetIsDirty( true );
      }
    }

    public Color TitleColor
    {
      get
      {
        return m_titleColor;
      }
      set
      {
        m_titleColor = value;
        this.SetIsDirty( true );
      }
    }

    #endregion

    internal Bookmark ParentBookmark
    {
      get;
      set;
    }

    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Zero-based position of the destination page in its document's Pages, or null when there is
    /// no destination or page. Throws if that page was removed from the document.
    /// </summary>
    internal int? TargetPageIndex
    {
      get
      {
        Page targetPage = this.Destination?.Page;
        if( targetPage == null )
          return null;

        int pageIndex = targetPage.Document.Pages.IndexOf( targetPage );
        if( pageIndex < 0 )
          throw new InvalidOperationException( "The bookmark target page is no longer contained in its document." );

        return pageIndex;
      }
    }

    #region Public Methods

    /// <summary>
    /// True when this entry, its Children collection, or any child reports a change; Write uses
    /// this to decide whether permission is needed.
    /// </summary>
    internal bool IsDirty()
    {
      return m_isDirty || this.Children.IsDirty() || this.Children.IsAnyBookmarkDirty();
    }

    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
    }

    internal void SetObjectReference( IndirectObjectReference objReference )
    {
      this.ObjectReference = objReference;
    }

    /// <returns>The new head indirectObject written in the writing.</returns>
    internal IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, SaveOptions saveOptions )
    {
      // Validation comes first, so an invalid destination stops the write before any object is
      // emitted.
      this.Destination?.Validate( pdfDoc );

      DictionaryToken bookmarkDict;
      var objectTokensCreated = new List<ObjectToken>();
      // isDirty decides whether this entry's own dictionary is rewritten, and it ignores changes
      // found only in descendants, which Children.Write handles.
      bool isDirty = pdfDoc.IsNewObject( this.ObjectReference ) || m_isDirty || this.Children.IsDirty() || saveOptions.FullRewrite();

      // changed also counts descendant changes but only triggers the permission check; a full
      // rewrite alone does not require the assemble permission.
      bool changed = pdfDoc.IsNewObject( this.ObjectReference ) || IsDirty() || Children.IsDirty();
      if( changed )
        pdfDoc.EnsurePermission( Permissions.AssembleDocument, "Create bookmarks" );

      if( isDirty )
      {
        ObjectToken actionObjectToken = null;

        if( this.Destination != null )
        {
          Dictionary<NameToken, IToken> actionToken = new Dictionary<NameToken, IToken>()
          {
            {NameToken.Action_Subtype, NameToken.GoTo },
            {NameToken.Action_Dest, this.Destination.GetToken( pdfDoc )}
          };

          // The action object gets a fresh reference on every write, and the entry's dictionary
          // points to it through Action_Dict.
          actionObjectToken = WriterHelper.WriteObjectToken( stream, pdfDoc.GetNewIndirectObjectReference(), new DictionaryToken( actionToken ), saveOptions.WriteContext );
          objectTokensCreated.Add( actionObjectToken );
        }

        // A top-level entry needs the outline root's reference for its Parent link, so one is
        // allocated on the catalog when none exists yet.
        if( pdfDoc.Catalog.BookmarksObjReference == null && ParentBookmark == null )
          pdfDoc.Catalog.BookmarksObjReference = pdfDoc.GetNewIndirectObjectReference();

        Dictionary<NameToken, IToken> dict = new Dictionary<NameToken, IToken>()
        {
          {NameToken.Title, new StringToken(Title)},
          {NameToken.Parent, new IndirectObjectReferenceToken((ParentBookmark == null) ? pdfDoc.Catalog.BookmarksObjReference : ParentBookmark.ObjectReference) },
          {NameToken.Formatting, new NumberToken( GetNumberFormFormattingFlags(IsItalic, IsBold)) },
          {NameToken.Color, Color.GetArrayTokenFromColor( TitleColor ) }
        };

        if( actionObjectToken != null )
          dict[ NameToken.Action_Dict ] = new IndirectObjectReferenceToken( actionObjectToken.IndirectObjectReference );

        // Siblings are the document's top-level bookmarks or the parent's children. Prev and Next
        // use the neighbours' ObjectReference, so those must already be set. With siblings A, B
        // and C, B links to A and C, A links only to B, and C only to B.
        var bookmarksList = ( ParentBookmark == null ) ? pdfDoc.Bookmarks : ParentBookmark.Children;
        int curIndex = bookmarksList.ToList().IndexOf( this );

        if( ( bookmarksList.First() != this ) && ( curIndex >= 1 ) )
          dict[ NameToken.Prev ] = new IndirectObjectReferenceToken( bookmarksList[ curIndex - 1 ].ObjectReference );

        if( ( bookmarksList.Last() != this ) && ( curIndex < ( bookmarksList.Count - 1 ) ) )
          dict[ NameToken.Next ] = new IndirectObjectReferenceToken( bookmarksList[ curIndex + 1 ].ObjectReference );

        if( Children.Count > 0 )
        {
          dict[ NameToken.First ] = new IndirectObjectReferenceToken( Children.First().ObjectReference );
          dict[ NameToken.Last ] = new IndirectObjectReferenceToken( Children.Last().ObjectReference );

          // Only direct children are counted, negated when collapsed: three children give 3 when
          // expanded or -3 when collapsed.
          dict[ NameToken.Count ] = new NumberToken( ( IsExpanded ? Children.Count : -Children.Count ) );
        }

        bookmarkDict = new DictionaryToken( dict );

        // Written under the existing ObjectReference, so links from siblings and children to this
        // entry stay valid; that reference must be set before Write.
        ObjectToken objToken = WriterHelper.WriteObjectToken( stream, ObjectReference, bookmarkDict, saveOptions.WriteContext );
        objectTokensCreated.Add( objToken );
        this.SetIsDirty( false );
      }

      // Children are written whether or not this entry was rewritten, so a change deep in the tree
      // is still saved.
      objectTokensCreated.AddRange( Children.Write( stream, pdfDoc, saveOptions ) );

      return objectTokensCreated;

    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Inverse of the reading in the loading constructor: italic adds 1 and bold adds 2, so both
    /// give 3.
    /// </summary>
    private static int GetNumberFormFormattingFlags( bool isItalic, bool isBold )
    {
      int value = 0;
      if( ( isItalic ) )
        value |= 1;

      if( ( isBold ) )
        value |= 2;

      return value;
    }

    #endregion
  }
}
