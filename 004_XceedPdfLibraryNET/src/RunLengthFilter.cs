/*
 * Decodes RunLengthDecode data driven by length bytes. A length of 0–127 copies the next length +
 * 1 bytes, a length of 129–255 repeats the next byte 257 − length times, and 128 ends the data.
 * Encoding is not supported.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class RunLengthFilter : IFilter
    {
        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            if( input == null )
                throw new ArgumentNullException( "input" );

            using( var output = new MemoryStream() )
            {
                for( int i = 0; i < input.Length; i++ )
                {
                    byte length = input[ i ];
                    if( length == 128 )
                        break;

                    if( length <= 127 )
                    {
                        int literalLength = length + 1;
                        // All literal bytes must follow the length byte. For length 2 at index i,
                        // bytes i+1 to i+3 must exist, so input.Length − i must be greater than 3.
                        if( literalLength >= input.Length - i )
                            throw new InvalidDataException( "RunLengthDecode literal run exceeds the input length." );

                        FlateFilter.EnsureDecodedCapacity( output, literalLength );
                        output.Write( input, i + 1, literalLength );
                        // Skips the copied bytes; the loop increment then moves to the next length
                        // byte.
                        i += literalLength;
                        continue;
                    }

                    // For example, length 254 repeats the byte 3 times and length 129 repeats it
                    // 128 times.
                    int repeatCount = 257 - length;
                    if( i + 1 >= input.Length )
                        throw new InvalidDataException( "RunLengthDecode repeat run is missing its repeated byte." );

                    FlateFilter.EnsureDecodedCapacity( output, repeatCount );
                    byte repeatedByte = input[ i + 1 ];
                    for( int repeatIndex = 0; repeatIndex < repeatCount; repeatIndex++ )
                    {
                        output.WriteByte( repeatedByte );
                    }

                    // Skips the repeated byte; the loop increment moves past it to the next length
                    // byte.
                    i++;
                }

                return output.ToArray();
            }
        }

        public byte[] Encode( byte[] bytes )
        {
            throw new NotSupportedException( "RunLength encoding is not supported." );
        }
    }
}
