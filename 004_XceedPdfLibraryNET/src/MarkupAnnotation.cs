/*
 * Holds the shared state of a page markup annotation (author, colour, opacity, subject, message,
 * lock bit and popup placement) and writes it into annotation dictionaries. Each public setter
 * ignores an unchanged value and otherwise raises a dirty flag. Write checks that flag, stamps
 * ModifiedDate, calls the subclass's WriteCore and then clears the flag. WriteCore implementations
 * merge WriteMarkupProperties and WritePopupProperties into the dictionary they emit. A loaded
 * annotation receives its page and object reference through the constructor, and a new one through
 * Initialize; one of the two must happen before Write or Reply can run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public abstract class MarkupAnnotation
  {
    #region +Author
    public string Author
    {
      get
      {
        return ( m_author );
      }

      // Assigning the current value leaves the dirty flag alone, so re-setting a loaded value does
      // not force a rewrite; the other setters follow the same pattern.
      set
      {
        if( m_author == value )
          return;

        m_author = value;
        m_isDirty = true;
      }
    }
    #endregion

    #region +Color
    public Color? Color
    {
      get
      {
        return ( m_color );
      }

      set
      {
        if( m_color == value )
          return;

        m_color = value;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +Flags
    /// <summary>
    /// Annotations created in code start with only the Print bit set.
    /// </summary>
    internal AnnotationFlags Flags
    {
      get;
      set;
    } = AnnotationFlags.Print;
    #endregion

    #region +IsLocked
    public bool IsLocked
    {
      get
      {
        return ( Flags & AnnotationFlags.Locked ) != 0;
      }

      set
      {
        // Only the Locked bit is toggled. Example: with Flags = Print, setting true gives
        // Print|Locked, and setting false clears just Locked, returning to Print.
        AnnotationFlags flags = ( value ? Flags | AnnotationFlags.Locked : Flags & ~AnnotationFlags.Locked );

        if( Flags == flags )
          return;

        Flags = flags;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +IsPopupOpen
    public bool IsPopupOpen
    {
      get
      {
        return ( m_isPopupOpen );
      }

      set
      {
        if( m_isPopupOpen == value )
          return;

        m_isPopupOpen = value;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +Message
    public string Message
    {
      get
      {
        return ( m_message );
      }

      set
      {
        if( m_message == value )
          return;

        m_message = value;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +ModifiedDate
    /// <summary>
    /// Set to the current time for annotations built in code and taken from the file for loaded
    /// ones; Write refreshes it only when the annotation is dirty.
    /// </summary>
    public DateTime? ModifiedDate
    {
      get;
      private set;
    }
    #endregion

    #region +Opacity
    public double Opacity
    {
      get
      {
        return ( m_opacity );
      }

      set
      {
        // Validation runs before the equality test, so even an unchanged value goes through
        // GraphicsState.ValidateAlpha.
        GraphicsState.ValidateAlpha( value );

        if( m_opacity == value )
          return;

        m_opacity = value;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +PopupBounds
    public Rectangle PopupBounds
    {
      get
      {
        return ( m_popupBounds );
      }

      set
      {
        if( m_popupBounds == value )
          return;

        m_popupBounds = value;
        // Clearing the cached array makes WritePopupProperties rebuild the popup Rect from these
        // bounds instead of writing the array read from the file.
        LoadedPopupRect = null;
        SetIsDirty( true );
      }
    }
    #endregion

    #region +Replies
    public IEnumerable<Comment> Replies
    {
      get
      {
        // Yields an empty sequence rather than null while the annotation is not attached to a
        // page.
        return ( Page?.GetReplies( this ) ?? Enumerable.Empty<Comment>() );
      }
    }
    #endregion

    #region +Subject
    public string Subject
    {
      get
      {
        return ( m_subject );
      }

      set
      {
        if( m_subject == value )
          return;

        m_subject = value;
        SetIsDirty( true );
      }
    }
    #endregion

    /// <summary>
    /// When false, Write returns an empty list and nothing is emitted for this annotation.
    /// </summary>
    internal abstract bool CanWrite { get; }

    #region +ObjectReference
    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }
    #endregion

    #region +Page
    internal Page Page
    {
      get;
      private set;
    }
    #endregion

    #region +LoadedInReplyToReference
    internal IndirectObjectReference LoadedInReplyToReference
    {
      get;
      set;
    }
    #endregion

    #region +LoadedReplyType
    internal NameToken LoadedReplyType
    {
      get;
      set;
    }
    #endregion

    #region +PopupObjectReference
    internal IndirectObjectReference PopupObjectReference
    {
      get;
      set;
    }
    #endregion

    #region +LoadedPopupRect
    /// <summary>
    /// Holds the popup Rect as read from the file or as last built; later saves reuse it, so an
    /// untouched popup keeps its coordinates.
    /// </summary>
    internal ArrayToken LoadedPopupRect
    {
      get;
      set;
    }
    #endregion

    #region fields

    string m_author;
    Color? m_color;
    string m_message;
    double m_opacity;
    Rectangle m_popupBounds = Rectangle.Empty;
    string m_subject;
    bool m_isPopupOpen;
    bool m_isDirty;

    static readonly Size DefaultPopupSize = new Size( 180, 90 );

    #endregion

    #region public methods

    public Comment Reply( string message )
    {
      if( message == null )
        throw new ArgumentNullException( nameof( message ) );

      if( Page == null )
        throw new InvalidOperationException( "The comment must belong to a page before receiving replies." );

      return ( Page.AddReply( this, message ) );
    }

    #endregion

    #region constructors

    /// <summary>
    /// Used for annotations created in code: opacity starts at 1, Author stays null, and Page and
    /// ObjectReference remain unset until Initialize.
    /// </summary>
    internal MarkupAnnotation( string subject, string message, Color? color )
    {
      //Appearance
      m_color = color;

      //Markup
      m_message = message;
      m_opacity = 1;
      ModifiedDate = DateTime.Now;
      m_subject = subject;
    }

    /// <summary>
    /// Used when reading an existing annotation; the fields are assigned directly, so the dirty
    /// flag stays false.
    /// </summary>
    internal MarkupAnnotation( string author, Color? color, double opacity, string subject, string message, DateTime? modifiedDate, IndirectObjectReference objReference, Page page )
    {
      //Appearance
      m_author = author;
      m_color = color;

      //Markup
      m_opacity = opacity;
      m_subject = subject;
      m_message = message;
      ModifiedDate = modifiedDate;
      ObjectReference = objReference;
      Page = page;
    }

    #endregion

    #region internal methods

    /// <summary>
    /// Attaches the annotation to a page and gives it a fresh indirect object reference from the
    /// document, which Write and the popup's Parent entry rely on.
    /// </summary>
    internal virtual void Initialize( Page page )
    {
      Page = page;
      ObjectReference = page.Document.GetNewIndirectObjectReference();
    }

    /// <summary>
    /// Compares the shared fields only; ModifiedDate, Page, the object references and any flag bits
    /// other than Locked take no part.
    /// </summary>
    protected bool HasSameMarkupProperties( MarkupAnnotation other )
    {
      return Author == other.Author &&
             Color == other.Color &&
             Message == other.Message &&
             Opacity == other.Opacity &&
             Subject == other.Subject &&
             IsLocked == other.IsLocked &&
             IsPopupOpen == other.IsPopupOpen &&
             PopupBounds == other.PopupBounds;
    }

    protected int GetMarkupPropertiesHashCode()
    {
      // Uses the 17/31 combination over the same fields HasSameMarkupProperties compares, so equal
      // annotations hash alike; null strings add 0, and unchecked lets the products wrap instead
      // of throwing on overflow.
      return ( unchecked( ( ( ( ( ( ( ( ( ( ( ( ( ( 17 * 31 ) + ( Author?.GetHashCode() ?? 0 ) ) * 31 ) + Color.GetHashCode() ) * 31 ) + ( Message?.GetHashCode() ?? 0 ) ) * 31 ) + Opacity.GetHashCode() ) * 31 ) + ( Subject?.GetHashCode() ?? 0 ) ) * 31 + IsLocked.GetHashCode() ) * 31 + IsPopupOpen.GetHashCode() ) * 31 + PopupBounds.GetHashCode() ) ) );
    }

    internal void WritePopupProperties( Stream stream, SaveOptions saveOptions, Rectangle annotationBounds, IDictionary<NameToken, IToken> dictionary, IList<ObjectToken> newObjectTokens )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( nameof( saveOptions ) );
      if( dictionary == null )
        throw new ArgumentNullException( nameof( dictionary ) );
      if( newObjectTokens == null )
        throw new ArgumentNullException( nameof( newObjectTokens ) );

      // Nothing is written when no popup was loaded, the popup is closed, there is no message and
      // no bounds were set.
      if( PopupObjectReference == null &&
          !IsPopupOpen &&
          string.IsNullOrEmpty( Message ) &&
          PopupBounds.IsEmpty )
        return;

      // A cached Rect takes precedence over PopupBounds; the PopupBounds setter clears the cache,
      // so changes made by the user still take effect.
      ArrayToken popupRect = LoadedPopupRect;
      if( popupRect == null )
      {
        Rectangle rect = PopupBounds;
        if( rect.IsEmpty )
          rect = new Rectangle( new Point( Page.PageSettings.Width, annotationBounds.Top ), DefaultPopupSize );

        popupRect = WriterHelper.CreateBoxArrayToken( rect.ToUserSpace( Page.UserSpace ) );
        LoadedPopupRect = popupRect;
      }

      if( PopupObjectReference == null )
        PopupObjectReference = Page.Document.GetNewIndirectObjectReference();

      // Parent points back to this annotation, so ObjectReference must already be set.
      Dictionary<NameToken, IToken> popupDict = new Dictionary<NameToken, IToken>
      {
        { NameToken.Type, NameToken.Annot },
        { NameToken.Subtype, NameToken.Popup },
        { NameToken.Rect, popupRect },
        { NameToken.Parent, new IndirectObjectReferenceToken( ObjectReference ) },
        { NameToken.Open, IsPopupOpen ? BooleanToken.True : BooleanToken.False }
      };

      ObjectToken popupObj =
          WriterHelper.WriteObjectToken( stream, PopupObjectReference,
          new DictionaryToken( popupDict ),
          saveOptions.WriteContext );

      newObjectTokens.Add( popupObj );

      // This sets the /Popup link in the caller's dictionary, so it must run before the caller
      // writes that dictionary, as TextMarkup.WriteCore does.
      dictionary[ NameToken.Popup ] = new IndirectObjectReferenceToken( PopupObjectReference );
    }

    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( nameof( saveOptions ) );

      var newObjectTokens = new List<ObjectToken>();
      if( !CanWrite )
        return ( newObjectTokens );

      // The permission check runs before any output is produced and only for new or changed
      // annotations, so re-saving untouched ones does not require it.
      bool isNew = Page.Document.IsNewObject( ObjectReference );
      bool isDirty = IsDirty();
      if( isNew || isDirty )
        Page.Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify annotations" );
      // An untouched annotation that already exists in the file is skipped unless the save asks
      // for a full rewrite.
      if( !isNew && !isDirty && !saveOptions.FullRewrite() )
        return ( newObjectTokens );

      // Only edits restamp the date, so a brand-new annotation keeps its construction time. The
      // stamp comes before WriteCore so that WriteMarkupProperties emits it.
      if( isDirty )
        ModifiedDate = DateTime.Now;

      WriteCore( stream, saveOptions, newObjectTokens );

      // The flag is cleared only after WriteCore returns, so if writing throws, the annotation
      // stays dirty.
      SetIsDirty( false );

      return ( newObjectTokens );
    }

    internal abstract void WriteCore( Stream stream, SaveOptions saveOptions, IList<ObjectToken> newObjectTokens );

    internal void WriteMarkupProperties( IDictionary<NameToken, IToken> dictionary, Color defaultColor )
    {
      if( dictionary == null )
        throw new ArgumentNullException( nameof( dictionary ) );

      // Colour and opacity are always written; a null Color falls back to the default the subclass
      // passes in.
      dictionary[ NameToken.Color ] = Xceed.PdfLibrary.NET.Color.GetArrayTokenFromColor( Color ?? defaultColor );

      dictionary[ NameToken.AnnotationOpacity ] = new NumberToken( Opacity );

      if( !string.IsNullOrEmpty( Author ) )
        dictionary[ NameToken.AnnotationTitle ] = new StringToken( Author );
      if( !string.IsNullOrEmpty( Subject ) )
        dictionary[ NameToken.AnnotationSubject ] = new StringToken( Subject );
      if( ModifiedDate.HasValue )
        dictionary[ NameToken.Modified ] = new StringToken( WriterHelper.ToPdfDateString( ModifiedDate.Value ) );
      // Unlike Author and Subject, an empty message is still written; only a null message is left
      // out.
      if( Message != null )
        dictionary[ NameToken.Contents ] = new StringToken( Message );

      dictionary[ NameToken.AnnotationFlags ] = new NumberToken( ( int )Flags );

      if( LoadedInReplyToReference != null )
      {
        dictionary[ NameToken.InReplyTo ] = new IndirectObjectReferenceToken( LoadedInReplyToReference );

        // The reply type is written only together with InReplyTo.
        if( LoadedReplyType != null )
          dictionary[ NameToken.ReplyType ] = LoadedReplyType;
      }
    }

    internal void LoadPopup( IDictionary<NameToken, IToken> dictionary )
    {
      if( dictionary == null )
        throw new ArgumentNullException( nameof( dictionary ) );

      NameToken subtypeName = AnnotationReader.ReadToken<NameToken>( dictionary, NameToken.Subtype );
      // The annotation's own Open entry counts only for the Text subtype; the popup's Open entry
      // read below overrides it.
      m_isPopupOpen = Equals( NameToken.Text, subtypeName ) &&
          ( AnnotationReader.ReadToken<BooleanToken>( dictionary, NameToken.Open )?.Data ?? false );

      var popupRefToken = AnnotationReader.ReadToken<IndirectObjectReferenceToken>( dictionary, NameToken.Popup );
      // Popup state is reset first, so a dictionary without a popup leaves no values behind from
      // an earlier load.
      PopupObjectReference = popupRefToken?.Data;
      LoadedPopupRect = null;
      m_popupBounds = Rectangle.Empty;

      if( popupRefToken == null )
        return;

      // If the reference does not resolve to a dictionary, PopupObjectReference is still kept but
      // the bounds stay empty.
      var popupDict = ( AnnotationReader.ResolveToken( Page, popupRefToken ) as DictionaryToken )?.Data;
      if( popupDict == null )
        return;

      BooleanToken popupOpen = AnnotationReader.ReadToken<BooleanToken>( popupDict, NameToken.Open );
      if( popupOpen != null )
        m_isPopupOpen = popupOpen.Data;

      IToken popupRectEntry;
      if( popupDict.TryGetValue( NameToken.Rect, out popupRectEntry ) )
      {
        LoadedPopupRect = AnnotationReader.ResolveToken( Page, popupRectEntry ) as ArrayToken;

        Rectangle popupRect;
        if( LoadedPopupRect != null &&
            AnnotationReader.TryReadBounds( new Dictionary<NameToken, IToken> { { NameToken.Rect, LoadedPopupRect } }, Page.PageSpace, out popupRect ) )
        {
          // Fields are assigned directly instead of through the setters, so loading neither marks
          // the annotation dirty nor clears LoadedPopupRect.
          m_popupBounds = popupRect;
        }
      }
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
    }
    #endregion
  }
}
