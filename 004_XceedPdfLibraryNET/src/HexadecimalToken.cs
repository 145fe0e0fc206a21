/*
 * Decodes the digits of a hex string into bytes and a text form, and keeps the original digits so
 * Write emits them unchanged. The text is decoded as UTF-16 big-endian when the bytes start with
 * FE FF. Otherwise each nonzero byte becomes one char.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  internal class HexadecimalToken : IDataToken<string>
  {
    internal HexadecimalToken( IList<byte> bytes, int fileStart = -1, int fileEnd = -1 )
    {
      this.OriginalBytes = bytes.ToArray();
      this.FileStart = fileStart;
      this.FileEnd = fileEnd;

      // The array is sized by rounding the digit count up to whole bytes, so 3 digits need 2
      // bytes.
      byte[] dataBytes = new byte[ ( bytes.Count % 2 == 0 ) ? ( bytes.Count / 2 ) : ( ( bytes.Count + 1 ) / 2 ) ];
      int index = 0;
      for( int i = 0; i < bytes.Count; i += 2 )
      {
        byte firstHalf = GetNumericValue( bytes[ i ] );
        // A missing last digit counts as '0', so "ABC" decodes to AB C0.
        byte secondHalf = GetNumericValue( ( i + 1 < bytes.Count ) ? bytes[ i + 1 ] : (byte)0x30 );
        dataBytes[ index++ ] = (byte)( ( firstHalf << 4 ) | secondHalf );
      }
      this.DataBytes = dataBytes;

      // The FE FF mark itself is left out of the decoded text.
      if( ( DataBytes.Length > 1 ) && ( DataBytes[ 0 ] == 0xFE ) && ( DataBytes[ 1 ] == 0xFF ) )
      {
        this.Data = Encoding.BigEndianUnicode.GetString( DataBytes, 2, DataBytes.Length - 2 );
      }
      else
      {
        var sb = new StringBuilder();
        // Zero bytes are dropped, so "41004200" gives "AB".
        foreach( byte b in this.DataBytes )
          if( b > 0 )
            sb.Append( (char)b );
        this.Data = sb.ToString();
      }
    }

    public string Data { get; }

    internal byte[] DataBytes { get; private set; }
    internal byte[] OriginalBytes { get; }
    internal int FileStart { get; }
    internal int FileEnd { get; }

    public void Write( Stream stream )
    {
      WriterHelper.WriteHexadecimal( stream, this.OriginalBytes );
    }

    /// <summary>
    /// Any byte other than 0-9, A-F or a-f throws, so the bytes passed in must hold only hex
    /// digits, and a space, for example, throws.
    /// </summary>
    internal static byte GetNumericValue( byte value )
    {
      if( ( value >= 0x30 ) && ( value <= 0x39 ) ) // '0' - '9'
        return (byte)( value - 0x30 );

      if( ( value >= 0x41 ) && ( value <= 0x46 ) ) // 'A' - 'F'
        return (byte)( value - 0x41 + 10 );

      if( ( value >= 0x61 ) && ( value <= 0x66 ) ) // 'a' - 'f'
        return (byte)( value - 0x61 + 10 );

      throw new InvalidDataException( "Can't convert value to hexadecimal value." );
    }
  }
}
