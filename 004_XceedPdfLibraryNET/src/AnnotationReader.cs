/*
 * Reads annotation entries from a page's Annots array and pulls typed values out of each
 * annotation dictionary. EnumerateAnnotations yields the raw entries, and TryReadAnnotation
 * resolves each one to its dictionary while keeping any indirect reference. The Read methods then
 * extract colour, modification date, flags and bounds. They fall back to defaults, or to false,
 * when a value is missing or malformed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class AnnotationReader
  {
    internal static bool TryReadAnnotation( Page page, IToken token, out Dictionary<NameToken, IToken> dictionary, out IndirectObjectReference objectReference )
    {
      var objectReferenceToken = token as IndirectObjectReferenceToken;

      // Set only for indirect entries; an annotation given inline gets a null reference but can
      // still be read successfully.
      objectReference = objectReferenceToken?.Data;

      var dictionaryToken = ResolveToken( page, token ) as DictionaryToken;
      dictionary = dictionaryToken?.Data;

      return dictionary != null;
    }

    /// <summary>
    /// A null page throws even when the token is direct, and a reference that resolves to nothing
    /// yields null.
    /// </summary>
    internal static IToken ResolveToken( Page page, IToken token )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      var indirectToken = token as IndirectObjectReferenceToken;
      if( indirectToken != null )
      {
        return page.Document.ObjectFinder.GetIndirectObject( indirectToken.Data )?.Data;
      }

      return token;
    }

    internal static TToken ReadToken<TToken>( IDictionary<NameToken, IToken> dictionary, NameToken key ) where TToken : class, IToken
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      IToken token;
      // A missing key and a value of another token type both give null.
      return dictionary.TryGetValue( key, out token ) ? token as TToken : null;
    }

    internal static Color ReadColor( IDictionary<NameToken, IToken> dictionary, Color defaultColor )
    {
      var colorToken = ReadToken<ArrayToken>( dictionary, NameToken.Color );
      return colorToken == null ? defaultColor : FormField.GetColor( colorToken.Data );
    }

    internal static DateTime? ReadModifiedDate( IDictionary<NameToken, IToken> dictionary )
    {
      var modifiedToken = ReadToken<StringToken>( dictionary, NameToken.Modified );
      return modifiedToken == null ? (DateTime?)null : WriterHelper.GetDateTimeFromPdfString( modifiedToken.Data );
    }

    internal static AnnotationFlags ReadFlags( IDictionary<NameToken, IToken> dictionary )
    {
      var flagsToken = ReadToken<NumberToken>( dictionary, NameToken.AnnotationFlags );
      if( flagsToken == null )
        return AnnotationFlags.None;

      var value = flagsToken.Data;
      // Rejects NaN, infinities, negatives, values above int.MaxValue and fractions. For example,
      // 4 gives flag value 4, while 4.5 or -1 give None.
      return !MathUtils.IsFinite( value ) || value < 0 || value > int.MaxValue || value != Math.Truncate( value )
        ? AnnotationFlags.None
        : (AnnotationFlags)(int)value;
    }

    internal static bool TryReadBounds( IDictionary<NameToken, IToken> dictionary, IPageSpace pageSpace, out Rectangle bounds )
    {
      bounds = Rectangle.Empty;

      var rectToken = ReadToken<ArrayToken>( dictionary, NameToken.Rect );
      if( rectToken == null || rectToken.Data.Count != 4 )
        return false;

      var x0Token = rectToken.Data[ 0 ] as NumberToken;
      var y0Token = rectToken.Data[ 1 ] as NumberToken;
      var x1Token = rectToken.Data[ 2 ] as NumberToken;
      var y1Token = rectToken.Data[ 3 ] as NumberToken;

      if( x0Token == null || y0Token == null || x1Token == null || y1Token == null )
        return false;

      // Corners may come in any order: for example, 100, 200, 50, 20 gives left 50, bottom 20,
      // width 50 and height 180.
      var left = Math.Min( x0Token.Data, x1Token.Data );
      var bottom = Math.Min( y0Token.Data, y1Token.Data );
      var right = Math.Max( x0Token.Data, x1Token.Data );
      var top = Math.Max( y0Token.Data, y1Token.Data );
      var width = right - left;
      var height = top - bottom;

      // Width or height can overflow to infinity, for example with corners at -1e308 and 1e308,
      // and that case fails here.
      if( !MathUtils.IsFinite( left )
        || !MathUtils.IsFinite( bottom )
        || !MathUtils.IsFinite( width )
        || !MathUtils.IsFinite( height ) )
        return false;

      var pdfRectangle = new PdfRectangle( left, bottom, width, height );
      bounds = pdfRectangle.ToPageSpace( pageSpace );
      // A conversion that yields Rectangle.Empty is treated as failure.
      return bounds != Rectangle.Empty;
    }

    internal static System.Collections.Generic.IEnumerable<IToken> EnumerateAnnotations( Page page )
    {
      // A null page or a missing page tree node gives an empty sequence instead of an exception.
      // The Annots value itself may be indirect and is resolved once.
      var annotsToken = page?.PageTreeNode != null && page.PageTreeNode.Dictionary.TryGetValue( NameToken.Annots, out var token )
        ? ResolveToken( page, token ) as ArrayToken
        : null;

      if( annotsToken == null )
        yield break;

      foreach( var annotToken in annotsToken.Data )
      {
        // Entries are yielded unresolved, so each one may still be a reference that
        // TryReadAnnotation has to resolve.
        yield return annotToken;
      }
    }
  }
}
