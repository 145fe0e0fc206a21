/*
 * Font base class that keeps the PDF Widths array together with the FirstChar and LastChar range
 * read from the font dictionary. The constructor reads the range and widths once.
 * GetCharacterWidth then turns a character code into a position in that array by subtracting
 * FirstChar. Equality extends the base font's comparison with FirstChar and the full width table.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal abstract class SimpleFont : Font
  {
    /// <summary>
    /// Keyed by position in the Widths array, not by character code; null when the dictionary has
    /// no Widths entry.
    /// </summary>
    private IDictionary<int, double> m_widths;

    internal SimpleFont()
    {
    }

    internal SimpleFont( IObjectFinder objectFinder, IDictionary<NameToken, IToken> fontDictionary, IndirectObjectReference reference )
      : base( objectFinder, fontDictionary, reference )
    {
      ushort firstChar, lastChar;
      var widths = GetWidths( fontDictionary, objectFinder, out firstChar, out lastChar );
      SetWidths( widths );

      this.FirstChar = firstChar;
      this.LastChar = lastChar;
    }

    internal ushort FirstChar
    {
      get;
      set;
    }

    internal ushort LastChar
    {
      get;
      set;
    }

    internal IDictionary<int, double> Widths
    {
      get
      {
        return m_widths;
      }
    }

    /// <summary>
    /// Compares the base font, FirstChar and every width entry by key and value; LastChar is not
    /// part of the comparison.
    /// </summary>
    public override bool Equals( object obj )
    {
      var other = obj as SimpleFont;

      return ( base.Equals( obj ) &&
               other != null &&
               this.FirstChar == other.FirstChar &&
               DictionariesEqual( m_widths, other.m_widths ) );
    }

    /// <summary>
    /// Hashes only the base hash and FirstChar. Equal fonts still hash alike, because equality also
    /// requires an equal FirstChar.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var result = base.GetHashCode();
        return ( result * 31 ) + this.FirstChar.GetHashCode();
      }
    }

    /// <summary>
    /// Widths start at index 0 for FirstChar, so the code is shifted down: with FirstChar 32, code
    /// 65 reads index 33. A code with no entry, including one below FirstChar, throws
    /// InvalidDataException.
    /// </summary>
    internal override double GetCharacterWidth( int characterCode )
    {
      int realIndex = characterCode - FirstChar;
      double width;
      if( !m_widths.TryGetValue( realIndex, out width ) )
        throw new InvalidDataException( "Can't find width for character " + characterCode + " in SimpleFont." );

      return width;
    }

    internal void SetWidths( IDictionary<int, double> widths )
    {
      m_widths = widths;
    }

    /// <summary>
    /// Two identical or both-null dictionaries are equal. Otherwise the counts must match, and each
    /// key of a must exist in b with a value equal under the default comparer. With equal counts
    /// this means the key sets are the same.
    /// </summary>
    private static bool DictionariesEqual<TKey, TValue>( IDictionary<TKey, TValue> a, IDictionary<TKey, TValue> b )
    {
      if( ReferenceEquals( a, b ) )
        return true;

      if( a == null || b == null || ( a.Count != b.Count ) )
        return false;

      // Iterate on a because a and b have the same count.
      foreach( var kv in a )
      {
        TValue bValue;
        bool keyNotFound = !b.TryGetValue( kv.Key, out bValue );
        if( keyNotFound )
          return false;

        if( !EqualityComparer<TValue>.Default.Equals( kv.Value, bValue ) )
          return false;
      }

      return true;
    }

    /// <summary>
    /// FirstChar and LastChar default to 0 when missing or not numbers, and are truncated to
    /// ushort. Widths may be inline or an indirect reference that must resolve to an array. Every
    /// element must be a number, or InvalidDataException is thrown.
    /// </summary>
    private IDictionary<int, double> GetWidths( IDictionary<NameToken, IToken> fontDictionary, IObjectFinder objectFinder, out ushort firstChar, out ushort lastChar )
    {
      if( fontDictionary == null )
        throw new ArgumentNullException( nameof( fontDictionary ) );
      if( objectFinder == null )
        throw new ArgumentNullException( nameof( objectFinder ) );

      firstChar = 0;
      lastChar = 0;

      IToken firstCharToken;
      if( fontDictionary.TryGetValue( NameToken.FirstChar, out firstCharToken ) )
      {
        var asNumber = firstCharToken as NumberToken;
        if( asNumber != null )
        {
          firstChar = (ushort)asNumber.Data;
        }
      }

      // Not mandatory... but useful.
      IToken lastCharToken;
      if( fontDictionary.TryGetValue( NameToken.LastChar, out lastCharToken ) )
      {
        var asNumber = lastCharToken as NumberToken;
        if( asNumber != null )
        {
          lastChar = (ushort)asNumber.Data;
        }
      }

      IToken widthToken;
      if( fontDictionary.TryGetValue( NameToken.Widths, out widthToken ) )
      {
        ArrayToken widthsArray = null;
        if( widthToken is ArrayToken )
        {
          widthsArray = (ArrayToken)widthToken;
        }
        else
        {
          var asIndirectObject = widthToken as IndirectObjectReferenceToken;
          if( asIndirectObject != null )
          {
            var widthObject = objectFinder.GetIndirectObject( asIndirectObject.Data );
            if( !( widthObject.Data is ArrayToken ) )
              throw new InvalidDataException( "Widths font object data must be an Array." );
            widthsArray = (ArrayToken)widthObject.Data;
          }
        }

        // Index i holds the width for code FirstChar + i, matching the lookup in
        // GetCharacterWidth.
        var widths = new Dictionary<int, double>();
        for( int i = 0; i < widthsArray.Length; i++ )
        {
          var number = widthsArray[ i ] as NumberToken;
          if( number == null )
            throw new InvalidDataException( "Widths values for Font must be NumberTokens." );

          widths[ i ] = number.Data;
        }

        return widths;
      }

      return null;
    }
  }
}
