/*
 * Replaces LZW compression with Flate compression, both in PDF object tokens and in inline images
 * inside page content. ConvertToken walks dictionaries and arrays recursively, rebuilding each
 * container and handing every stream to ConvertStreamToken. RewriteOperators lazily passes page
 * content operators through and swaps each inline image for a converted copy, but only when the
 * save options ask for it. Both paths act only when an LZW filter is present, use CanConvert to
 * require that every filter in the chain is one of five supported names, then decode, recompress
 * and rewrite the filter entries. An unsupported chain throws NotSupportedException instead of
 * being left in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class PdfALzwStreamConverter
  {
    /// <summary>
    /// Containers are rebuilt rather than mutated, and nested values are converted depth first. Any
    /// token that is not a stream, dictionary or array is returned as the same instance.
    /// </summary>
    internal static IToken ConvertToken( IToken token )
    {
      StreamToken streamToken = token as StreamToken;
      if( streamToken != null )
        return ConvertStreamToken( streamToken );

      DictionaryToken dictionaryToken = token as DictionaryToken;
      if( dictionaryToken != null )
      {
        Dictionary<NameToken, IToken> convertedDictionary = new Dictionary<NameToken, IToken>();
        foreach( KeyValuePair<NameToken, IToken> item in dictionaryToken.Data )
        {
          convertedDictionary.Add( item.Key, ConvertToken( item.Value ) );
        }

        return new DictionaryToken( convertedDictionary );
      }

      ArrayToken arrayToken = token as ArrayToken;
      if( arrayToken != null )
        return new ArrayToken( arrayToken.Data.Select( ConvertToken ).ToList() );

      return token;
    }

    /// <summary>
    /// A stream with no Filter entry returns true. A single name passes when it is supported. An
    /// array passes when every element is a supported name. Any other filter value type returns
    /// false.
    /// </summary>
    internal static bool CanConvert( StreamToken streamToken )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      IToken filterToken;
      if( !streamToken.StreamDictionary.TryGetValue( NameToken.Filter, out filterToken ) )
        return true;

      NameToken filterNameToken = filterToken as NameToken;
      if( filterNameToken != null )
        return CanConvertFilter( filterNameToken );

      ArrayToken filtersArrayToken = filterToken as ArrayToken;
      if( filtersArrayToken != null )
      {
        // All returns true for an empty array, so an empty filter array counts as convertible.
        return filtersArrayToken.Data.All( item =>
        {
          NameToken filterNameItem = item as NameToken;
          return (filterNameItem != null) && CanConvertFilter( filterNameItem );
        } );
      }

      return false;
    }

    /// <summary>
    /// The saveOptions check runs eagerly on this call. The operators null check lives in an
    /// iterator, so it only runs once the result is first enumerated. With the option off, the
    /// caller's sequence is returned unchanged.
    /// </summary>
    internal static IEnumerable<PageContentOperator> RewriteOperators( IEnumerable<PageContentOperator> operators, SaveOptions saveOptions )
    {
      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      if( !saveOptions.PdfWriteCleanupOptions.ConvertLzwDecodeToFlateDecode )
        return operators;

      return RewriteOperatorsIterator( operators );
    }

    private static PageContentOperator ConvertInlineImageOperator( InlineImageOperator inlineImage )
    {
      if( inlineImage == null )
        throw new ArgumentNullException( "inlineImage" );

      // Builds a stream-form copy with full filter names under the full keys. This lets an
      // abbreviated LZW filter on an inline image be detected, checked and decoded the same way as
      // a stream filter.
      Dictionary<NameToken, IToken> streamDictionary = CreateStreamDictionaryForInlineImage( inlineImage.Dictionary );
      if( !PdfACommonValidator.ContainsFilter( streamDictionary, NameToken.LZWDecode ) )
        return inlineImage;

      StreamToken streamToken = new StreamToken( streamDictionary, inlineImage.Data );
      if( !CanConvert( streamToken ) )
        throw new NotSupportedException( "This LZWDecode inline image cannot be converted to FlateDecode." );

      // The filter entries below are replaced by a single FlateDecode, so the decoded bytes are
      // recompressed under that one filter. For example, an inline image filtered with [/A85 /LZW]
      // ends up with only Flate.
      byte[] convertedData = WriterHelper.CompressBytes( streamToken.Decode() );

      // Starts from the original inline dictionary, so other abbreviated keys keep their inline
      // spelling. Both long and short spellings of the filter and decode parameter keys are
      // removed so that no stale entry survives next to the new one.
      Dictionary<NameToken, IToken> convertedDictionary = new Dictionary<NameToken, IToken>( inlineImage.Dictionary );
      convertedDictionary.Remove( NameToken.Filter );
      convertedDictionary.Remove( NameToken.InlineImageFilter );
      convertedDictionary.Remove( NameToken.DecodeParameters );
      convertedDictionary.Remove( NameToken.InlineImageDecodeParameters );
      convertedDictionary[ NameToken.InlineImageFilter ] = NameToken.FlateDecode;

      return new InlineImageOperator( convertedDictionary, convertedData );
    }

    /// <summary>
    /// The copy keeps the abbreviated keys as well. When both spellings exist, the full key wins
    /// because the short-circuit || reads it first.
    /// </summary>
    private static Dictionary<NameToken, IToken> CreateStreamDictionaryForInlineImage( Dictionary<NameToken, IToken> inlineImageDictionary )
    {
      Dictionary<NameToken, IToken> streamDictionary = new Dictionary<NameToken, IToken>( inlineImageDictionary );

      IToken filterToken;
      if( inlineImageDictionary.TryGetValue( NameToken.Filter, out filterToken ) ||
          inlineImageDictionary.TryGetValue( NameToken.InlineImageFilter, out filterToken ) )
      {
        streamDictionary[ NameToken.Filter ] = NormalizeInlineImageFilterToken( filterToken );
      }

      IToken decodeParametersToken;
      if( inlineImageDictionary.TryGetValue( NameToken.DecodeParameters, out decodeParametersToken ) ||
          inlineImageDictionary.TryGetValue( NameToken.InlineImageDecodeParameters, out decodeParametersToken ) )
      {
        streamDictionary[ NameToken.DecodeParameters ] = decodeParametersToken;
      }

      return streamDictionary;
    }

    /// <summary>
    /// Array elements that are not names are kept as they are. A filter value of any other type is
    /// returned unchanged.
    /// </summary>
    private static IToken NormalizeInlineImageFilterToken( IToken filterToken )
    {
      NameToken filterNameToken = filterToken as NameToken;
      if( filterNameToken != null )
        return new NameToken( NormalizeInlineImageFilterName( filterNameToken.Data ) );

      ArrayToken filtersArrayToken = filterToken as ArrayToken;
      if( filtersArrayToken != null )
      {
        return new ArrayToken( filtersArrayToken.Data.Select( item =>
        {
          NameToken filterNameItem = item as NameToken;
          return (filterNameItem == null) ? item : new NameToken( NormalizeInlineImageFilterName( filterNameItem.Data ) );
        } ).ToList() );
      }

      return filterToken;
    }

    /// <summary>
    /// Matching is case-sensitive; for example "LZW" becomes the full LZWDecode name. Any name not
    /// listed passes through unchanged, so CanConvertFilter later rejects it unless it already was
    /// a full supported name.
    /// </summary>
    private static string NormalizeInlineImageFilterName( string filterName )
    {
      switch( filterName )
      {
        case "Fl":
          return StreamToken.FlateDecode;
        case "LZW":
          return StreamToken.LZWDecode;
        case "A85":
          return StreamToken.Ascii85Decode;
        case "AHx":
          return StreamToken.AsciiHexDecode;
        case "RL":
          return StreamToken.RunLengthDecode;
        default:
          return filterName;
      }
    }

    private static IToken ConvertStreamToken( StreamToken streamToken )
    {
      if( streamToken == null )
        throw new ArgumentNullException( "streamToken" );

      Dictionary<NameToken, IToken> streamDictionary = new Dictionary<NameToken, IToken>( streamToken.StreamDictionary );
      if( !PdfACommonValidator.ContainsFilter( streamDictionary, NameToken.LZWDecode ) )
        return streamToken;

      if( !CanConvert( streamToken ) )
        throw new NotSupportedException( "This LZWDecode stream cannot be converted to FlateDecode." );

      byte[] convertedData = WriterHelper.CompressBytes( streamToken.Decode() );

      // Length must be updated to the new compressed byte count, otherwise the written stream
      // would declare the old LZW size.
      streamDictionary[ NameToken.Length ] = new NumberToken( convertedData.Length );
      // Filter is always written as a one-element array, even when the original was a single name.
      // Decode parameters are dropped because they described the old filter chain.
      streamDictionary[ NameToken.Filter ] = new ArrayToken( new List<IToken>()
      {
        NameToken.FlateDecode
      } );
      streamDictionary.Remove( NameToken.DecodeParameters );

      return new StreamToken( streamDictionary, convertedData );
    }

    /// <summary>
    /// A null name returns false. Names are compared exactly against the five full filter names.
    /// </summary>
    private static bool CanConvertFilter( NameToken filterName )
    {
      if( filterName == null )
        return false;

      return ( filterName.Data == StreamToken.LZWDecode )
          || ( filterName.Data == StreamToken.FlateDecode )
          || ( filterName.Data == StreamToken.Ascii85Decode )
          || ( filterName.Data == StreamToken.AsciiHexDecode )
          || ( filterName.Data == StreamToken.RunLengthDecode );
    }

    /// <summary>
    /// Operator order is preserved. Only inline image operators are replaced, and every other
    /// operator is yielded as the same instance.
    /// </summary>
    private static IEnumerable<PageContentOperator> RewriteOperatorsIterator( IEnumerable<PageContentOperator> operators )
    {
      if( operators == null )
        throw new ArgumentNullException( "operators" );

      foreach( PageContentOperator op in operators )
      {
        InlineImageOperator inlineImage = op as InlineImageOperator;
        if( inlineImage != null )
        {
          yield return ConvertInlineImageOperator( inlineImage );
          continue;
        }

        yield return op;
      }
    }
  }
}
