/*
 * Reverses PNG row prediction on inflated stream data. Decode checks that the data is a whole
 * number of rows, each being a filter-type byte plus the packed row bytes. It copies each row into
 * the output and has DecodeRow undo that row's filter in place, using the row above, which is
 * already decoded. GetPaethValue supplies the predictor for the Paeth filter type.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal static class PngPredictor
    {
        internal static byte[] Decode( byte[] data, int columns, int colors, int bitsPerComponent )
        {
            if( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            if( columns <= 0 )
            {
                throw new ArgumentOutOfRangeException( "columns" );
            }

            if( colors <= 0 )
            {
                throw new ArgumentOutOfRangeException( "colors" );
            }

            if( bitsPerComponent <= 0 )
            {
                throw new ArgumentOutOfRangeException( "bitsPerComponent" );
            }

            // Row bytes round bits up to whole bytes: 5 columns of 3 colors at 8 bits give 15
            // bytes, and 10 columns of 1 color at 1 bit give 2 bytes; bytes per pixel is at least
            // 1, so sub-byte samples use the byte to their left.
            var rowLength = ( ( checked( ( columns * colors * bitsPerComponent + 7 ) / 8 ) ) );
            int bytesPerPixel = Math.Max( 1, ( colors * bitsPerComponent + 7 ) / 8 );
            var chunkLength = 1 + rowLength;

            // The input must hold only whole rows; with 15-byte rows the length must be a multiple
            // of 16, because each row has its filter byte too.
            if( data.Length % chunkLength != 0 )
            {
                throw new ArgumentException( "Data length does not match expected row size." );
            }

            var rowCount = data.Length / chunkLength;

            // Unpack
            var decodedData = new byte[ checked( rowCount * rowLength ) ];
            for( int row = 0; row < rowCount; row++ )
            {
                var chunkOffset = row * chunkLength;
                var rowOffset = row * rowLength;

                var filterType = ( PngFilterType )data[ chunkOffset ];

                Buffer.BlockCopy( data, chunkOffset + 1, decodedData, rowOffset, rowLength );
                // Rows are decoded in order and in place, so Up, Average and Paeth read the
                // reconstructed row above; row 0 gets null, which makes up and upLeft count as 0.
                DecodeRow( decodedData, rowOffset, rowLength, row > 0 ? decodedData : null, rowOffset - rowLength, bytesPerPixel, filterType );
            }

            return decodedData;
        }

        /// <summary>
        /// Bytes are processed left to right, so left reads the already-decoded byte bytesPerPixel
        /// positions earlier; byte addition wraps modulo 256, and Average sums as int before
        /// halving, so left 200 and up 100 add 150. An undefined filter type throws
        /// NotSupportedException.
        /// </summary>
        internal static void DecodeRow( byte[] data, int offset, int length, byte[] previousData, int previousOffset, int bytesPerPixel, PngFilterType filterType )
        {
            for( int i = 0; i < length; i++ )
            {
                var left = ( i >= bytesPerPixel ) ? data[ offset + i - bytesPerPixel ] : ( byte )0;
                var up = ( previousData != null ) ? previousData[ previousOffset + i ] : ( byte )0;
                var upLeft = ( ( previousData != null ) && ( i >= bytesPerPixel ) ) ? previousData[ previousOffset + i - bytesPerPixel ] : ( byte )0;

                switch( filterType )
                {
                case PngFilterType.None:
                    break;
                case PngFilterType.Sub:
                    data[ offset + i ] += left;
                    break;
                case PngFilterType.Up:
                    data[ offset + i ] += up;
                    break;
                case PngFilterType.Average:
                    data[ offset + i ] += ( byte )( ( ( left + up ) / 2 ) );
                    break;
                case PngFilterType.Paeth:
                    data[ offset + i ] += GetPaethValue( left, up, upLeft );
                    break;
                default:
                    throw new NotSupportedException( string.Format( "Unsupported PNG filter type: {0}.", filterType ) );
                }
            }
        }

        /// <summary>
        /// Predicts p = a + b - c and returns whichever neighbour is closest to it, preferring a,
        /// then b, on ties. For a = 10, b = 20 and c = 5, p = 25 gives distances 15, 5 and 20, so b
        /// (20) is chosen.
        /// </summary>
        private static byte GetPaethValue( byte a, byte b, byte c )
        {
            var p = a + b - c;
            var pa = Math.Abs( p - a );
            var pb = Math.Abs( p - b );
            var pc = Math.Abs( p - c );

            if( ( pa <= pb ) && ( pa <= pc ) )
            {
                return a;
            }
            else if( pb <= pc )
            {
                return b;
            }
            else
            {
                return c;
            }
        }
    }
}
