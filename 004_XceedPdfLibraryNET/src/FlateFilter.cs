/*
 * Decompresses and compresses zlib-wrapped deflate data for streams. Decode skips the two-byte
 * zlib header, inflates in 32 KB reads with a 64 MiB limit enforced by EnsureDecodedCapacity, and
 * then undoes PNG predictors 10 to 15 through PngPredictor. The predictor settings come from the
 * decode parameters that GetParameters and TryGetFilterIndex match to this filter. Encode deflates
 * the input and wraps it in a zlib header and a big-endian Adler-32 trailer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;

namespace Xceed.PdfLibrary.NET
{
    internal class FlateFilter : IFilter
    {
        #region Fields
        /// <summary>
        /// Upper limit of 67,108,864 bytes on the inflated output; it is checked before every write
        /// in Decode.
        /// </summary>
        private const int MaximumDecodedBytes = 64 * 1024 * 1024;
        #endregion Fields

        #region IFilter members
        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            if( input == null )
            {
                throw new ArgumentNullException( "input" );
            }

            if( streamToken == null )
            {
                throw new ArgumentNullException( "streamToken" );
            }

            // Decompress.
            byte[] decompressedBytes = null;
            using( MemoryStream inputStream = new MemoryStream( input ) )
            using( MemoryStream outputStream = new MemoryStream() )
            {
                // DeflateStream reads raw deflate data, so the two zlib header bytes are consumed
                // first; the trailing Adler-32 is left unread.
                inputStream.ReadByte();
                inputStream.ReadByte();
                using( DeflateStream deflateStream = new DeflateStream( inputStream, CompressionMode.Decompress ) )
                {
                    byte[] buffer = new byte[ 32 * 1024 ];
                    int count;
                    while( ( count = deflateStream.Read( buffer, 0, buffer.Length ) ) > 0 )
                    {
                        // The limit is checked before each chunk is written, so oversized output
                        // fails as soon as its total would pass 64 MiB.
                        FlateFilter.EnsureDecodedCapacity( outputStream, count );
                        outputStream.Write( buffer, 0, count );
                    }

                    decompressedBytes = outputStream.ToArray();
                }
            }

            // Decompress Parameters.
            int predictor = -1;
            // Parameters may be a single dictionary or an entry of an array lined up with the
            // Filter array; see GetParameters.
            var parameters = GetParameters( streamToken.StreamDictionary, StreamToken.FlateDecode );
            IToken tmp;
            if( parameters.TryGetValue( NameToken.Predictor, out tmp ) )
            {
                NumberToken numberToken = tmp as NumberToken;
                if( numberToken != null )
                {
                    predictor = ( int )numberToken.Data;
                }
            }

            // -1 means there is no Predictor entry or its value is not a number, and 1 means no
            // prediction; both return the inflated bytes directly.
            if( predictor == -1 || predictor == 1 )
            {
                return decompressedBytes;
            }

            // The defaults are 1 column, 1 color and 8 bits per component when the entries are
            // absent or not numbers.
            int columns = 1;
            if( parameters.TryGetValue( NameToken.Columns, out tmp ) )
            {
                NumberToken numberToken = tmp as NumberToken;
                if( numberToken != null )
                {
                    columns = ( int )numberToken.Data;
                }
            }

            int colors = 1;
            if( parameters.TryGetValue( NameToken.Colors, out tmp ) )
            {
                NumberToken numberToken = tmp as NumberToken;
                if( numberToken != null )
                {
                    colors = ( int )numberToken.Data;
                }
            }

            int bitsPerComponent = 8;
            if( parameters.TryGetValue( NameToken.BitsPerComponent, out tmp ) )
            {
                NumberToken numberToken = tmp as NumberToken;
                if( numberToken != null )
                {
                    bitsPerComponent = ( int )numberToken.Data;
                }
            }

            // For values 10 to 15 each row carries its own PNG filter-type byte, so one decoder
            // serves all six; any other value, including 2, throws NotSupportedException.
            if( predictor >= 10 && predictor <= 15 )
            {
                return PngPredictor.Decode( decompressedBytes, columns, colors, bitsPerComponent );
            }
            else
            {
                throw new NotSupportedException( string.Format( "Unsupported Flate predictor: {0}", predictor ) );
            }
        }

        /// <summary>
        /// Null input returns a new empty array and empty input returns the same array, without any
        /// zlib wrapping.
        /// </summary>
        public byte[] Encode( byte[] bytes )
        {
            if( bytes == null || bytes.Length == 0 )
                return bytes ?? new byte[ 0 ];

            using( MemoryStream memStream = new MemoryStream() )
            {
                using( DeflateStream deflate = new DeflateStream( memStream, CompressionMode.Compress ) )
                {
                    deflate.Write( bytes, 0, bytes.Length );
                }
                byte[] buffer = memStream.ToArray();

                // Add the ZLib Header.
                byte[] withHeaderAndFooterBytes = new byte[ buffer.Length + 2 + 4 ];
                // 0x78 selects deflate with a 32K window, and 0x7801 = 30721 = 31 * 991 satisfies
                // the zlib rule that the two header bytes form a multiple of 31.
                withHeaderAndFooterBytes[ 0 ] = 120;
                withHeaderAndFooterBytes[ 1 ] = 1;
                Array.Copy( buffer, 0, withHeaderAndFooterBytes, 2, buffer.Length );

                // Compute the Adler-32 checksum and add the ZLib Footer.
                int adler32Footer = GetAdler32Footer( bytes );
                int footerIndex;
                footerIndex = 2 + buffer.Length;
                withHeaderAndFooterBytes[ footerIndex ] = ( byte )( adler32Footer >> 24 );
                withHeaderAndFooterBytes[ ++footerIndex ] = ( byte )( adler32Footer >> 16 );
                withHeaderAndFooterBytes[ ++footerIndex ] = ( byte )( adler32Footer >> 8 );
                withHeaderAndFooterBytes[ ++footerIndex ] = ( byte )adler32Footer;

                return withHeaderAndFooterBytes;
            }
        }

        /// <summary>
        /// Throws InvalidDataException when length plus bytesToAppend would exceed the limit;
        /// otherwise it grows capacity to the largest of the required length, 256 and double the
        /// current capacity, capped at the limit. For example, with capacity 256, length 200 and
        /// 100 to append, the required 300 grows capacity to 512.
        /// </summary>
        internal static void EnsureDecodedCapacity( MemoryStream destination, int bytesToAppend )
        {
            if( destination == null )
            {
                throw new ArgumentNullException( "destination" );
            }

            long requiredLength = destination.Length + bytesToAppend;
            if( requiredLength > MaximumDecodedBytes )
            {
                throw new InvalidDataException( "Decoded PDF stream exceeds the size limit." );
            }

            if( requiredLength <= destination.Capacity )
            {
                return;
            }

            long grownCapacity = Math.Max( requiredLength, Math.Max( 256L, 2L * destination.Capacity ) );
            destination.Capacity = ( int )Math.Min( grownCapacity, MaximumDecodedBytes );
        }

        /// <summary>
        /// A DecodeParms dictionary is returned as it stands whatever the filter is; a DecodeParms
        /// array yields the dictionary at the filter's position in the Filter entry. In every other
        /// case, including a null dictionary, a missing key, an index past the array or a
        /// non-dictionary element, an empty dictionary is returned.
        /// </summary>
        internal static Dictionary<NameToken, IToken> GetParameters( Dictionary<NameToken, IToken> streamDictionary, string filterName )
        {
            var parameters = new Dictionary<NameToken, IToken>();
            if( streamDictionary == null )
                return parameters;

            if( !streamDictionary.TryGetValue( NameToken.DecodeParameters, out IToken parameterToken ) )
                return parameters;

            if( parameterToken is DictionaryToken parameterDictionary )
                return parameterDictionary.Data;

            ArrayToken parameterList = parameterToken as ArrayToken;
            if( parameterList != null && FlateFilter.TryGetFilterIndex( streamDictionary, filterName, out int filterIndex ) && filterIndex < parameterList.Data.Count )
            {
                DictionaryToken candidateDictionary = parameterList.Data[ filterIndex ] as DictionaryToken;
                if( candidateDictionary != null )
                {
                    return candidateDictionary.Data;
                }
            }

            return parameters;
        }

        /// <summary>
        /// Matches names by ordinal comparison; a single Filter name gives index 0 when it matches,
        /// and an array gives the first matching position; index stays -1 when the result is false.
        /// </summary>
        private static bool TryGetFilterIndex( Dictionary<NameToken, IToken> streamDictionary, string filterName, out int index )
        {
            index = -1;
            if( streamDictionary == null )
                return false;

            if( !streamDictionary.TryGetValue( NameToken.Filter, out IToken filterToken ) )
                return false;

            NameToken singleFilter = filterToken as NameToken;
            if( singleFilter != null )
            {
                if( string.Equals( singleFilter.Data, filterName, StringComparison.Ordinal ) )
                {
                    index = 0;
                    return true;
                }
                return false;
            }

            ArrayToken filterList = filterToken as ArrayToken;
            if( filterList != null )
            {
                for( int i = 0; i < filterList.Data.Count; i++ )
                {
                    if( filterList.Data[ i ] is NameToken token && string.Equals( token.Data, filterName, StringComparison.Ordinal ) )
                    {
                        index = i;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs sum A starts at 1 and sum of sums B at 0, both modulo 65521, and returns B in the
        /// high 16 bits and A in the low 16 bits. For bytes {1, 2}, A goes 2 then 4 and B goes 2
        /// then 6, giving 0x00060004.
        /// </summary>
        private static int GetAdler32Footer( byte[] bytes )
        {
            // see http://en.wikipedia.org/wiki/Adler-32
            const int BASE = 65521; // largest prime < 65536
            int A = 1;
            int B = 0;
            foreach( byte x in bytes )
            {
                A = ( A + x ) % BASE;
                B = ( A + B ) % BASE;
            }

            return ( B << 16 ) + A;
        }
        #endregion
    }
}
