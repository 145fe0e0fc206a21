/*
 * Exposes comments at two levels: a document-wide collection that gathers each page's comments,
 * and a per-page collection that is filled from the page's existing annotations when it is
 * created. The page collection adds new comments, hides replies from its visible list and removes
 * comments inside a region. On any change it drops its own cache and the document collection's
 * cache, so both rebuild on next access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  #region CommentCollection class

  public class CommentCollection : MarkupAnnotationCollection<Comment>
  {
    internal CommentCollection( PdfDocument document )
      : base( document )
    {
    }

    /// <summary>
    /// Ties the document collection to each page's own comment list, which the base class uses for
    /// gathering and for removal.
    /// </summary>
    internal override PageMarkupAnnotationCollection<Comment> GetPageCollection( Page page )
    {
      return page.Comments;
    }
  }

  #endregion CommentCollection class

  #region PageCommentCollection class

  public class PageCommentCollection : PageMarkupAnnotationCollection<Comment>
  {
    private List<Comment> m_rootComments;

    /// <summary>
    /// Existing comments are extracted from the page once, when the collection is built.
    /// </summary>
    internal PageCommentCollection( Page page ) : base( page, CommentExtractor.ExtractCommentsFromPage( page ) ) { }

    /// <summary>
    /// Adds a new comment to the page.
    /// </summary>
    /// <param name="message"> The message of this comment. </param>
    /// <param name="location"> The position of the comment on the page. </param>
    /// <exception cref="ArgumentNullException"><paramref name="message"/> is null.</exception>
    /// <returns>The newly added comment.</returns>
    public Comment Add( string message, Point location )
    {
      if( message == null )
        throw new ArgumentNullException( "message" );

      var comment = new Comment( message, location );
      AddCore( comment );
      return comment;
    }

    /// <summary>
    /// Both caches are dropped together; otherwise the document-wide list would keep stale entries
    /// after a page change.
    /// </summary>
    internal override void InvalidateDocumentCollection()
    {
      m_rootComments = null;
      this.Page.Document.Comments.Invalidate();
    }

    internal override IList<Comment> GetVisibleItems()
    {
      if( m_rootComments != null )
        return m_rootComments;

      // Only comments with no InReplyTo are visible, while replies stay in AllItems; the result is
      // cached until InvalidateDocumentCollection runs.
      m_rootComments = AllItems.Where( ( comment ) => comment.InReplyTo == null ).ToList();
      return m_rootComments;
    }

    internal bool RemoveContent( Rectangle area, PartialElementHandling partialElementHandling )
    {
      // Empty or non-positive areas remove nothing and report no change.
      if( area.IsEmpty || ( area.Width <= 0 ) || ( area.Height <= 0 ) )
        return false;

      // Matches are copied into an array first, so removing them does not change the sequence
      // being enumerated.
      var elementsToRemove = this.Where( ( comment ) => Page.ShouldRemoveElement( comment.Bounds, area, partialElementHandling ) ).ToArray();

      // Ends up true if at least one removal succeeded.
      bool modified = false;
      foreach( var elementToRemove in elementsToRemove )
        modified |= this.Remove( elementToRemove );

      return modified;
    }
  }

  #endregion PageCommentCollection class
}
