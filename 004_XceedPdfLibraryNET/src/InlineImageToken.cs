/*
 * Wraps an image's parameter dictionary and raw bytes as one token and writes them into a stream
 * as a single inline-image block. The block is an opening marker, one key-value line per
 * dictionary entry, then the image-data marker, the bytes and a closing marker.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class InlineImageToken : IDataToken<byte[]>
  {
    /// <summary>
    /// Both arguments are required, and a null one throws before either property is set.
    /// </summary>
    internal InlineImageToken( Dictionary<NameToken, IToken> dictionary, byte[] data )
    {
      Dictionary = dictionary ?? throw new ArgumentNullException( "dictionary" );
      Data = data ?? throw new ArgumentNullException( "data" );
    }

    public byte[] Data
    {
      get;
    }

    internal Dictionary<NameToken, IToken> Dictionary
    {
      get;
    }

    public override bool Equals( object obj )
    {
      // Data.Equals compares the arrays by reference, so tokens built from separate arrays holding
      // the same bytes are unequal. The dictionary plays no part in equality.
      return ( obj is InlineImageToken objToken ) && ( objToken.Data.Equals( Data ) );
    }

    public override int GetHashCode()
    {
      return Data.GetHashCode();
    }

    public void Write( Stream stream )
    {
      WriterHelper.WriteText( stream, WriterHelper.BeginImage );
      WriterHelper.WriteNewLine( stream );

      if( Dictionary != null )
      {
        foreach( KeyValuePair<NameToken, IToken> kvp in Dictionary )
        {
          // Entries are written in the dictionary's enumeration order, one per line, with a single
          // space between key and value.
          kvp.Key.Write( stream );
          WriterHelper.WriteSpace( stream );
          kvp.Value.Write( stream );
          WriterHelper.WriteNewLine( stream );
        }
      }

      WriterHelper.WriteText( stream, WriterHelper.ImageData );
      WriterHelper.WriteSpace( stream );
      WriterHelper.WriteBytes( stream, Data );
      WriterHelper.WriteSpace( stream );
      WriterHelper.WriteText( stream, WriterHelper.EndImage );
      WriterHelper.WriteNewLine( stream );
    }
  }
}
