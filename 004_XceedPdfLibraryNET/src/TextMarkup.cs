/*
 * Represents one text-markup annotation (highlight, underline, squiggly or strike-through) as an
 * outer rectangle plus a list of quad rectangles, one for each marked region. WriteCore emits the
 * annotation dictionary with Rect and QuadPoints in user space, then adds the shared markup and
 * popup entries from the base class. RemoveContent trims the quads against a cleared area and
 * either shrinks the annotation or signals the caller to delete it. Equality and hashing compare
 * by value over the markup fields, bounds, the quads in order, and the type; the marked text is
 * extracted lazily from the page.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public sealed class TextMarkup : MarkupAnnotation, IEquatable<TextMarkup>
  {
    /// <summary>
    /// Written as the colour whenever Color is null.
    /// </summary>
    public static readonly Color DefaultColor = Xceed.PdfLibrary.NET.Color.Yellow;

    #region +Bounds

    public Rectangle Bounds
    {
      get;
      private set;
    }

    #endregion +Bounds

    #region +MarkedText
    public string MarkedText
    {
      get
      {
        // The text under the quads is extracted from the page on first read and cached until
        // RemoveContent replaces the quads.
        return ( m_markedText.Value );
      }
    }
    #endregion +MarkedText

    #region +Type
    public TextMarkupType Type
    {
      get;
    }
    #endregion +Type

    internal override bool CanWrite
    {
      get
      {
        // An annotation with empty Bounds or no quads is not written at all.
        return ( Bounds != Rectangle.Empty && m_quadBounds.Count > 0 );
      }
    }

    #region constructors
    /// <summary>
    /// Used for markups added by code: the match bounds are both the annotation rectangle and its
    /// single quad; Page is set when the collection adds the markup.
    /// </summary>
    internal TextMarkup( TextMatch textMatch, TextMarkupType type, Color? color )
        : base( null, null, color )
    {
      Type = type;

      Bounds = textMatch.Bounds;

      m_quadBounds = new List<Rectangle> { textMatch.Bounds };

      m_markedText = new Lazy<string>( () => TextMarkupExtractor.ExtractMarkedTextFromQuadBounds( Page, m_quadBounds ) );
    }

    internal TextMarkup( TextMarkupType type, string author, Color color, double opacity, Rectangle rect, IList<Rectangle> quadBounds, string subject, string message, DateTime? modifiedDate, IndirectObjectReference objReference, Page page )
        : base( author, color, opacity, subject, message, modifiedDate, objReference, page )
    {
      Type = type;

      Bounds = rect;

      // ToList makes a private copy, so later changes to the caller's list do not affect this
      // annotation, and RemoveContent can edit it in place.
      m_quadBounds = quadBounds.ToList();

      m_markedText = new Lazy<string>( () => TextMarkupExtractor.ExtractMarkedTextFromQuadBounds( Page, m_quadBounds ) );
    }

    #endregion

    #region internal methods

    internal override void WriteCore( Stream stream, SaveOptions saveOptions, IList<ObjectToken> newObjectTokens )
    {
      PdfRectangle bounds = Bounds.ToUserSpace( Page.UserSpace );

      var dictionary = new Dictionary<NameToken, IToken>
      {
        { NameToken.Type, NameToken.Annot },
        { NameToken.Subtype, GetSubTypeNameTokenFromType(Type) },
        { NameToken.Rect, WriterHelper.CreateBoxArrayToken(bounds ) },
        { NameToken.QuadPoints, GetQuadPointsArrayToken(m_quadBounds, Page.UserSpace)},
      };

      // Markup and popup entries go in before the dictionary is written; WritePopupProperties
      // writes the popup object first and adds the /Popup link here.
      WriteMarkupProperties( dictionary, DefaultColor );
      WritePopupProperties( stream, saveOptions, Bounds, dictionary, newObjectTokens );

      ObjectToken newObjToken =
          WriterHelper.WriteObjectToken( stream, ObjectReference,
          new DictionaryToken( dictionary ),
          saveOptions.WriteContext );

      newObjectTokens.Add( newObjToken );
    }

    internal static bool IsTextMarkup( NameToken subtypeName )
    {
      if( subtypeName == null )
        return false;

      return ( subtypeName.Equals( NameToken.Highlight ) ||
              subtypeName.Equals( NameToken.Underline ) ||
              subtypeName.Equals( NameToken.Squiggly ) ||
              subtypeName.Equals( NameToken.StrikeOut ) );
    }

    #endregion

    #region private methods

    static NameToken GetSubTypeNameTokenFromType( TextMarkupType type )
    {
      switch( type )
      {
      case TextMarkupType.Highlight:
        return ( NameToken.Highlight );
      case TextMarkupType.Underline:
        return ( NameToken.Underline );
      case TextMarkupType.Squiggly:
        return ( NameToken.Squiggly );
      case TextMarkupType.Strikethrough:
        return ( NameToken.StrikeOut );
      default:
        // Any other enum value throws, which stops WriteCore for this annotation.
        throw new NotImplementedException( "TextMarkup Type is not supported." );
      }
    }

    static List<Rectangle> GetLineBounds( IEnumerable<PageCharacter> pageCharacters )
    {
      return ( WordExtractor.GetLines( pageCharacters ).Select( c => GetBounds( c ) ).ToList() );
    }

    static Rectangle GetBounds( IEnumerable<PageCharacter> pageCharacters )
    {
      if( pageCharacters == null )
        throw new ArgumentNullException( "pageCharacters" );

      Rectangle bounds = Rectangle.Empty;

      foreach( PageCharacter pageCharacter in pageCharacters )
      {
        bounds = bounds.Union( pageCharacter.Bounds );
      }

      return ( bounds );
    }

    /// <summary>
    /// Each rectangle becomes eight numbers in the order top-left, top-right, bottom-left,
    /// bottom-right. Example: left 10, top 50, right 60, bottom 40 gives 10 50 60 50 10 40 60 40.
    /// </summary>
    static ArrayToken GetQuadPointsArrayToken( IEnumerable<Rectangle> boundsCollection, IUserSpace userSpace )
    {
      if( boundsCollection == null )
        throw new ArgumentNullException( "boundsCollection" );

      List<IToken> pdfObjectList = new List<IToken>();

      foreach( Rectangle bounds in boundsCollection )
      {
        PdfRectangle pdfBounds = bounds.ToUserSpace( userSpace );

        pdfObjectList.Add( new NumberToken( pdfBounds.Left ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Top ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Right ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Top ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Left ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Bottom ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Right ) );
        pdfObjectList.Add( new NumberToken( pdfBounds.Bottom ) );
      }

      return ( new ArrayToken( pdfObjectList ) );
    }

    #endregion

    #region Content Removal

    internal bool RemoveContent( Rectangle area, PartialElementHandling partialElementHandling, out bool removeMarkup )
    {
      removeMarkup = false;

      // Empty or zero-sized areas change nothing and return false without a permission check.
      if( area.IsEmpty ||
          area.Width <= 0 ||
          area.Height <= 0 )
        return ( false );

      // Only the quads are tested, so an area that touches Bounds but none of the quads leaves the
      // markup alone.
      if( m_quadBounds.Any( bounds => !bounds.Intersect( area ).IsEmpty ) == false )
        return ( false );

      // The decision is made on the whole Bounds rather than per quad: None keeps the markup,
      // Remove deletes it, and any other value trims the quads below.
      ContentRemovalAction removalAction = Page.GetContentRemovalAction( Bounds, area, partialElementHandling, true );
      if( removalAction == ContentRemovalAction.None )
        return ( false );

      Page.Document.EnsurePermission( Permissions.ModifyAnnotations, "Remove text markup content" );

      if( removalAction == ContentRemovalAction.Remove )
      {
        // The annotation is not deleted here: removeMarkup asks the caller to remove it, and true
        // reports that it was affected.
        removeMarkup = true;
        return ( true );
      }

      var remainingQuadBounds = new List<Rectangle>( m_quadBounds.Count );
      foreach( Rectangle quadBounds in m_quadBounds )
      {
        Rectangle intersection = quadBounds.Intersect( area );
        if( intersection.IsEmpty )
        {
          remainingQuadBounds.Add( quadBounds );
          continue;
        }

        // An intersected quad is replaced by whatever pieces GetRemainingAreas returns for it
        // outside the intersection.
        remainingQuadBounds.AddRange( Rectangle.GetRemainingAreas( quadBounds, intersection ) );
      }

      // If no piece survives, the whole annotation goes, as with a Remove action.
      if( remainingQuadBounds.Count == 0 )
      {
        removeMarkup = true;
        return ( true );
      }

      // The new Bounds is the union of the surviving pieces, so it shrinks to fit them.
      Rectangle bounds = Rectangle.Empty;
      foreach( Rectangle quadBounds in remainingQuadBounds )
      {
        bounds = bounds.Union( quadBounds );
      }

      m_quadBounds.Clear();
      m_quadBounds.AddRange( remainingQuadBounds );
      Bounds = bounds;
      // A fresh Lazy drops the cached text, so MarkedText is re-extracted from the trimmed quads.
      m_markedText = new Lazy<string>( () => TextMarkupExtractor.ExtractMarkedTextFromQuadBounds( Page, m_quadBounds ) );
      SetIsDirty( true );

      return ( true );
    }

    #endregion

    #region IEquatable<TextMarkup> Members

    public static bool operator ==( TextMarkup textMarkup1, TextMarkup textMarkup2 )
    {
      return Equals( textMarkup1, textMarkup2 );
    }

    public static bool operator !=( TextMarkup textMarkup1, TextMarkup textMarkup2 )
    {
      return ( !( textMarkup1 == textMarkup2 ) );
    }

    public static bool Equals( TextMarkup textMarkup1, TextMarkup textMarkup2 )
    {
      if( object.ReferenceEquals( textMarkup1, textMarkup2 ) )
        return true;

      // Casting to object keeps these null tests from calling the overloaded == and recursing.
      if( ( ( object )textMarkup1 == null ) || ( ( object )textMarkup2 == null ) )
        return false;

      // Quads must match in the same order; the same rectangles in a different order are not
      // equal.
      return textMarkup1.HasSameMarkupProperties( textMarkup2 ) &&
             textMarkup1.Bounds == textMarkup2.Bounds &&
             textMarkup1.m_quadBounds.SequenceEqual( textMarkup2.m_quadBounds ) &&
             textMarkup1.Type == textMarkup2.Type;
    }

    public override bool Equals( object obj )
    {
      TextMarkup textMarkup = obj as TextMarkup;
      return ( ( object )textMarkup != null && Equals( this, textMarkup ) );
    }

    public bool Equals( TextMarkup other )
    {
      return ( Equals( this, other ) );
    }

    /// <summary>
    /// Mixes in the same fields that Equals compares, quads in order; the value follows mutable
    /// state, so it changes after a setter call or RemoveContent.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        int hashCode = GetMarkupPropertiesHashCode();
        hashCode = hashCode * 31 + Bounds.GetHashCode();

        foreach( var quad in m_quadBounds )
        {
          hashCode = hashCode * 31 + quad.GetHashCode();
        }

        hashCode = hashCode * 31 + Type.GetHashCode();

        return hashCode;
      }
    }

    #endregion

    #region fields

    Lazy<string> m_markedText;
    readonly List<Rectangle> m_quadBounds;

    #endregion
  }
}
