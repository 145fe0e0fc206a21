/*
 * Decodes ASCIIHex stream data. Pairs of hex digits become one byte each, whitespace is ignored,
 * and a '>' ends the data. Encoding is not supported.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class AsciiHexFilter : IFilter
    {
        public byte[] Decode( byte[] input, StreamToken streamToken )
        {
            if( input == null )
                throw new ArgumentNullException( "input" );

            using( var output = new MemoryStream() )
            {
                // Holds the first nibble of a pending pair; -1 means no pair is pending.
                int high = -1;

                for( int i = 0; i < input.Length; i++ )
                {
                    byte currentNibble = input[ i ];
                    if( ScannerHelper.IsWhitespace( currentNibble ) )
                        continue;

                    if( currentNibble == ( byte )'>' )
                        break;

                    byte numericValue = HexadecimalToken.GetNumericValue( currentNibble );
                    if( high < 0 )
                    {
                        high = numericValue;
                        continue;
                    }

                    // The first digit supplies the high nibble and the second the low nibble, so
                    // "4F" gives 0x4F.
                    output.WriteByte( checked( ( byte )( ( high << 4 ) | numericValue ) ) );
                    high = -1;
                }

                // With an odd number of digits, the last digit is padded with a zero low nibble,
                // so "7>" gives 0x70.
                if( high >= 0 )
                {
                    output.WriteByte( checked( ( byte )( high << 4 ) ) );
                }

                return output.ToArray();
            }
        }

        public byte[] Encode( byte[] bytes )
        {
            throw new NotSupportedException( "ASCIIHex encoding is not supported." );
        }
    }
}
