/*
 * Models a sticky-note text annotation: a message placed at a point in a 20 by 20 icon box, with
 * an icon choice and an optional parent it replies to. New comments are built from a message and a
 * location, and loaded ones from values read from the page together with their object reference.
 * The Icon and Location setters mark the annotation dirty only on a real change. WriteCore later
 * turns this state into an Annot dictionary of subtype Text, adds the inherited markup, reply and
 * popup entries, and emits the object. Equality and hashing compare content rather than identity.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  #region Comment class

  /// <summary>
  /// Represents a comment annotation.
  /// </summary>
  public sealed class Comment : MarkupAnnotation, IEquatable<Comment>
  {
    /// <summary>
    /// Passed to the base constructor for new comments and to WriteMarkupProperties when writing.
    /// </summary>
    public static readonly Color DefaultColor = new Color( 255, 238, 88 ); //pale yellow
    internal static readonly CommentIcon DefaultIcon = CommentIcon.Comment;
    /// <summary>
    /// Every comment created from a point gets this size; moving a comment keeps whatever size its
    /// bounds already have.
    /// </summary>
    private static readonly Size DefaultIconSize = new Size( 20.0, 20.0 );

    /// <summary>
    /// Its top-left corner is the public Location; its size is 20 by 20 for created comments, or
    /// whatever was read for loaded ones.
    /// </summary>
    private Rectangle m_bounds;
    private CommentIcon m_icon;

    #region Constructor

    /// <summary>
    /// Used for comments added by code: the author is empty, the color is DefaultColor and the icon
    /// is DefaultIcon. The null check runs after the base constructor, which has already received
    /// the message.
    /// </summary>
    internal Comment( string message, Point location ) : base( string.Empty, message, DefaultColor )
    {
      if( message == null )
        throw new ArgumentNullException( "message" );

      Point.ValidatePoint( location, "location" );

      m_bounds = new Rectangle( location, DefaultIconSize );
      m_icon = DefaultIcon;
    }

    /// <summary>
    /// Used for comments read from a file; values are stored as given, and the reference and page
    /// tie the comment to its existing object.
    /// </summary>
    internal Comment
    (
      string message,
      string author,
      Color? color,
      double opacity,
      Rectangle bounds,
      CommentIcon icon,
      string subject,
      DateTime? modifiedDate,
      IndirectObjectReference objReference,
      Page page
    )
      : base( author, color, opacity, subject, message, modifiedDate, objReference, page )
    {
      m_bounds = bounds;
      m_icon = icon;
    }

    #endregion Constructor

    #region Public Properties

    /// <summary>
    /// Gets or sets the icon of the comment.
    /// </summary>
    public CommentIcon Icon
    {
      get
      {
        return m_icon;
      }
      set
      {
        // Skipping equal values keeps an unchanged document from being marked for rewrite.
        if( m_icon == value )
          return;

        m_icon = value;
        this.SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets or sets a reference to another comment to which this comment is a reply.
    /// </summary>
    /// <value> The <see cref="Comment"/> to which this comment is a reply or <b>null</b> if this comment is not a reply. </value>
    public MarkupAnnotation InReplyTo
    {
      // Set only inside the library; a non-null value makes the comment a reply, which keeps it
      // out of the page's root list and adds reply entries when it is written.
      get;
      internal set;
    }

    /// <summary>
    /// Gets or sets the location of the comment.
    /// </summary>
    /// <exception cref="ArgumentNullException">
    /// The location is null.
    /// </exception>
    public Point Location
    {
      get
      {
        return m_bounds.TopLeft;
      }
      set
      {
        Point.ValidatePoint( value, "value" );

        // Equal points return early, so only an actual move raises the dirty flag.
        if( this.Location == value )
          return;

        // Only the corner changes and the box keeps its size; e.g. moving a 20 by 20 comment to
        // (100, 50) gives a box at (100, 50) that is still 20 by 20.
        m_bounds = new Rectangle( value, m_bounds.Size );
        this.SetIsDirty( true );
      }
    }

    internal Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
    }

    #endregion Public Properties

    #region Comparison

    public static bool operator ==( Comment comment1, Comment comment2 )
    {
      return Equals( comment1, comment2 );
    }

    public static bool operator !=( Comment comment1, Comment comment2 )
    {
      return !( comment1 == comment2 );
    }

    /// <summary>
    /// Returns if both specified comments are considered equal.
    /// </summary>
    public static bool Equals( Comment comment1, Comment comment2 )
    {
      // Covers both the same instance and two nulls.
      if( ReferenceEquals( comment1, comment2 ) )
        return true;

      if( ReferenceEquals( comment1, null ) || ReferenceEquals( comment2, null ) )
        return false;

      // Value comparison: distinct instances with matching markup properties, bounds and icon are
      // equal.
      return comment1.HasSameMarkupProperties( comment2 )
        && ( comment1.Bounds == comment2.Bounds )
        && ( comment1.Icon == comment2.Icon );
    }

    /// <summary>
    /// Returns if the specified object is considered equal to the current comment.
    /// </summary>
    public override bool Equals( object obj )
    {
      Comment objAsComment = obj as Comment;
      return ( objAsComment != null ) && Comment.Equals( this, objAsComment );
    }

    /// <summary>
    /// Returns if the specified comment is considered equal to the current comment.
    /// </summary>
    public bool Equals( Comment other )
    {
      return Comment.Equals( this, other );
    }

    /// <summary>
    /// Returns the hash code for the comment.
    /// </summary>
    public override int GetHashCode()
    {
      // Combines the same three parts that Equals compares, multiplying by 31 at each step, so
      // equal comments give equal hashes; because Icon and Location are settable, a comment's hash
      // changes when either of them changes.
      return ( ( ( ( GetMarkupPropertiesHashCode() * 31 )
        + Bounds.GetHashCode() ) * 31 )
        + Icon.GetHashCode() );
    }

    #endregion Comparison

    #region Write methods

    internal override bool CanWrite
    {
      get
      {
        // A comment whose bounds equal Rectangle.Empty is not written, and a parent in that state
        // makes WriteReplyProperties throw.
        return Bounds != Rectangle.Empty;
      }
    }

    internal override void WriteCore( Stream stream, SaveOptions saveOptions, IList<ObjectToken> newObjectTokens )
    {
      // Bounds are kept in the library's page coordinates and are converted to the page's PDF user
      // space before becoming the Rect entry, so Page must be set at this point.
      PdfRectangle pdfBounds = this.Bounds.ToUserSpace( this.Page.UserSpace );
      var dictionary = new Dictionary<NameToken, IToken>
      {
        { NameToken.Type, NameToken.Annot },
        { NameToken.Subtype, NameToken.Text },
        { NameToken.Rect, WriterHelper.CreateBoxArrayToken( pdfBounds ) },
        { NameToken.Name, GetIconNameTokenFromIcon( this.Icon ) },
        { NameToken.Open, IsPopupOpen ? BooleanToken.True : BooleanToken.False }
      };

      // Every entry must be in the dictionary before WriteObjectToken serializes it; entries added
      // after that call would not be written.
      WriteMarkupProperties( dictionary, DefaultColor );
      WriteReplyProperties( dictionary );

      // The popup helper receives the stream and the token list, so it can write its own objects
      // as well as add entries.
      WritePopupProperties( stream, saveOptions, this.Bounds, dictionary, newObjectTokens );

      var objectToken = WriterHelper.WriteObjectToken( stream, ObjectReference, new DictionaryToken( dictionary ), saveOptions.WriteContext );
      // Appended so that the caller receives every object written for this comment.
      newObjectTokens.Add( objectToken );
    }

    #endregion Write methods

    #region Private Static Methods

    /// <summary>
    /// Maps a name read from the file to an icon; any unrecognized name, as well as the Note name
    /// itself, falls through to Note.
    /// </summary>
    internal static CommentIcon GetIconFromIconNameToken( string iconName )
    {
      if( iconName == NameToken.Paragraph.Data )
        return CommentIcon.Paragraph;

      if( iconName == NameToken.NewParagraph.Data )
        return CommentIcon.NewParagraph;

      if( iconName == NameToken.Help.Data )
        return CommentIcon.Help;

      if( iconName == NameToken.Comment.Data )
        return CommentIcon.Comment;

      if( iconName == NameToken.Key.Data )
        return CommentIcon.Key;

      if( iconName == NameToken.Insert.Data )
        return CommentIcon.Insert;

      //Note is the default icon for a comment annotation when the name is not recognized.
      return CommentIcon.Note;
    }

    /// <summary>
    /// The inverse of the mapping above for the seven known icons; any other enum value throws
    /// NotSupportedException at write time.
    /// </summary>
    private static NameToken GetIconNameTokenFromIcon( CommentIcon icon )
    {
      switch( icon )
      {
        case CommentIcon.Paragraph:
          return NameToken.Paragraph;

        case CommentIcon.NewParagraph:
          return NameToken.NewParagraph;

        case CommentIcon.Help:
          return NameToken.Help;

        case CommentIcon.Comment:
          return NameToken.Comment;

        case CommentIcon.Key:
          return NameToken.Key;

        case CommentIcon.Insert:
          return NameToken.Insert;

        case CommentIcon.Note:
          return NameToken.Note;

        default:
          throw new NotSupportedException( "Comment icon is not supported." );
      }
    }

    #endregion Private Static Methods

    private void WriteReplyProperties( IDictionary<NameToken, IToken> dictionary )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      MarkupAnnotation inReplyTo = this.InReplyTo;
      if( inReplyTo == null )
        return;

      // A reply may only point at an annotation on its own page; otherwise saving throws
      // InvalidOperationException.
      if( inReplyTo.Page != this.Page )
        throw new InvalidOperationException( "A reply and its parent must belong to the same page." );

      // The IRT entry is an indirect reference, so the parent needs an object reference and must
      // itself be writable.
      if( !inReplyTo.CanWrite || inReplyTo.ObjectReference == null )
        throw new InvalidOperationException( "The parent annotation must have writable content and an object reference." );

      dictionary[ NameToken.InReplyTo ] = new IndirectObjectReferenceToken( inReplyTo.ObjectReference );

      // RT is set to R only when no in-reply-to reference was loaded, so replies set up in code
      // get the entry and replies that came with a loaded reference get none here.
      if( this.LoadedInReplyToReference == null )
        dictionary[ NameToken.ReplyType ] = NameToken.Reply;
    }
  }

  #endregion Comment class
}
