/*
 * Models a PDF jump target as a page plus one of eight viewing modes, with optional coordinates
 * kept in page space and an optional zoom. The public factory methods all build instances through
 * one private constructor, which checks the numbers and the page. Equality compares the page by
 * reference and every other value by value. TryRead parses a destination array from a parsed
 * document: it resolves indirect references, checks each mode's element count, finds the page and
 * converts coordinates from user space into page space. GetToken goes the other way: it checks
 * that the page is still in the document, converts back to user space and writes the array in the
 * mode's operand order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a target location and viewing fit inside a PDF document.
  /// </summary>
  public sealed class PdfDestination : IEquatable<PdfDestination>
  {
    /// <summary>
    /// Single entry point for every instance, so the factory methods, TryRead and WithPage all get
    /// the same checks. Each optional number goes through MathUtils.ValidateFinite before the zoom
    /// sign and the page are checked, so a bad coordinate is reported ahead of a null page.
    /// </summary>
    private PdfDestination( Page page, PdfDestinationMode mode,
      double? left = null, double? top = null,
      double? right = null, double? bottom = null,
      double? zoom = null )
    {
      MathUtils.ValidateFinite( left, "left" );
      MathUtils.ValidateFinite( top, "top" );
      MathUtils.ValidateFinite( right, "right" );
      MathUtils.ValidateFinite( bottom, "bottom" );
      MathUtils.ValidateFinite( zoom, "zoom" );

      // Zero is accepted and only a negative zoom is rejected, the same rule TryRead applies when
      // parsing XYZ arrays.
      if( zoom.HasValue && zoom.Value < 0 )
      {
        throw new ArgumentOutOfRangeException( "zoom", "The zoom factor must be non-negative." );
      }

      Page = page ?? throw new ArgumentNullException( "page" );

      Mode = mode;
      Left = left;
      Top = top;
      Right = right;
      Bottom = bottom;
      Zoom = zoom;
    }

    /// <summary>
    /// Gets the bottom edge of the target rectangle, when the mode defines one.
    /// </summary>
    public double? Bottom { get; }

    /// <summary>
    /// Gets the left target coordinate, when the mode defines one.
    /// </summary>
    public double? Left { get; }

    /// <summary>
    /// Gets the destination viewing mode.
    /// </summary>
    public PdfDestinationMode Mode { get; }

    /// <summary>
    /// Gets the target page.
    /// </summary>
    public Page Page { get; }

    /// <summary>
    /// Gets the right edge of the target rectangle, when the mode defines one.
    /// </summary>
    public double? Right { get; }

    /// <summary>
    /// Gets the top target coordinate, when the mode defines one.
    /// </summary>
    public double? Top { get; }

    /// <summary>
    /// Gets the zoom factor, when the mode defines one.
    /// </summary>
    public double? Zoom { get; }

    /// <summary>
    /// Creates a destination targeting a specific point. Omitted coordinates and zoom preserve the reader's current state.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="left">The optional horizontal top-left coordinate in normalized page space.</param>
    /// <param name="top">The optional vertical top-left coordinate in normalized page space.</param>
    /// <param name="zoom">The optional non-negative zoom factor.</param>
    public static PdfDestination CreateLocation( Page page,
      double? left = null, double? top = null, double? zoom = null )
    {
      // Right and bottom stay null because an XYZ array carries only left, top and zoom; any null
      // passed here is later written as a PDF null.
      return new PdfDestination( page, PdfDestinationMode.XYZ, left, top, null, null, zoom );
    }

    /// <summary>
    /// Creates a destination that fits the whole target page.
    /// </summary>
    public static PdfDestination CreateFitPage( Page page )
    {
      return new PdfDestination( page, PdfDestinationMode.Fit );
    }

    /// <summary>
    /// Creates a destination that fits the target page width at an optional vertical position.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="top">The optional vertical top-left coordinate in normalized page space.</param>
    public static PdfDestination CreateFitWidth( Page page, double? top = null )
    {
      return new PdfDestination( page, PdfDestinationMode.FitH, null, top );
    }

    /// <summary>
    /// Creates a destination that fits the target page height at an optional horizontal position.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="left">The optional horizontal top-left coordinate in normalized page space.</param>
    public static PdfDestination CreateFitHeight( Page page, double? left = null )
    {
      return new PdfDestination( page, PdfDestinationMode.FitV, left );
    }

    /// <summary>
    /// Creates a destination that fits a rectangle in normalized page space.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="left">The left edge.</param>
    /// <param name="top">The top edge.</param>
    /// <param name="right">The right edge.</param>
    /// <param name="bottom">The bottom edge.</param>
    public static PdfDestination CreateFitRectangle( Page page,
      double left, double top, double right, double bottom )
    {
      // The corners are reordered so left is never greater than right and top never greater than
      // bottom; for example left 300 and right 100 become left 100 and right 300. The rectangle
      // always has all four edges, and GetToken relies on that for FitR.
      double requestedLeft = left;
      double requestedRight = right;
      double requestedTop = top;
      double requestedBottom = bottom;

      left = Math.Min( requestedLeft, requestedRight );
      right = Math.Max( requestedLeft, requestedRight );
      top = Math.Min( requestedTop, requestedBottom );
      bottom = Math.Max( requestedTop, requestedBottom );
      return new PdfDestination( page, PdfDestinationMode.FitR, left, top, right, bottom );
    }

    /// <summary>
    /// Creates a destination that fits the visible content bounding box of the target page.
    /// </summary>
    public static PdfDestination CreateFitContent( Page page )
    {
      return new PdfDestination( page, PdfDestinationMode.FitB );
    }

    /// <summary>
    /// Creates a destination that fits the target page's visible content width at an optional vertical position.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="top">The optional vertical top-left coordinate in normalized page space.</param>
    public static PdfDestination CreateFitContentWidth( Page page, double? top = null )
    {
      return new PdfDestination( page, PdfDestinationMode.FitBH, null, top );
    }

    /// <summary>
    /// Creates a destination that fits the target page's visible content height at an optional horizontal position.
    /// </summary>
    /// <param name="page">The target page.</param>
    /// <param name="left">The optional horizontal top-left coordinate in normalized page space.</param>
    public static PdfDestination CreateFitContentHeight( Page page, double? left = null )
    {
      return new PdfDestination( page, PdfDestinationMode.FitBV, left );
    }

    /// <summary>
    /// Determines whether two destinations are equal.
    /// </summary>
    public static bool operator ==( PdfDestination obj1, PdfDestination obj2 )
    {
      // Static Equals handles nulls, so comparing with null through these operators does not
      // throw.
      return Equals( obj1, obj2 );
    }

    /// <summary>
    /// Determines whether two destinations are different.
    /// </summary>
    public static bool operator !=( PdfDestination obj1, PdfDestination obj2 )
    {
      return !Equals( obj1, obj2 );
    }

    /// <summary>
    /// Determines whether two destinations are equal.
    /// </summary>
    public static bool Equals( PdfDestination obj1, PdfDestination obj2 )
    {
      if( ReferenceEquals( obj1, obj2 ) )
      {
        return true;
      }

      if( ReferenceEquals( obj1, null ) || ReferenceEquals( obj2, null ) )
      {
        return false;
      }

      // The page is matched by identity, not content, so destinations on two distinct Page objects
      // differ even if the pages look alike. Nullable comparisons treat two nulls as equal and a
      // null against a number as unequal.
      return ReferenceEquals( obj1.Page, obj2.Page )
        && ( obj1.Mode == obj2.Mode )
        && ( obj1.Left == obj2.Left )
        && ( obj1.Top == obj2.Top )
        && ( obj1.Right == obj2.Right )
        && ( obj1.Bottom == obj2.Bottom )
        && ( obj1.Zoom == obj2.Zoom );
    }

    /// <summary>
    /// Determines whether this destination equals another destination.
    /// </summary>
    public bool Equals( PdfDestination other )
    {
      return Equals( this, other );
    }

    /// <summary>
    /// Determines whether this destination equals an object.
    /// </summary>
    public override bool Equals( object obj )
    {
      var destination = obj as PdfDestination;
      // The != here calls the operator, which goes through static Equals rather than back into
      // this method.
      return ( destination != null ) && Equals( this, destination );
    }

    /// <summary>
    /// Gets a hash code for this destination.
    /// </summary>
    public override int GetHashCode()
    {
      // RuntimeHelpers.GetHashCode gives the identity hash of the page, which matches the
      // reference comparison of pages in Equals; null values contribute 0.
      int hash = unchecked( 17 * 31 + RuntimeHelpers.GetHashCode( Page ) );
      hash = ( hash * 31 ) + Mode.GetHashCode();
      hash = ( hash * 31 ) + ( Left.HasValue ? Left.Value.GetHashCode() : 0 );
      hash = ( hash * 31 ) + ( Top.HasValue ? Top.Value.GetHashCode() : 0 );
      hash = ( hash * 31 ) + ( Right.HasValue ? Right.Value.GetHashCode() : 0 );
      hash = ( hash * 31 ) + ( Bottom.HasValue ? Bottom.Value.GetHashCode() : 0 );
      return ( hash * 31 ) + ( Zoom.HasValue ? Zoom.Value.GetHashCode() : 0 );
    }

    /// <summary>
    /// Passes no page map, so the page is found by scanning document.Pages.
    /// </summary>
    internal static bool TryRead( PdfDocument document, IToken token,
      out PdfDestination destination )
    {
      return TryRead( document, token, null, out destination );
    }

    /// <summary>
    /// Returns false rather than throwing for a malformed array, an unknown mode, a non-finite
    /// number or a page that cannot be found; only a null document throws. When pagesByReference is
    /// supplied, a reference missing from it fails the read even if the page exists in the
    /// document.
    /// </summary>
    internal static bool TryRead( PdfDocument document, IToken token,
      IDictionary<IndirectObjectReference, Page> pagesByReference,
      out PdfDestination destination )
    {
      if( document == null )
      {
        throw new ArgumentNullException( "document" );
      }

      destination = null;

      var array = ResolveToken( document, token ) as ArrayToken;
      if( ( array == null ) || ( array.Length < 2 ) )
      {
        return false;
      }

      // The first element must itself be an indirect reference and is not resolved, because its
      // object reference is what identifies the page.
      if( !( array[0] is IndirectObjectReferenceToken pageReference ) )
      {
        return false;
      }

      var modeName = ResolveToken( document, array[1] ) as NameToken;
      if( modeName == null )
      {
        return false;
      }

      double? left = null;
      double? top = null;
      double? right = null;
      double? bottom = null;
      double? zoom = null;
      PdfDestinationMode mode;

      // Each mode needs an exact array length: XYZ 5, Fit and FitB 2, the horizontal and vertical
      // variants 3, FitR 6; any other count fails the read.
      if( modeName.Data == "XYZ" )
      {
        if( ( array.Length != 5 )
          || !TryReadNullableNumber( document, array[2], out left )
          || !TryReadNullableNumber( document, array[3], out top )
          || !TryReadNullableNumber( document, array[4], out zoom )
          || ( zoom.HasValue && ( zoom.Value < 0 ) ) )
        {
          return false;
        }

        mode = PdfDestinationMode.XYZ;
      }
      else if( modeName.Data == "Fit" || modeName.Data == "FitB" )
      {
        if( array.Length != 2 )
        {
          return false;
        }

        // Both names share one length rule, and NameToken.Fit tells them apart.
        mode = NameToken.Fit.Equals( modeName )
          ? PdfDestinationMode.Fit : PdfDestinationMode.FitB;
      }
      else if( modeName.Data == "FitH" || modeName.Data == "FitBH" )
      {
        if( ( array.Length != 3 )
          || !TryReadNullableNumber( document, array[2], out top ) )
        {
          return false;
        }

        mode = NameToken.FitH.Equals( modeName )
          ? PdfDestinationMode.FitH : PdfDestinationMode.FitBH;
      }
      else if( modeName.Data == "FitV" || modeName.Data == "FitBV" )
      {
        if( ( array.Length != 3 )
          || !TryReadNullableNumber( document, array[2], out left ) )
        {
          return false;
        }

        mode = NameToken.FitV.Equals( modeName )
          ? PdfDestinationMode.FitV : PdfDestinationMode.FitBV;
      }
      else if( modeName.Data == "FitR" )
      {
        // FitR operands come in left, bottom, right, top order, which is why bottom is read before
        // right. Unlike the other modes, a null operand is rejected because the rectangle needs
        // all four edges.
        if( ( array.Length != 6 )
          || !TryReadNullableNumber( document, array[2], out left )
          || !TryReadNullableNumber( document, array[3], out bottom )
          || !TryReadNullableNumber( document, array[4], out right )
          || !TryReadNullableNumber( document, array[5], out top )
          || !left.HasValue || !bottom.HasValue || !right.HasValue || !top.HasValue )
        {
          return false;
        }

        mode = PdfDestinationMode.FitR;
      }
      else
      {
        return false;
      }

      Page targetPage;
      if( pagesByReference != null )
      {
        if( !pagesByReference.TryGetValue( pageReference.Data, out targetPage ) )
        {
          return false;
        }
      }
      else
      {
        // Linear search comparing each page's ObjectReference with the referenced object; no match
        // leaves targetPage null.
        targetPage = document.Pages.FirstOrDefault(
          page => page.ObjectReference == pageReference.Data );
      }

      if( targetPage == null )
      {
        return false;
      }

      // Missing values are converted as 0 only to form the points; for any coordinate that was
      // null the result is dropped below, so a null stays null instead of becoming a converted
      // zero.
      var topLeft = new Point( left.GetValueOrDefault(), top.GetValueOrDefault() )
        .ToPageSpace( targetPage.PageSpace );
      var bottomRight = new Point( right.GetValueOrDefault(), bottom.GetValueOrDefault() )
        .ToPageSpace( targetPage.PageSpace );

      left = left.HasValue ? topLeft.X : (double?)null;
      top = top.HasValue ? topLeft.Y : (double?)null;
      right = right.HasValue ? bottomRight.X : (double?)null;
      bottom = bottom.HasValue ? bottomRight.Y : (double?)null;

      // The conversion can turn finite user-space values into non-finite page-space ones; these
      // fail the read here instead of throwing in the constructor.
      if( ( left.HasValue && !MathUtils.IsFinite( left.Value ) )
        || ( top.HasValue && !MathUtils.IsFinite( top.Value ) )
        || ( right.HasValue && !MathUtils.IsFinite( right.Value ) )
        || ( bottom.HasValue && !MathUtils.IsFinite( bottom.Value ) ) )
      {
        return false;
      }

      destination = new PdfDestination( targetPage, mode, left, top, right, bottom, zoom );
      return true;
    }

    /// <summary>
    /// Copies the coordinates unchanged; they stay in page space and are not reconverted for the
    /// new page's geometry.
    /// </summary>
    internal PdfDestination WithPage( Page page )
    {
      return new PdfDestination( page, Mode, Left, Top, Right, Bottom, Zoom );
    }

    internal void Validate( PdfDocument document )
    {
      if( document == null )
      {
        throw new ArgumentNullException( "document" );
      }

      // The page must point to this document and still be found in its Pages collection; either
      // failure throws.
      if( !ReferenceEquals( Page.Document, document )
        || ( document.Pages.IndexOf( Page ) < 0 ) )
      {
        throw new InvalidOperationException(
          "The destination must target a page currently contained in this document." );
      }
    }

    internal ArrayToken GetToken( PdfDocument document )
    {
      Validate( document );

      // Mirror of the conversion in TryRead: points are built with 0 for missing values, converted
      // to user space, and only values that were present are kept.
      var topLeft = new Point( Left.GetValueOrDefault(), Top.GetValueOrDefault() )
        .ToUserSpace( Page.UserSpace );
      var bottomRight = new Point( Right.GetValueOrDefault(), Bottom.GetValueOrDefault() )
        .ToUserSpace( Page.UserSpace );

      double? left = Left.HasValue ? topLeft.X : (double?)null;
      double? top = Top.HasValue ? topLeft.Y : (double?)null;
      double? right = Right.HasValue ? bottomRight.X : (double?)null;
      double? bottom = Bottom.HasValue ? bottomRight.Y : (double?)null;

      // Throws instead of producing an array when the user-space conversion yields a non-finite
      // value.
      MathUtils.ValidateFinite( left, "Left" );
      MathUtils.ValidateFinite( top, "Top" );
      MathUtils.ValidateFinite( right, "Right" );
      MathUtils.ValidateFinite( bottom, "Bottom" );

      var pageReference = new IndirectObjectReferenceToken( Page.ObjectReference );

      switch( Mode )
      {
        // Each array is the page reference, the mode name, then that mode's operands; nulls become
        // PDF null, and the zoom is written as is without any space conversion.
        case PdfDestinationMode.XYZ:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.XYZ,
            CreateNumberOrNull( left ), CreateNumberOrNull( top ),
            CreateNumberOrNull( Zoom )
          } );

        case PdfDestinationMode.Fit:
          return new ArrayToken( new IToken[] { pageReference, NameToken.Fit } );

        case PdfDestinationMode.FitH:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.FitH, CreateNumberOrNull( top )
          } );

        case PdfDestinationMode.FitV:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.FitV, CreateNumberOrNull( left )
          } );

        // The .Value reads rely on every FitR instance having all four edges, which
        // CreateFitRectangle and TryRead both ensure; operands go out in left, bottom, right, top
        // order.
        case PdfDestinationMode.FitR:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.FitR,
            new NumberToken( left.Value ), new NumberToken( bottom.Value ),
            new NumberToken( right.Value ), new NumberToken( top.Value )
          } );

        case PdfDestinationMode.FitB:
          return new ArrayToken( new IToken[] { pageReference, NameToken.FitB } );

        case PdfDestinationMode.FitBH:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.FitBH, CreateNumberOrNull( top )
          } );

        case PdfDestinationMode.FitBV:
          return new ArrayToken( new IToken[]
          {
            pageReference, NameToken.FitBV, CreateNumberOrNull( left )
          } );

        default:
          throw new InvalidOperationException( "Unsupported destination mode." );
      }
    }

    private static IToken CreateNumberOrNull( double? value )
    {
      return value.HasValue ? new NumberToken( value.Value ) : (IToken)NullToken.Instance;
    }

    /// <summary>
    /// Follows one level of indirection through the document's ObjectFinder; a reference to an
    /// object that cannot be found yields null, which callers treat as a failed read.
    /// </summary>
    private static IToken ResolveToken( PdfDocument document, IToken token )
    {
      if( document == null )
      {
        throw new ArgumentNullException( "document" );
      }

      if( token is IndirectObjectReferenceToken reference )
      {
        return document.ObjectFinder.GetIndirectObject( reference.Data )?.Data;
      }

      return token;
    }

    /// <summary>
    /// Succeeds with a value for a finite number and with null for a PDF null token; a non-finite
    /// number, any other token type or an unresolved reference returns false.
    /// </summary>
    private static bool TryReadNullableNumber( PdfDocument document,
      IToken token, out double? value )
    {
      value = null;
      IToken resolved = ResolveToken( document, token );

      if( resolved is NumberToken number )
      {
        if( !MathUtils.IsFinite( number.Data ) )
        {
          return false;
        }

        value = number.Data;
        return true;
      }

      return resolved is NullToken;
    }
  }
}
