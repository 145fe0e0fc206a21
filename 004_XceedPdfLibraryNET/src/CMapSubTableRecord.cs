/*
 * Writes one encoding record of a font's character-mapping table: the platform, the encoding and a
 * 32-bit offset to its subtable. Write remembers where the offset field went, and
 * WriteUpdatedOffset later seeks back to overwrite it. This needs a seekable stream and needs
 * Write to have run first.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class CMapSubTableRecord
  {
    /// <summary>
    /// Holds the stream position of the offset field. The field follows four bytes of ids, so a
    /// real position is never zero, and zero means Write has not run yet.
    /// </summary>
    long m_offsetPosition;

    internal CMapSubTableRecord(
      PlatformId platformId,
      ushort encodingId,
      uint offset )
    {
      this.PlatformId = platformId;
      this.EncodingId = encodingId;
      this.Offset = offset;

      m_offsetPosition = 0;
    }

    internal ushort EncodingId
    {
      get;
    }

    internal uint Offset
    {
      get;
    }

    internal PlatformId PlatformId
    {
      get;
    }

    internal void Write(
      Stream stream )
    {
      WriterHelper.WriteUShort16( stream, ( ushort )this.PlatformId );
      WriterHelper.WriteUShort16( stream, this.EncodingId );

      m_offsetPosition = stream.Position;
      WriterHelper.WriteUInt32( stream, this.Offset );
    }

    /// <summary>
    /// Restores the stream position afterwards so writing carries on where it was. The offset is
    /// cast to uint, so it must fit in 32 bits.
    /// </summary>
    internal void WriteUpdatedOffset(
      Stream stream,
      long offset )
    {
      if( m_offsetPosition == 0 )
        throw new InvalidDataException( "Offset position for CMapSubTableRecord was not set." );

      var currentPosition = stream.Position;

      stream.Seek( m_offsetPosition, SeekOrigin.Begin );
      WriterHelper.WriteUInt32( stream, ( uint )offset );

      stream.Seek( currentPosition, SeekOrigin.Begin );
    }
  }
}
