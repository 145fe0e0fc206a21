/*
 * Holds a stream object: its dictionary plus the raw bytes, still in encoded form. The
 * dictionary's Filter entry selects a chain of shared filter instances from a fixed table keyed by
 * filter name. Decode runs that chain in listed order. Encode runs it in reverse and builds a new
 * token whose copied dictionary carries updated lengths. Write emits the dictionary, followed by
 * the data framed by the stream start and end keywords.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  sealed class StreamToken : IDataToken<byte[]>
  {
    internal StreamToken( Dictionary<NameToken, IToken> streamDictionary, byte[] data )
    {
      if( streamDictionary == null )
        throw new ArgumentNullException( "streamDictionary" );
      this.Data = data;
      this.StreamDictionary = streamDictionary;
    }

    public byte[] Data { get; }

    internal Dictionary<NameToken, IToken> StreamDictionary { get; }

    /// <summary>
    /// The data is written byte for byte as held, so it must already be encoded to match the
    /// dictionary's filters and Length.
    /// </summary>
    public void Write( Stream stream )
    {
      WriterHelper.WriteDictionary( stream, this.StreamDictionary );
      WriterHelper.WriteNewLine( stream );
      WriterHelper.WriteText( stream, WriterHelper.StreamStart );
      WriterHelper.WriteNewLine( stream );
      WriterHelper.WriteBytes( stream, this.Data );
      WriterHelper.WriteNewLine( stream );
      WriterHelper.WriteText( stream, WriterHelper.StreamEnd );
    }

    public override string ToString()
    {
      // Lists only the dictionary entries, as <key, value> pairs; the data bytes are not shown.
      return string.Join( ", ", this.StreamDictionary.Select( x => string.Format( "<{0}, {1}>", x.Key, x.Value ) ) );
    }

    /// <summary>
    /// Filters are listed in decode order, so encoding walks them backwards. With Filter
    /// [/ASCII85Decode /FlateDecode], the data is Flate-encoded first and then ASCII85-encoded, and
    /// Decode undoes ASCII85 before Flate. The caller's dictionary is not modified: the copy sets
    /// Length to the encoded byte count and Length1 to the original byte count.
    /// </summary>
    internal static StreamToken Encode( Dictionary<NameToken, IToken> streamDictionary, byte[] data )
    {
      if( streamDictionary == null )
        throw new ArgumentNullException( "streamDictionary" );

      IList<IFilter> filters = StreamToken.GetFilters( streamDictionary );
      byte[] outputBytes = data;
      // filters is typed as IList, so Reverse here is the LINQ extension, which yields a reversed
      // sequence without reordering the list.
      foreach( IFilter filter in filters.Reverse() )
      {
        outputBytes = filter.Encode( outputBytes );
      }

      return new StreamToken( new Dictionary<NameToken, IToken>( streamDictionary ) { [ NameToken.Length ] = new NumberToken( outputBytes.Length ), [ NameToken.Length1 ] = new NumberToken( data.Length ) }, outputBytes );
    }

    /// <summary>
    /// With no Filter entry the chain is empty and the stored bytes are returned as they are. Each
    /// filter also receives this token.
    /// </summary>
    internal byte[] Decode()
    {
      byte[] outputBytes = this.Data;

      foreach( IFilter filter in this.GetFilters() )
      {
        outputBytes = filter.Decode( outputBytes, this );
      }

      return outputBytes;
    }

    internal IList<IFilter> GetFilters()
    {
      return StreamToken.GetFilters( this.StreamDictionary );
    }

    /// <summary>
    /// Filter may be a single name or an array of names, and a missing entry yields an empty list.
    /// An unknown name throws ArgumentException, an array element that is not a name throws
    /// InvalidDataException, and any other token type throws InvalidOperationException.
    /// </summary>
    static IList<IFilter> GetFilters( Dictionary<NameToken, IToken> streamDictionary )
    {
      IList<IFilter> filters = new List<IFilter>();

      IToken filterToken;
      if( streamDictionary.TryGetValue( NameToken.Filter, out filterToken ) )
      {
        NameToken nameToken = filterToken as NameToken;
        if( nameToken != null )
        {
          IFilter filter;
          if( !StreamToken.Filters.TryGetValue( nameToken.Data, out filter ) )
            throw new ArgumentException( "Unrecognized filter ($" + nameToken.Data + ")." );

          filters.Add( filter );
        }
        else
        {
          ArrayToken arrayToken = filterToken as ArrayToken;
          if( arrayToken != null )
          {
            foreach( IToken filterIndex in arrayToken.Data )
            {
              nameToken = filterIndex as NameToken;
              if( nameToken == null )
                throw new InvalidDataException( "Filter must be a NameToken in the ArrayToken." );

              IFilter filter;
              if( !StreamToken.Filters.TryGetValue( nameToken.Data, out filter ) )
                throw new ArgumentException( "Unrecognized filter ($" + nameToken.Data + ")." );

              filters.Add( filter );
            }
          }
          else
          {
            throw new InvalidOperationException( "Unknown Filter for StreamToken." );
          }
        }
      }

      return filters;
    }

    internal static readonly String BeginTag = "stream";
    internal static readonly String EndTag = "endstream";

    internal static readonly String FlateDecode = "FlateDecode";
    internal static readonly String DCTDecode = "DCTDecode";
    internal static readonly String JPXDecode = "JPXDecode";
    internal static readonly String Ascii85Decode = "ASCII85Decode";
    internal static readonly String AsciiHexDecode = "ASCIIHexDecode";
    internal static readonly String RunLengthDecode = "RunLengthDecode";
    internal static readonly String LZWDecode = "LZWDecode";

    /// <summary>
    /// One instance per filter name, shared by every stream token.
    /// </summary>
    private static readonly Dictionary<string, IFilter> Filters = new Dictionary<string, IFilter>()
    {
      { StreamToken.FlateDecode, new FlateFilter() },
      { StreamToken.DCTDecode, new DCTFilter() },
      { StreamToken.JPXDecode, new JPXFilter() },
      { StreamToken.Ascii85Decode, new Ascii85Filter() },
      { StreamToken.AsciiHexDecode, new AsciiHexFilter() },
      { StreamToken.RunLengthDecode, new RunLengthFilter() },
      { StreamToken.LZWDecode, new LZWFilter() }
    };
  }
}
