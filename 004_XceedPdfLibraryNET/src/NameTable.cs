/*
 * Holds a parsed font naming table: parallel arrays of name records and their raw string bytes,
 * from which four names are decoded once at construction. GetStringData picks the first record
 * with a given name ID and chooses a text encoding from that record's platform and encoding IDs.
 * Write outputs the header, then the records, then each string at its record's offset within the
 * string area. It also stores where the table started and how long it ended up.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class NameTable : TrueTypeTable
  {
    /// <summary>
    /// NameRecords[i] describes Data[i]; the indexes must line up because both the lookup and Write
    /// pair the two arrays by position.
    /// </summary>
    internal NameTable( TrueTypeFontTableRecord tableRecord, ushort format, NameRecord[] nameRecords, byte[][] data )
      : base( tableRecord )
    {
      // An empty record array is rejected with ArgumentNullException, the same as a null one.
      if( ( nameRecords == null ) || ( nameRecords.Length == 0 ) )
        throw new ArgumentNullException( "nameRecords" );

      // Fewer than five string blobs is rejected as invalid data.
      if( ( data == null ) || ( data.Length <= 4 ) )
        throw new InvalidDataException( "NameTable should have at least 5 datas in it." );
      
      this.Format = format;
      this.NameRecords = nameRecords;
      this.Data = data;

      FontFamilyName = this.GetStringData( 1 ); // name ID 1 is the FontFamily Name
      FontSubFamily = this.GetStringData( 2 ); // name ID 2 is the Font SubFamily
      FullFontName = this.GetStringData( 4 ); // name ID 4 is the Full Font Name
      PostScriptName = this.GetStringData( 6 ); // name ID 6 is the Post Script Name
    }

    /// <summary>
    /// Reuses the other table's format, record array and string arrays as they are under a new
    /// table record, and the four names are decoded again from the same bytes.
    /// </summary>
    internal NameTable( TrueTypeFontTableRecord tableRecord, NameTable nameTable )
      : this( tableRecord, nameTable.Format, nameTable.NameRecords, nameTable.Data )
    {
    }

    internal byte[][]       Data { get; }
    internal string         FontFamilyName { get; }
    internal string         FontSubFamily { get; }
    internal ushort         Format { get; }
    internal string         FullFontName { get; }
    internal NameRecord[]   NameRecords { get; }
    internal string         PostScriptName { get; }

    internal override void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      // The start position is kept so that OutputStartOffset and OutputLength can be derived after
      // all strings are placed.
      long position = stream.Position;

      WriterHelper.WriteUShort16( stream, this.Format );
      WriterHelper.WriteUShort16( stream, this.Data.Length );

      // The string area begins after the 6-byte header and 12 bytes per record; with 10 entries
      // that is 6 + 10 * 12 = 126.
      WriterHelper.WriteUShort16( stream, (ushort) ( 3 * ( sizeof( ushort ) ) + this.Data.Length * ( 6 * sizeof( ushort ) ) ) ); // stringOffset

      foreach( NameRecord nameRecord in this.NameRecords )
      {
        WriterHelper.WriteUShort16( stream, (ushort) nameRecord.PlatformId );
        WriterHelper.WriteUShort16( stream, nameRecord.EncodingId );
        WriterHelper.WriteUShort16( stream, nameRecord.LanguageId );
        WriterHelper.WriteUShort16( stream, nameRecord.NameId );
        WriterHelper.WriteUShort16( stream, nameRecord.Length );
        WriterHelper.WriteUShort16( stream, nameRecord.Offset );
      }

      // Strings are placed relative to this position using each record's own Offset, rather than
      // being written back to back.
      long stringArrayPosition = stream.Position;
      long currentPosition = stringArrayPosition;

      for( int index = 0; index < this.Data.Length; ++index )
      {
        NameRecord nameRecord = this.NameRecords[ index ];
        byte[] data = this.Data[ index ];
        // Seeking per record lets records share or reorder string bytes, so a later string may
        // land before an earlier one.
        stream.Seek( stringArrayPosition + nameRecord.Offset, SeekOrigin.Begin );

        WriterHelper.WriteBytes( stream, data );

        // Keep Track of the Highest Position along the way
        currentPosition = Math.Max( stream.Position, currentPosition );
      }

      // Put the stream to the highest position he has reached to adjust to the StringData area being not contiguous (depends on strings being compressed or not)
      stream.Seek( currentPosition, SeekOrigin.Begin );

      // Now compute the appropriate Offset and Length for writing table
      this.OutputStartOffset = (uint) position;
      this.OutputLength = (uint) (stream.Position - position);
    }

    #region Private Methods

    /// <summary>
    /// Returns the decoded string of the first record whose NameId matches, or null when none does;
    /// language and platform are not used to prefer one matching record over another.
    /// </summary>
    private string GetStringData( int id )
    {
      int index = -1;
      // Bounds the scan by the shorter array so that a record without a matching blob is never
      // indexed.
      int count = Math.Min( this.NameRecords.Length, this.Data.Length );
      for( int i = 0; i < count; ++i )
      {
        if( this.NameRecords[ i ].NameId == id )
        {
          index = i;
          break;
        }
      }
      if( index < 0 )
        return null;
     
      PlatformId platformId = this.NameRecords[ index ].PlatformId;
      ushort encodingId = this.NameRecords[ index ].EncodingId;

      // Platforms other than the two handled below, and Windows records with encoding IDs above 1,
      // fall back to this encoding.
      System.Text.Encoding encoding = StringHelper.Iso88591;

      switch( platformId )
      {
        case PlatformId.Unicode:
          encoding = System.Text.Encoding.BigEndianUnicode;
          break;

        case PlatformId.Windows:
          if( ( encodingId == 0 ) || ( encodingId == 1 ) )
            encoding = System.Text.Encoding.BigEndianUnicode;
          break;
      }

      byte[] data = this.Data[ index ];
      return encoding.GetString( data );
    }

    #endregion
  }
}
