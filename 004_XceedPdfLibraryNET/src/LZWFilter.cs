/*
 * Decodes LZW-compressed stream data, reading codes most-significant bit first at widths that grow
 * from 9 to 12 bits. Decode takes EarlyChange and the predictor settings from the stream's decode
 * parameters. DecodeLzwData rebuilds the string table while reading codes. Predictor 1 returns the
 * data as decoded, predictors 10–15 pass it through PngPredictor, and any other predictor throws.
 * Encoding is not supported.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class LZWFilter : IFilter
    {
        /// <summary>
        /// Code 256 resets the table and width, 257 ends the data, 258 is the first code assigned
        /// to a new table entry, and 4096 entries is the 12-bit limit.
        /// </summary>
        private const int ClearTableCode = 256;
        private const int EndOfDataCode = 257;
        private const int FirstAvailableCode = 258;
        private const int MaxTableSize = 4096;

        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            if( input == null )
                throw new ArgumentNullException( "input" );

            if( streamToken == null )
                throw new ArgumentNullException( "streamToken" );

            Dictionary<NameToken, IToken> parameters = FlateFilter.GetParameters( streamToken.StreamDictionary, StreamToken.LZWDecode );
            // The default of 1 widens codes one entry earlier than 0 does; see UpdateCodeSize.
            int earlyChange = GetInt32OrDefault( parameters, NameToken.EarlyChange, 1 );
            if( earlyChange != 0 && earlyChange != 1 )
                throw new NotSupportedException( "LZW EarlyChange must be 0 or 1." );

            byte[] decodedData = DecodeLzwData( input, earlyChange );
            int predictor = GetInt32OrDefault( parameters, NameToken.Predictor, 1 );
            if( predictor == 1 )
                return decodedData;

            int columns = GetInt32OrDefault( parameters, NameToken.Columns, 1 );
            int colors = GetInt32OrDefault( parameters, NameToken.Colors, 1 );
            int bitsPerComponent = GetInt32OrDefault( parameters, NameToken.BitsPerComponent, 8 );
            if( predictor >= 10 && predictor <= 15 )
                return PngPredictor.Decode( decodedData, columns, colors, bitsPerComponent );

            throw new NotSupportedException( string.Format( "Unsupported LZW predictor: {0}", predictor ) );
        }

        public byte[] Encode( byte[] bytes )
        {
            throw new NotSupportedException( "LZW encoding is not supported." );
        }

        /// <summary>
        /// Each table entry holds a complete byte string. After each code, a new entry is added:
        /// the previous string plus the first byte of the current one. A code equal to nextCode is
        /// not yet in the table, so it decodes as the previous string plus its own first byte. For
        /// example, previous "A" followed by that code gives "AA".
        /// </summary>
        private static byte[] DecodeLzwData( byte[] input, int earlyChange )
        {
            var reader = new LZWBitReader( input );
            byte[][] table = CreateInitialTable();
            int nextCode = FirstAvailableCode;
            int codeSize = 9;
            byte[] previous = null;

            using( var output = new MemoryStream() )
            {
                while( true )
                {
                    int code = reader.ReadBits( codeSize );
                    // A result of -1 means fewer bits remain than the current width. A truncated
                    // stream therefore ends decoding without an error.
                    if( code < 0 )
                    {
                        break;
                    }

                    if( code == ClearTableCode )
                    {
                        table = CreateInitialTable();
                        nextCode = FirstAvailableCode;
                        codeSize = 9;
                        // Clearing previous means the first code after a reset adds no table
                        // entry.
                        previous = null;
                        continue;
                    }

                    if( code == EndOfDataCode )
                    {
                        break;
                    }

                    byte[] current;
                    // Codes 0–255 are always present. Codes 256 and 257 were handled above, so
                    // only learned codes reach the later branches.
                    if( code < nextCode && table[ code ] != null )
                    {
                        current = table[ code ];
                    }
                    else if( code == nextCode && previous != null )
                    {
                        current = AppendByte( previous, previous[ 0 ] );
                    }
                    else
                    {
                        throw new InvalidDataException( "The LZW stream contains an invalid code." );
                    }

                    FlateFilter.EnsureDecodedCapacity( output, current.Length );
                    output.Write( current, 0, current.Length );

                    // Once 4096 entries exist the table stops growing, but existing codes still
                    // decode until a clear code arrives.
                    if( previous != null && nextCode < MaxTableSize )
                    {
                        table[ nextCode ] = AppendByte( previous, current[ 0 ] );
                        nextCode++;
                        UpdateCodeSize( nextCode, earlyChange, ref codeSize );
                    }

                    previous = current;
                }

                return output.ToArray();
            }
        }

        private static byte[][] CreateInitialTable()
        {
            var table = new byte[ MaxTableSize ][];
            for( int i = 0; i < ClearTableCode; i++ )
            {
                table[ i ] = new[] { checked( ( byte )i ) };
            }

            return table;
        }

        private static byte[] AppendByte( byte[] bytes, byte value )
        {
            var result = new byte[ bytes.Length + 1 ];
            Buffer.BlockCopy( bytes, 0, result, 0, bytes.Length );
            result[ result.Length - 1 ] = value;
            return result;
        }

        /// <summary>
        /// The width grows once nextCode reaches 2^codeSize − earlyChange and stops at 12. From
        /// width 9, EarlyChange 1 switches to 10 bits at nextCode 511, and EarlyChange 0 switches
        /// at 512.
        /// </summary>
        private static void UpdateCodeSize( int nextCode, int earlyChange, ref int codeSize )
        {
            if( codeSize < 12 && nextCode >= ( 1 << codeSize ) - earlyChange )
            {
                codeSize++;
            }
        }

        /// <summary>
        /// Returns the default if the parameters or the key are missing, and throws if the value is
        /// not a number. The checked cast throws on values outside the int range.
        /// </summary>
        private static int GetInt32OrDefault( Dictionary<NameToken, IToken> parameters, NameToken key, int defaultValue )
        {
            if( parameters == null )
                return defaultValue;

            IToken token;
            if( !parameters.TryGetValue( key, out token ) )
                return defaultValue;

            var numberToken = token as NumberToken;
            if( numberToken == null )
                throw new NotSupportedException( key.Data + " must be a number." );

            return checked( ( int )numberToken.Data );
        }

        /// <summary>
        /// Reads big-endian bit fields that may span byte boundaries, keeping its position in
        /// m_bitOffset. For example, bytes 0x80 0x40 read at 9 bits give binary 100000000, which is
        /// 256, the clear code.
        /// </summary>
        private sealed class LZWBitReader
        {
            private readonly byte[] m_data;
            private int m_bitOffset;

            internal LZWBitReader( byte[] data )
            {
                m_data = data ?? throw new ArgumentNullException( "data" );
            }

            internal int ReadBits( int bitCount )
            {
                if( bitCount <= 0 )
                    throw new ArgumentOutOfRangeException( "bitCount" );

                // A request larger than the remaining bits returns -1 and leaves the position
                // unchanged.
                if( m_bitOffset + bitCount > m_data.Length * 8 )
                    return -1;

                int result = 0;
                for( int bitIndex = 0; bitIndex < bitCount; bitIndex++ )
                {
                    int byteIndex = m_bitOffset / 8;
                    int bitPosition = 7 - ( m_bitOffset % 8 );
                    int bit = ( m_data[ byteIndex ] >> bitPosition ) & 0x01;
                    result = ( result << 1 ) | bit;
                    m_bitOffset++;
                }

                return result;
            }
        }
    }
}
