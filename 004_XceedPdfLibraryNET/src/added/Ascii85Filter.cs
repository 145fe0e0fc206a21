/*
 * Decodes ASCII85 stream data. Each group of five characters from '!' to 'u' becomes four bytes,
 * 'z' stands for four zero bytes, whitespace is ignored and "~>" ends the data. A final partial
 * group of n characters gives n - 1 bytes. Encoding is not supported.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class Ascii85Filter : IFilter
    {
        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            if( input == null )
                throw new ArgumentNullException( "input" );

            using( var output = new MemoryStream() )
            {
                uint value = 0;
                int count = 0;

                for( int i = 0; i < input.Length; i++ )
                {
                    byte current = input[ i ];
                    if( ScannerHelper.IsWhitespace( current ) )
                        continue;

                    if( current == ( byte )'~' )
                        break;

                    if( current == ( byte )'z' && count == 0 )
                    {
                        output.Write( new byte[ 4 ], 0, 4 );
                        continue;
                    }

                    if( current < ( byte )'!' || current > ( byte )'u' )
                        throw new InvalidDataException( "Invalid ASCII85 character." );

                    value = unchecked( value * 85 + ( uint )( current - '!' ) );
                    count++;

                    if( count == 5 )
                    {
                        WriteGroup( output, value, 4 );
                        value = 0;
                        count = 0;
                    }
                }

                if( count > 1 )
                {
                    // Pad the partial group with 'u' (84) and keep count - 1 bytes.
                    for( int i = count; i < 5; i++ )
                        value = unchecked( value * 85 + 84 );

                    WriteGroup( output, value, count - 1 );
                }

                return output.ToArray();
            }
        }

        public byte[] Encode( byte[] bytes )
        {
            throw new NotSupportedException( "ASCII85 encoding is not supported." );
        }

        private static void WriteGroup( Stream output, uint value, int byteCount )
        {
            for( int i = 0; i < byteCount; i++ )
                output.WriteByte( ( byte )( value >> ( 24 - 8 * i ) ) );
        }
    }
}
