/*
 * Holds a parsed dictionary keyed by name tokens. Lookups go straight to the wrapped Dictionary,
 * ToString joins the entries as "<key, value>" pairs, and Write hands the entries to WriterHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal class DictionaryToken : IDataToken<Dictionary<NameToken, IToken>>
  {
    internal DictionaryToken( Dictionary<NameToken, IToken> data )
    {
      if( data == null )
        throw new ArgumentNullException( nameof( data ) );

      this.Data = data;
    }

    /// <summary>
    /// A Dictionary is wrapped as is; any other dictionary is copied first.
    /// </summary>
    internal DictionaryToken( IDictionary<NameToken, IToken> data )
      : this( ( data as Dictionary<NameToken, IToken> ) ?? new Dictionary<NameToken, IToken>( data ?? throw new ArgumentNullException( nameof( data ) ) ) )
    {
    }

    public Dictionary<NameToken, IToken> Data { get; }

    /// <summary>
    /// A null key throws, and a missing key returns false with value set to null.
    /// </summary>
    internal bool TryGetValue( NameToken key, out IToken value )
    {
      if( key == null )
        throw new ArgumentNullException( nameof( key ) );

      return this.Data.TryGetValue( key, out value );
    }

    public override string ToString()
    {
      return string.Join(
        ", ",
        this.Data.Select( x => string.Format( "<{0}, {1}>", x.Key, x.Value ) ) );
    }

    public void Write( Stream stream )
    {
      WriterHelper.WriteDictionary( stream, this.Data );
    }
  }
}
