/*
 * Models a link annotation: a rectangle on a page that points either to an external URL or to a
 * destination in the same document, with a border and a highlight style. Setting Url clears
 * Destination and the reverse, and every setter marks the hyperlink dirty. A hyperlink gets its
 * page and object reference from Initialize, which a page collection calls when adding it, or
 * directly from the loading constructor. Write then emits a Link annotation dictionary, a separate
 * URI action object for URL links, and an empty appearance stream for standard-profile saves.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents an hyperlink.
  /// </summary>
  public class Hyperlink : IEquatable<Hyperlink>
  {
    #region Private fields
    // If Url is not null, the hyperlink points to an external url.
    private string m_url;

    //If destination is not null it points to an internal destination of the
    //file.
    private PdfDestination m_destination;

    // The rectangle of the bounding box of the Hyperlink.
    private Rectangle m_bounds;

    // The border of an Hyperlink.
    private HyperlinkBorder m_border;

    // The way the hyperlink are highlighted when the mouse is over them.
    private HighlightStyle m_highlightStyle;

    // Whether the hyperlink has been modified since load.
    private bool m_isDirty;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a <see cref="Hyperlink"/> with the specified Rectangle and URL.
    /// </summary>
    /// <param name="url">The URL.</param>
    /// <param name="rect">The bounds of the hyperlink.</param>
    public Hyperlink( string url, Rectangle rect )
      : this( rect )
    {
      m_url = url;
    }

    /// <summary>
    /// Initializes a <see cref="Hyperlink"/> with the specified Rectangle 
    /// and <see cref="PdfDestination"/>. The route to an internal
    /// <see cref="PdfDestination">destination</see> will be created to 
    /// route to another part of the currently-loaded <see cref="PdfDocument"/>.
    /// </summary>
    /// <param name="destination">The Pdf destination.</param>
    /// <param name="rect">The bounds of the hyperlink.</param>
    public Hyperlink( PdfDestination destination, Rectangle rect )
      : this( rect )
    {
      m_destination = destination;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Hyperlink"/> class with the specified bounds.
    /// </summary>
    /// <param name="rect">The bounds of the hyperlink.</param>
    internal Hyperlink( Rectangle rect )
    {
      // Every constructor chains here, so each hyperlink starts with its own zero-width border and
      // Invert highlighting. The public constructors leave Page and ObjectReference unset until
      // Initialize runs.
      m_bounds = rect;
      m_border = new HyperlinkBorder();
      m_highlightStyle = Xceed.PdfLibrary.NET.HighlightStyle.Invert;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Hyperlink"/> class.
    /// </summary>
    /// <param name="url">The URL of the hyperlink.</param>
    /// <param name="destination">The destination of the hyperlink.</param>
    /// <param name="rect">The bounds of the hyperlink.</param>
    /// <param name="border">The border of the hyperlink.</param>
    /// <param name="highlightStyle">The highlight style of the hyperlink.</param>
    /// <param name="objReference">An existing indirect object reference (Optional).</param>
    /// <param name="page">The page on which the hyperlink is located.</param>
    internal Hyperlink( 
      string url,
      PdfDestination destination,
      Rectangle rect,
      HyperlinkBorder border,
      HighlightStyle highlightStyle,
      IndirectObjectReference objReference,
      Page page )
      : this( rect )
    {
      m_url = url;
      m_destination = destination;
      // A missing border is replaced by a default one, so Border is never null after this
      // constructor.
      m_border = border ?? new HyperlinkBorder();
      m_highlightStyle = highlightStyle;
      // An existing reference is kept, so the annotation keeps its original object; otherwise a
      // new reference is allocated.
      this.ObjectReference = objReference ?? page.Document.GetNewIndirectObjectReference();
      this.Page = page ?? throw new ArgumentNullException("page" );
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets or sets the border's information used to display the hyperlink.
    /// </summary>
    public HyperlinkBorder Border
    {
      get
      {
        return m_border;
      }
      set
      {
        m_border = value;
        // Replacing the border marks this hyperlink dirty. Edits made inside the border object are
        // picked up by IsDirty through the border's own flag.
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the bounds of the hyperlink.
    /// </summary>
    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the PdfDestination of the hyperlink.
    /// </summary>
    public PdfDestination Destination
    {
      get
      {
        return m_destination;
      }
      set
      {
        // The destination is checked against the document only once the hyperlink is on a page;
        // before that, Initialize performs the check. Null is accepted and clears both targets.
        if( this.Page != null && value != null ) value.Validate( this.Page.Document );

        m_destination = value;
        // A hyperlink targets either a destination or a URL, so setting one clears the other.
        m_url = null;

        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the highlight style of the hyperlink.
    /// </summary>
    public HighlightStyle HighlightStyle
    {
      get
      {
        return m_highlightStyle;
      }
      set
      {
        m_highlightStyle = value;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets or sets the URL of the hyperlink.
    /// </summary>
    public string Url
    {
      get
      {
        return m_url;
      }
      set
      {
        m_url = value;
        m_destination = null;
        m_isDirty = true;
      }
    }

    /// <summary>
    /// Gets the <see cref="IndirectObjectReference"/> of the hyperlink.
    /// </summary>
    internal IndirectObjectReference ObjectReference
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the page that contains the hyperlink.
    /// </summary>
    /// <value>Page or null if the hyperlink is not added to a page.</value>
    internal Page Page
    {
      get;
      private set;
    }

    // Indicates if the hyperlink has a target (URI or destination).
    // This helps us filter out all hyperlinks that have no target
    // which would result in excess document size.
    internal bool HasTarget
    {
      get
      {
        // An empty URL counts as no target, and Write skips such hyperlinks entirely.
        return this.Destination != null || !string.IsNullOrEmpty( this.Url );
      }
    }
    #endregion

    #region Operators
    /// <summary>
    /// Check whether the two hyperlinks are equal.
    /// </summary>
    /// <param name="hyperlink1">Hyperlink one to compare.</param>
    /// <param name="hyperlink2">Hyperlink two to compare.</param>
    /// <returns>Returns a true if the hyperlinks are equal, a false otherwise.</returns>
    public static bool operator ==( Hyperlink hyperlink1, Hyperlink hyperlink2 )
    {
      return Equals( hyperlink1, hyperlink2 );
    }

    /// <summary>
    /// Check whether the two hyperlinks are not equal.
    /// </summary>
    /// <param name="hyperlink1">Hyperlink one to compare.</param>
    /// <param name="hyperlink2">Hyperlink two to compare.</param>
    /// <returns>Returns a true if the hyperlinks are not equal, a false otherwise.</returns>
    public static bool operator !=( Hyperlink hyperlink1, Hyperlink hyperlink2 )
    {
      return !( hyperlink1 == hyperlink2 );
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Check whether the two hyperlinks are equal.
    /// </summary>
    /// <param name="hyperlink1">Hyperlink one to compare.</param>
    /// <param name="hyperlink2">Hyperlink two to compare.</param>
    /// <returns>Returns a true if the hyperlinks are equal, a false otherwise.</returns>
    public static bool Equals( Hyperlink hyperlink1, Hyperlink hyperlink2 )
    {
      // The object casts force a reference check instead of calling the overloaded ==, which would
      // lead straight back here.
      if( (object)hyperlink1 == (object)hyperlink2 )
      {
        return true;
      }

      // If any are null, they are not equal
      if( (object)hyperlink1 == null || (object)hyperlink2 == null )
      {
        return false;
      }

      // Only bounds, destination and URL take part; border and highlight style are ignored. Two
      // links with the same area and target therefore compare equal even when styled differently.
      // This equality also drives IndexOf in the page collection's Remove.
      return ( hyperlink1.Bounds == hyperlink2.Bounds &&
          hyperlink1.Destination == hyperlink2.Destination &&
          hyperlink1.Url == hyperlink2.Url );
    }

    /// <summary>
    /// Check whether the hyperlink is equal to the specified object.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns>Returns a true if the hyperlink is equal to the specified object, a false otherwise.</returns>
    public override bool Equals( object obj )
    {
      Hyperlink hyperlink = obj as Hyperlink;
      return (object)hyperlink != null && Equals( this, hyperlink );
    }

    /// <summary>
    /// Retrieve the hashcode of the hyperlink.
    /// </summary>
    /// <returns>Returns the hashcode of the hyperlink.</returns>
    public override int GetHashCode()
    {
      // Hashes the same three properties that Equals compares, counting a null destination or URL
      // as 0, so equal hyperlinks hash alike.
      int hash = unchecked( 17 * 31 ); // Use of unchecked
      hash = ( hash * 31 ) + Bounds.GetHashCode();
      hash = ( hash * 31 ) + ( this.Destination == null ? 0 : this.Destination.GetHashCode() );
      hash = ( hash * 31 ) + ( this.Url == null ? 0 : this.Url.GetHashCode() );

      return hash;
    }

    /// <summary>
    /// Check whether the supplied hyperlink is equal to this object.
    /// </summary>
    /// <param name="other">Hyperlink to compare.</param>
    /// <returns>Returns a true if the hyperlinks are equal, a false otherwise.</returns>
    public bool Equals( Hyperlink other )
    {
      return Equals( this, other );
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Intialization that need to take place once the Hyperlink is added to a page.
    /// </summary>
    /// <param name="page">The page.</param>
    internal void Initialize( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      // Validating before assigning Page means an invalid destination throws and leaves the
      // hyperlink unattached.
      if( this.Destination != null )
      {
        this.Destination.Validate( page.Document );
      }

      this.Page = page;
      // A fresh reference is taken on every Initialize, so an added hyperlink is always written as
      // a new object.
      this.ObjectReference = page.Document.GetNewIndirectObjectReference();
    }

    internal bool IsDirty()
    {
      // A null border adds nothing; otherwise a change recorded by the border also makes the
      // hyperlink dirty.
      return m_isDirty || ( this.Border == null ? false : this.Border.IsDirty() );
    }

    internal IList<ObjectToken> Write(
      Stream stream,
      SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();

      // A hyperlink without a target produces no objects and is marked clean, so it does not
      // appear in the saved output.
      if( !this.HasTarget )
      {
        m_isDirty = false;
        return objectTokens;
      }

      PdfDocument document = this.Page.Document;

      if( this.Destination != null )
      {
        // The destination is checked again at save time against the document being written.
        this.Destination.Validate( document );
      }

      var isNewObject = this.Page.Document.IsNewObject( this.ObjectReference );
      // The object is written when it has changed, when a full rewrite is requested, or when its
      // reference is new to the document. Otherwise an unchanged loaded hyperlink keeps its
      // existing object and nothing is returned.
      bool mustWrite = IsDirty() || saveOptions.FullRewrite() || isNewObject;

      // Permission is needed only for real additions or edits. A full rewrite of an unchanged
      // loaded link therefore needs no annotation permission.
      if( isNewObject || IsDirty() )
      {
        document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify hyperlinks" );
      }

      if( !mustWrite )
        return objectTokens;

      // Bounds are converted into the page's user space and written as Left, Bottom, Right, Top,
      // the lower-left then upper-right order of a Rect array.
      var rect = this.Bounds.ToUserSpace( this.Page.UserSpace );

      var dictionaryElements = new Dictionary<NameToken, IToken>
      {
        // Type = Annot
        {
          NameToken.Type,
          NameToken.Annot
        },

        // Subtype = Link
        {
          NameToken.Subtype,
          NameToken.Link
        },

        // Rect
        {
          NameToken.Rect,
          new ArrayToken(
            new List<IToken>
            {
              new NumberToken( rect.Left ),
              new NumberToken( rect.Bottom ),
              new NumberToken( rect.Right ),
              new NumberToken( rect.Top )
            } ) 
        },

        // H
        {
          NameToken.Highlighting,
          PushButtonFormField.GetNameTokenFromHighlightStyle( this.HighlightStyle )
        }
      };

      // When both a destination and a URL are present, the destination wins and the URL is not
      // written.
      if( this.Destination != null )
      {
        dictionaryElements[ NameToken.Dest ] = this.Destination.GetToken( document );
      }
      else
      {
        // A(Action dictionary)
        // Create a dictionary of action on to produce an embedded URI link.
        var linkElements = new Dictionary<NameToken, IToken>
        {
          // Type = URI
          {
            NameToken.Action_Subtype,
            NameToken.Link_URI
          },

          // URI(URL)
          {
            NameToken.Link_URI,
            new StringToken( this.Url )
          }
        };

        // The URI action is written as its own indirect object, with a fresh reference on every
        // write. The annotation points to it through the action entry.
        var handle = document.GetNewIndirectObjectReference();
        var token = WriterHelper.WriteObjectToken( stream, handle, new DictionaryToken( linkElements ), saveOptions.WriteContext );

        objectTokens.Add( token );
        dictionaryElements[ NameToken.Action_Dict ] = new IndirectObjectReferenceToken( token.IndirectObjectReference );
      }

      if (saveOptions.HasStandardProfile())
      {
        // For standard-profile saves, the annotation is flagged for printing and given a normal
        // appearance that points to an empty form object the size of the link.
        dictionaryElements[ NameToken.AnnotationFlags ] = new NumberToken( 4 ); // Print
        var appStreamObjToken = WriteAppearanceStream( stream, this.Page.Document, rect, saveOptions );
        objectTokens.Add( appStreamObjToken );
        dictionaryElements[ NameToken.Appearance ] = new DictionaryToken(
          new Dictionary<NameToken, IToken>
          {
            { NameToken.Normal, new IndirectObjectReferenceToken( appStreamObjToken.IndirectObjectReference ) }
          } );
      }

      // When tagged output is active, the link is registered with the tag writer under its page
      // and its own reference before the dictionary is written.
      saveOptions.WriteContext?.TaggedPdfWriter?.AddObjectReferenceToDictionary( dictionaryElements, this.Page.ObjectReference, this.ObjectReference, "Link" );

      // The border writes its own entries into the same dictionary just before it is serialized.
      this.Border?.Write( dictionaryElements );

      var objectToken = WriterHelper.WriteObjectToken( stream, this.ObjectReference, new DictionaryToken( dictionaryElements ), saveOptions.WriteContext );

      objectTokens.Add( objectToken );

      // The flag is cleared only after the annotation object has been written.
      m_isDirty = false;
      return objectTokens;
    }

    internal Hyperlink Clone( Rectangle bounds )
    {
      // Used when content removal splits a link. The clone gets new bounds, the same target and
      // highlight style, and a copied border, but no page or object reference until it is added.
      return new Hyperlink( bounds )
      {
        m_url = this.Url,
        m_destination = this.Destination,
        m_border = this.Border?.Clone(),
        m_highlightStyle = this.HighlightStyle
      };
    }
    #endregion

    #region Private Methods

    private static ObjectToken WriteAppearanceStream(
      Stream stream,
      PdfDocument document,
      PdfRectangle rect,
      SaveOptions saveOptions )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( document == null )
        throw new ArgumentNullException( "document" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      // The form's bounding box starts at the origin and matches the link's user-space width and
      // height.
      var dict = new Dictionary<NameToken, IToken>
      {
        // Subtype
        { NameToken.Subtype, NameToken.Form },

        // BBox
        {
          NameToken.BBox,
          new ArrayToken(
            new List<IToken>
            {
              new NumberToken( 0 ),
              new NumberToken( 0 ),
              new NumberToken( rect.Width ),
              new NumberToken( rect.Height )
            } )
        }
      };

      // The stream content is empty, so this appearance draws nothing.
      return WriterHelper.WriteXObjectToken( stream, document.GetNewIndirectObjectReference(), new byte[ 0 ], dict, saveOptions.WriteContext );
    }
    #endregion
  }
}
