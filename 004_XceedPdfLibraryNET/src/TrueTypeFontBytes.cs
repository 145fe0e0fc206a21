/*
 * Wraps a font file's bytes with a forward-moving cursor and reads big-endian integers,
 * fixed-point numbers, dates, strings and table directory records from it. Every read starts at
 * Position and advances it by the number of bytes consumed. Callers therefore Seek to a table's
 * offset and then read its fields in file order.
 */
using System;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  internal class TrueTypeFontBytes
  {
    /// <summary>
    /// Kept by reference, not copied, and reads never modify it.
    /// </summary>
    private readonly byte[] m_inputBytes;

    internal TrueTypeFontBytes( byte[] inputBytes )
    {
      if( inputBytes == null )
        throw new ArgumentNullException("inputBytes");

      this.m_inputBytes = inputBytes;
    }

    internal int Length
    {
      get { return this.m_inputBytes.Length; }
    }

    internal uint Position
    {
      get;
      private set;
    }

    /// <summary>
    /// No range check happens here; an out-of-range position fails on the next read with the array
    /// or copy exception.
    /// </summary>
    internal void Seek( uint position )
    {
      this.Position = position;
    }

    /// <summary>
    /// Copies length bytes starting at Position in one block; a negative length or a range past the
    /// end throws before Position moves.
    /// </summary>
    internal byte[] Read( int length )
    {
      byte[] output = new byte[ length ];

      Buffer.BlockCopy( this.m_inputBytes, (int) this.Position, output, 0, length );
      this.Position += (uint)length;

      return output;
    }

    internal byte ReadByte()
    {
      return this.m_inputBytes[ this.Position++ ];
    }

    /// <summary>
    /// Decodes a 16.16 value: the high half is a signed integer part and the low half a fraction of
    /// 65536. For 0x00018000 that gives 1 + 32768 / 65536 = 1.5, and 0xFFFF8000 gives -1 + 0.5 =
    /// -0.5.
    /// </summary>
    internal float ReadFixed32()
    {
      uint uintValue = this.ReadUInt32();

      short upper = (short) ( uintValue >> 16 );
      int lower = (int) ( uintValue & 0x0000FFFF );

      return upper + ( lower / (float) 65536 );
    }

    internal ushort ReadUShort16()
    {
      ushort ushortValue = BinaryPrimitives.ReadUInt16BigEndian( this.m_inputBytes.AsSubList( (int) this.Position, sizeof( ushort ) ) );
      this.Position += sizeof( ushort );

      return ushortValue;
    }

    internal short ReadShort16()
    {
      // Reinterprets the bits, so 0xFFFF becomes -1.
      return unchecked( (short) this.ReadUShort16( ) );
    }

    internal uint ReadUInt32()
    {
      uint uintValue = BinaryPrimitives.ReadUInt32BigEndian( this.m_inputBytes.AsSubList( (int) this.Position, sizeof( uint ) ) );
      this.Position += sizeof( uint );

      return uintValue;
    }

    internal long ReadLong64()
    {
      long longValue = BinaryPrimitives.ReadInt64BigEndian( this.m_inputBytes.AsSubList( (int) this.Position, sizeof( ulong ) ) );
      this.Position += sizeof( ulong );

      return longValue;
    }

    internal ushort[] ReadUShort16Array( int length )
    {
      ushort[] output = new ushort[ length ];

      for( int i = 0; i < length; ++i )
      {
        output[ i ] = this.ReadUShort16();
      }

      return output;
    }

    internal short[] ReadShort16Array( int length )
    {
      short[] output = new short[ length ];

      for( int i = 0; i < length; ++i )
      {
        output[ i ] = this.ReadShort16();
      }

      return output;
    }

    internal uint[] ReadUInt32Array( int length )
    {
      uint[] output = new uint[ length ];

      for( int i = 0; i < length; ++i )
      {
        output[ i ] = this.ReadUInt32();
      }

      return output;
    }

    internal byte[] ReadBytesArray( int length )
    {
      byte[] output = new byte[ length ];

      for( int i = 0; i < length; ++i )
      {
        output[ i ] = this.m_inputBytes[ this.Position++ ];
      }

      return output;
    }

    /// <summary>
    /// The eight bytes are consumed before the try, so the cursor advances even when the value
    /// cannot be turned into a DateTime.
    /// </summary>
    internal DateTime ReadDate()
    {
      long longValue = this.ReadLong64();
      try
      {
        DateTime dateStart = new DateTime( 1904, 1, 1, 0, 0, 0, DateTimeKind.Utc );

        // A seconds count that pushes past DateTime's range throws and is mapped to
        // DateTime.MinValue instead of failing the parse.
        return dateStart.AddSeconds( longValue );
      }
      catch( Exception )
      {
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Consumes 16 bytes: a 4-character tag and three 32-bit values.
    /// </summary>
    internal TrueTypeFontTableRecord ReadTableRecord()
    {
      string tag = this.ReadString( 4 );

      uint checkSum = this.ReadUInt32();
      uint offset = this.ReadUInt32();
      uint length = this.ReadUInt32();

      return new TrueTypeFontTableRecord( tag, checkSum, offset, length );
    }

    /// <summary>
    /// Reads length bytes one at a time and decodes them as UTF-8, so table tags compare as
    /// ordinary strings.
    /// </summary>
    internal string ReadString( int length )
    {
      byte[] output = new byte[ length ];

      for( int i = 0; i < length; ++i )
      {
        output[ i ] = this.ReadByte();
      }

      return Encoding.UTF8.GetString( output );
    }
  }
}
