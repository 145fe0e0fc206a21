/*
 * The TrueType 'post' table: italic angle, underline metrics, fixed pitch flag, memory hints and,
 * for version 2.0, the custom glyph names. Written back as version 3.0 (no glyph names), which is
 * what an embedded subset needs.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class PostScriptTable : TrueTypeTable
  {
    /// <summary>
    /// Builds a table from parsed values; glyphNames comes from GetGlyphNames and is null unless
    /// the source is version 2.0.
    /// </summary>
    internal PostScriptTable( TrueTypeFontTableRecord tableRecord, float version, float italicAngle, short underlinePosition, short underlineThickness,
                              uint isFixedPitch, uint minMemType42, uint maxMemType42, uint minMemType1, uint maxMemType1, string[] glyphNames )
      : base( tableRecord )
    {
      this.Version = version;
      this.ItalicAngle = italicAngle;
      this.UnderlinePosition = underlinePosition;
      this.UnderlineThickness = underlineThickness;
      this.IsFixedPitch = isFixedPitch;
      this.MinMemType42 = minMemType42;
      this.MaxMemType42 = maxMemType42;
      this.MinMemType1 = minMemType1;
      this.MaxMemType1 = maxMemType1;
      this.GlyphNames = glyphNames;
    }

    /// <summary>
    /// Copies a table for subset output: the version becomes 3.0 and the glyph names are dropped,
    /// keeping the metrics and memory hints.
    /// </summary>
    internal PostScriptTable( TrueTypeFontTableRecord tableRecord, PostScriptTable table )
      : this( tableRecord, 3f, table.ItalicAngle, table.UnderlinePosition, table.UnderlineThickness, table.IsFixedPitch,
              table.MinMemType42, table.MaxMemType42, table.MinMemType1, table.MaxMemType1, null )
    {
    }

    internal float Version { get; }
    internal float ItalicAngle { get; }
    internal short UnderlinePosition { get; }
    internal short UnderlineThickness { get; }
    internal uint IsFixedPitch { get; }
    internal uint MinMemType42 { get; }
    internal uint MaxMemType42 { get; }
    internal uint MinMemType1 { get; }
    internal uint MaxMemType1 { get; }
    // Index = glyph id; null for glyphs named by the standard Macintosh set (indexes below 258).
    internal string[] GlyphNames { get; }

    // Reads what follows the fixed header; only version 2.0 carries names.
    internal static string[] GetGlyphNames( float version, TrueTypeFontBytes trueTypeFontBytes, MaximumProfileTable maxpTable )
    {
      if( version != 2f )
        return null;

      // The glyph count is read from this table's own header, not taken from the maximum profile
      // table.
      int numGlyphs = trueTypeFontBytes.ReadUShort16();
      ushort[] indexes = trueTypeFontBytes.ReadUShort16Array( numGlyphs );
      int customCount = 0;
      // Indexes from 258 up point into the custom name list, so the largest index gives its
      // length. For example, indexes {0, 258, 260} give max(0, -257, 1, 3) = 3 names.
      foreach( ushort index in indexes )
        customCount = Math.Max( customCount, index - 257 );

      var custom = new string[ customCount ];
      // Each custom name is a length byte followed by that many characters, read in file order.
      for( int i = 0; i < customCount; i++ )
        custom[ i ] = trueTypeFontBytes.ReadString( trueTypeFontBytes.ReadByte() );

      var names = new string[ numGlyphs ];
      // With indexes {0, 258, 260}, this gives [null, custom[0], custom[2]].
      for( int i = 0; i < numGlyphs; i++ )
        names[ i ] = indexes[ i ] >= 258 ? custom[ indexes[ i ] - 258 ] : null;
      return names;
    }

    internal override void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      long position = stream.Position;
      // Always writes version 3.0 whatever Version holds, so no glyph name data follows the fixed
      // fields.
      WriterHelper.WriteFixed1616( stream, 3f );
      WriterHelper.WriteFixed1616( stream, this.ItalicAngle );
      WriterHelper.WriteShort16( stream, this.UnderlinePosition );
      WriterHelper.WriteShort16( stream, this.UnderlineThickness );
      WriterHelper.WriteUInt32( stream, this.IsFixedPitch );
      WriterHelper.WriteUInt32( stream, this.MinMemType42 );
      WriterHelper.WriteUInt32( stream, this.MaxMemType42 );
      WriterHelper.WriteUInt32( stream, this.MinMemType1 );
      WriterHelper.WriteUInt32( stream, this.MaxMemType1 );

      // The fixed fields total 32 bytes (two 4-byte fixed values, two shorts and five uints), so
      // OutputLength is 32 when the stream reports positions normally.
      this.OutputStartOffset = ( uint )position;
      this.OutputLength = ( uint )( stream.Position - position );
    }
  }
}
