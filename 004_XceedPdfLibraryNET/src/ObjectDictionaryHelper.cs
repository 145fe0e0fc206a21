/*
 * Reads and writes typed values in a PDF dictionary held as a Dictionary keyed by NameToken.
 * Lookups come in two strengths: TryGetExactToken throws ArgumentException when the key exists
 * with the wrong token type, while TryGetToken just reports false. The typed Try readers build
 * mostly on the strict form, and the OrDefault readers wrap them to return null instead of a flag.
 * Every setter goes through SetToken, where a null value removes the key, so callers clear an
 * entry by setting null. Null dictionaries or null keys raise ArgumentNullException.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class ObjectDictionaryHelper
  {
    #region Initialization

    /// <summary>
    /// Strict lookup: a missing key yields false and default(T), but a present entry of another
    /// type throws instead of being skipped, so a malformed dictionary surfaces as an error.
    /// Example: a key holding a NameToken read with T = NumberToken throws ArgumentException.
    /// </summary>
    internal static bool TryGetExactToken<T>( Dictionary<NameToken, IToken> entries, NameToken key, out T token ) where T : IToken
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      if( key == null )
        throw new ArgumentNullException( "key" );

      IToken tokenBuffer;
      if( entries.TryGetValue( key, out tokenBuffer ) )
      {
        if( tokenBuffer is T )
        {
          token = ( T )tokenBuffer;
          return true;
        }

        throw new ArgumentException( "Unexpected token type for key '" + key.Data + "'.", "key" );
      }

      token = default( T );
      return false;
    }

    /// <summary>
    /// Lenient lookup: an entry of a different type is treated like a missing key and returns false
    /// with default(T).
    /// </summary>
    internal static bool TryGetToken<T>( Dictionary<NameToken, IToken> entries, NameToken key, out T token ) where T : IToken
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      if( key == null )
        throw new ArgumentNullException( "key" );

      IToken tokenBuffer;
      if( entries.TryGetValue( key, out tokenBuffer ) && tokenBuffer is T )
      {
        token = ( T )tokenBuffer;
        return true;
      }

      token = default( T );
      return false;
    }

    internal static bool TryGetDouble( Dictionary<NameToken, IToken> entries, NameToken key, out double? value )
    {
      NumberToken numberToken;
      if( TryGetExactToken<NumberToken>( entries, key, out numberToken ) )
      {
        value = numberToken.Data;
        return true;
      }

      value = null;
      return false;
    }

    /// <summary>
    /// The number is stored as a double and cast to int, which truncates toward zero: 2.7 becomes 2
    /// and -2.7 becomes -2.
    /// </summary>
    internal static bool TryGetInt32( Dictionary<NameToken, IToken> entries, NameToken key, out int? value )
    {
      NumberToken numberToken;
      if( TryGetExactToken<NumberToken>( entries, key, out numberToken ) )
      {
        value = ( int )numberToken.Data;
        return true;
      }

      value = null;
      return false;
    }

    internal static bool TryGetName( Dictionary<NameToken, IToken> entries, NameToken key, out string value )
    {
      NameToken nameToken;
      if( TryGetExactToken<NameToken>( entries, key, out nameToken ) )
      {
        value = nameToken.Data;
        return true;
      }

      value = null;
      return false;
    }

    internal static bool TryGetIndirectObjectReference( Dictionary<NameToken, IToken> entries, NameToken key, out IndirectObjectReference value )
    {
      IndirectObjectReferenceToken indirectObjectReferenceToken;
      if( TryGetExactToken<IndirectObjectReferenceToken>( entries, key, out indirectObjectReferenceToken ) )
      {
        value = indirectObjectReferenceToken.Data;
        return true;
      }

      value = null;
      return false;
    }

    /// <summary>
    /// Accepts either a single name or an array of names and returns both as a list of strings. The
    /// name check is lenient, so a non-name entry falls through to the array check, which is
    /// strict: a value that is neither name nor array throws ArgumentException, while an array
    /// holding any non-name element returns false. Example: [/A /B] yields {A, B} and /A yields
    /// {A}.
    /// </summary>
    internal static bool TryGetNameOrArray( Dictionary<NameToken, IToken> entries, NameToken key, out IList<string> value )
    {
      NameToken nameToken;
      if( TryGetToken( entries, key, out nameToken ) )
      {
        value = new[] { nameToken.Data };
        return true;
      }

      ArrayToken arrayToken;
      if( TryGetExactToken( entries, key, out arrayToken ) )
      {
        // All is true on an empty array, so [] produces an empty list and returns true.
        if( !arrayToken.Data.All( token => ( token is NameToken ) ) )
        {
          value = null;
          return false;
        }

        value = arrayToken.Data.Cast<NameToken>( ).Select( token => token.Data ).ToArray( );
        return true;
      }

      value = null;
      return false;
    }

    /// <summary>
    /// Elements are cast without a type check, so an array with a non-number element throws
    /// InvalidCastException rather than returning false.
    /// </summary>
    internal static bool TryGetDoubleArray( Dictionary<NameToken, IToken> entries, NameToken key, out IList<double> value )
    {
      ArrayToken arrayToken;
      if( TryGetExactToken( entries, key, out arrayToken ) )
      {
        value = arrayToken.Data.Cast<NumberToken>( ).Select( token => token.Data ).ToArray( );
        return true;
      }

      value = null;
      return false;
    }

    #endregion
     
    #region Query methods

    /// <summary>
    /// Returns default(T), which is null for token classes, when the key is missing; a present
    /// entry of the wrong type still throws through the strict lookup.
    /// </summary>
    internal static T GetExactTokenOrDefault<T>( Dictionary<NameToken, IToken> entries, NameToken key ) where T : IToken
    {
      T token;
      if( TryGetExactToken<T>( entries, key, out token ) )
        return token;

      return default( T );
    }

    /// <summary>
    /// Same as GetExactTokenOrDefault, except that a wrong-typed entry also gives default(T)
    /// instead of throwing.
    /// </summary>
    internal static T GetTokenOrDefault<T>( Dictionary<NameToken, IToken> entries, NameToken key ) where T : IToken
    {
      T token;
      if( TryGetToken<T>( entries, key, out token ) )
        return token;

      return default( T );
    }

    /// <summary>
    /// Returns null when the key is missing; a present non-number value throws through the strict
    /// lookup.
    /// </summary>
    internal static double? GetDoubleOrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      NumberToken numberToken = GetExactTokenOrDefault<NumberToken>( entries, key );
      if( numberToken != null )
        return numberToken.Data;

      return null;
    }

    /// <summary>
    /// Truncates like TryGetInt32, so a stored 3.9 comes back as 3.
    /// </summary>
    internal static int? GetInt32OrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      NumberToken numberToken = GetExactTokenOrDefault<NumberToken>( entries, key );
      if( numberToken != null )
        return ( int )numberToken.Data;

      return null;
    }

    internal static string GetNameOrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      NameToken valueToken = GetExactTokenOrDefault<NameToken>( entries, key );
      if( valueToken != null )
        return valueToken.Data;

      return null;
    }

    internal static IndirectObjectReference GetIndirectObjectReferenceOrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      IndirectObjectReferenceToken valueToken = GetExactTokenOrDefault<IndirectObjectReferenceToken>( entries, key );
      if( valueToken != null )
        return valueToken.Data;

      return null;
    }

    internal static IList<string> GetNameOrArrayOrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      IList<string> value;
      if( TryGetNameOrArray( entries, key, out value ) )
        return value;

      return null;
    }

    internal static IList<double> GetDoubleArrayOrDefault( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      IList<double> value;
      if( TryGetDoubleArray( entries, key, out value ) )
        return value;

      return null;
    }

    /// <summary>
    /// Untyped lookup returning whatever token is stored, or null. The key is not checked here; a
    /// null key makes Dictionary.TryGetValue throw ArgumentNullException.
    /// </summary>
    internal static IToken GetTokenOrDefault(Dictionary<NameToken, IToken> entries, NameToken key)
    {
      if (entries == null)
        throw new ArgumentNullException("entries");

      IToken token;
      if (!entries.TryGetValue(key, out token))
        return null;

      return token;
    }

    internal static bool? GetBooleanOrNull( Dictionary<NameToken, IToken> entries, NameToken key )
    {
      BooleanToken booleanToken = GetExactTokenOrDefault<BooleanToken>( entries, key );
      if( booleanToken != null )
        return booleanToken.Data;

      return null;
    }

    #endregion

    #region Modifying methods

    /// <summary>
    /// Each setter maps a null value to removal of the key through SetToken, so a null is never
    /// stored as an entry.
    /// </summary>
    internal static void SetDouble( Dictionary<NameToken, IToken> entries, NameToken key, double? value )
    {
      SetToken( entries, key, value != null
                            ? new NumberToken( value.Value, null )
                            : null );
    }

    internal static void SetInt32( Dictionary<NameToken, IToken> entries, NameToken key, int? value )
    {
      SetToken( entries, key, value != null
                            ? new NumberToken( value.Value, null )
                            : null );
    }

    internal static void SetName( Dictionary<NameToken, IToken> entries, NameToken key, string value )
    {
      SetToken( entries, key, value != null
                            ? new NameToken( value )
                            : null );
    }

    internal static void SetIndirectObjectReference( Dictionary<NameToken, IToken> entries, NameToken key, IndirectObjectReference value )
    {
      SetToken( entries, key, value != null
                            ? new IndirectObjectReferenceToken( value )
                            : null );
    }

    /// <summary>
    /// This single-string overload writes a bare name token, not a one-element array.
    /// </summary>
    internal static void SetNameOrArray( Dictionary<NameToken, IToken> entries, NameToken key, string value )
    {
      SetToken( entries, key, value != null
                            ? new NameToken( value )
                            : null );
    }

    internal static void SetNameOrArray( Dictionary<NameToken, IToken> entries, NameToken key, IList<string> values )
    {
      // A null or empty list removes the key instead of writing an empty array.
      if( values != null && values.Count > 0 )
      {
        ArrayToken arrayToken = new ArrayToken( values.Select( item => new NameToken( item ) ).ToArray( ) );
        SetToken( entries, key, arrayToken );
      }
      else
      {
        SetToken( entries, key, null );
      }
    }

    internal static void SetDoubleArray( Dictionary<NameToken, IToken> entries, NameToken key, IList<double> values )
    {
      if( values != null && values.Count > 0 )
      {
        ArrayToken arrayToken = new ArrayToken( values.Select( item => new NumberToken( item, null ) ).ToArray( ) );
        SetToken( entries, key, arrayToken );
      }
      else
      {
        SetToken( entries, key, null );
      }
    }

    /// <summary>
    /// Uses the shared BooleanToken.True and BooleanToken.False instances rather than creating new
    /// tokens.
    /// </summary>
    internal static void SetBoolean( Dictionary<NameToken, IToken> entries, NameToken key, bool? value )
    {
      SetToken( entries, key, value != null
                            ? value.Value
                              ? BooleanToken.True
                              : BooleanToken.False
                            : null );
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Sole write path for every setter: indexer assignment replaces an existing entry, and Remove
    /// on a missing key has no effect, so clearing an absent entry does nothing.
    /// </summary>
    private static void SetToken( Dictionary<NameToken, IToken> entries, NameToken key, IToken token )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      if( key == null )
        throw new ArgumentNullException( "key" );

      if( token != null )
      {
        entries[ key ] = token;
      }
      else
      {
        entries.Remove( key );
      }
    }

    #endregion
  }
}
