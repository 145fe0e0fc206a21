/*
 * Builds a complete TrueType font file from a parsed font, keeping only the glyphs for a given set
 * of characters. GenerateFontData writes the 12-byte offset table and skips 16 bytes per source
 * table for the table directory. It then writes every table in tag order and finally returns to
 * fill in the directory and the whole-font checksum. The new glyf table is built first from the
 * used characters, and the hmtx, loca, hhea and maxp tables are derived from its glyph and metric
 * lists so that their counts agree. Head, name, post and OS/2 are rebuilt from the source tables,
 * and cmap is rebuilt from the character map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class TrueTypeSubsetFontFileBuilder
  {
    /// <summary>
    /// Parsed source tables keyed by tag. Their count fixes the number of directory entries, so
    /// every entry must produce exactly one output table.
    /// </summary>
    private readonly IDictionary<string, TrueTypeTable> m_tables;

    internal TrueTypeSubsetFontFileBuilder( IDictionary<string, TrueTypeTable> tables )
    {
      m_tables = tables ?? throw new ArgumentNullException( "tables" );
    }

    internal byte[] GenerateFontData<T>( BiMap<char, T> usedCharacters )
        where T : struct, IConvertible
    {
      // A null or empty character map produces no font at all: the caller gets null rather than a
      // file holding only .notdef.
      if ( usedCharacters == null || usedCharacters.Count == 0 )
        return null;

      using ( MemoryStream ms = new MemoryStream() )
      {
        this.WriteFontDataHeader( ms );

        // The directory is written last, because its offsets, lengths and checksums are known only
        // after the tables exist, so its space is reserved here at 16 bytes per record. For 10
        // tables the records take 160 bytes right after the 12-byte header, and the first table
        // starts at offset 172.
        long startTableRecordPosition = ms.Position;
        long tablesStartPosition = ms.Position + m_tables.Count * 16;
        ms.Seek( tablesStartPosition, SeekOrigin.Begin );

        // Each source tag either writes one table or throws, so the returned list has as many
        // entries as the space reserved above.
        IList<TrueTypeTable> writtenTables = this.WriteFontDataTables<T>( ms, usedCharacters );

        this.WriteFontDataTableRecords( ms, startTableRecordPosition, writtenTables );

        return ms.ToArray();
      }
    }

    private static CMapTable GenerateOutputCMapTable<T>( BiMap<char, T> usedCharacters )
        where T : struct, IConvertible
    {
      if ( usedCharacters == null || usedCharacters.Count == 0 )
      {
        throw new InvalidOperationException( "usedCharacters must contain characters to create a CMapTable." );
      }

      // The output cmap holds a single Windows-platform subtable with encoding 1.
      CMapSegmentSubTable newCMapSegmentSubTable = new CMapSegmentSubTable(
          new CMapSubTableRecord( PlatformId.Windows, 1, 0u ) );

      // Each key of ValuesToKeys is converted to a ushort and mapped to that same number, so in
      // the subset the character code and the glyph index are identical.
      Dictionary<ushort, ushort> characterMapping = usedCharacters.ValuesToKeys.ToDictionary(
          v => v.Key.ToUInt16( null ),
          v => v.Key.ToUInt16( null ) );

      newCMapSegmentSubTable.Init( characterMapping );

      return new CMapTable(
          new TrueTypeFontTableRecord( "cmap", 0, 0, 0 ),
          0,
          new CMapSubTable[] { newCMapSegmentSubTable } );
    }

    private static GlyphTable GenerateOutputGlyphTable<T>( BiMap<char, T> usedCharacters, IDictionary<string, TrueTypeTable> tables )
        where T : struct, IConvertible
    {
      if ( usedCharacters == null || usedCharacters.Count == 0 )
      {
        throw new InvalidOperationException( "usedCharacters must contain characters to create a GlyphTable." );
      }

      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a GlyphTable." );
      }

      TrueTypeTable outTable;
      GlyphTable glypfTable;
      if ( !tables.TryGetValue( "glyf", out outTable )
          || ( glypfTable = outTable as GlyphTable ) == null )
      {
        throw new InvalidDataException( "GlypfTable can't be found." );
      }

      CMapTable cmapTable;
      if ( !tables.TryGetValue( "cmap", out outTable )
          || ( cmapTable = outTable as CMapTable ) == null )
      {
        throw new InvalidDataException( "CmapTable can't be found." );
      }

      HorizontalMetricsTable hmtxTable;
      if ( !tables.TryGetValue( "hmtx", out outTable )
          || ( hmtxTable = outTable as HorizontalMetricsTable ) == null )
      {
        throw new InvalidDataException( "HorizontalMetricsTable can't be found." );
      }

      // The source cmap's default subtable translates each used character into its glyph index in
      // the source font.
      CMapSubTable cmapSubTable = cmapTable.GetDefaultSubTable();

      Dictionary<ushort, ushort> oldToNewIndexMapping = new Dictionary<ushort, ushort>();

      List<Glyph> glyphs = new List<Glyph>();
      Dictionary<Glyph, ushort> insertedGlyphs = new Dictionary<Glyph, ushort>();

      // metrics is kept parallel to glyphs: every glyph appended below gets its source hmtx entry
      // appended at the same position.
      List<HorizontalMetric> metrics = new List<HorizontalMetric>();

      // Always keep .notdef and its associated metrics
      glyphs.Add( glypfTable.Glyphs[ 0 ] );
      // .notdef stays at index 0 in the subset, and recording the mapping 0 to 0 lets a composite
      // that refers to glyph 0 resolve to it.
      oldToNewIndexMapping.Add( 0, 0 );

      metrics.Add( hmtxTable.HorizontalMetrics[ 0 ] );

      // Entries are processed in ascending key order, and the entry at position i becomes glyph i
      // + 1, right after .notdef.
      var orderedList = usedCharacters.ValuesToKeys.OrderBy( kv => kv.Key ).ToArray();
      int orderedCount = orderedList.Length;

      for ( int i = 0; i < orderedList.Length; i++ )
      {
        var kvPair = orderedList[ i ];

        // Value holds the character, which the source cmap turns into a source glyph index.
        var oldCharacterIndex = cmapSubTable.GetGlyphIndex( kvPair.Value );

        Glyph currentGlyph = glypfTable.Glyphs[ oldCharacterIndex ];
        // A glyph is appended for every entry, even when two characters share a source glyph, so
        // positions stay at i + 1. Only the first such index is recorded in the mapping.
        glyphs.Add( currentGlyph );

        // We don't need a new entry per char :)
        if ( !oldToNewIndexMapping.ContainsKey( ( ushort ) oldCharacterIndex ) )
        {
          oldToNewIndexMapping.Add( ( ushort ) oldCharacterIndex, ( ushort ) ( i + 1 ) );
        }

        metrics.Add( hmtxTable.HorizontalMetrics[ oldCharacterIndex ] );

        // A composite glyph refers to its parts by source index, so each component receives an
        // OutputGlyphIndex in the subset. That index is set on the component object taken from the
        // source glyf table.
        CompositeGlyph composite = currentGlyph as CompositeGlyph;
        if ( composite != null )
        {
          foreach ( GlyphComponent glyphComponent in composite.Components )
          {
            // A part that is already placed reuses its index. It counts as placed if it is
            // .notdef, the glyph of an earlier character in the ordering, or a part inserted
            // earlier.
            if ( oldToNewIndexMapping.TryGetValue( glyphComponent.GlyphIndex, out ushort newGlyphIndex ) )
            {
              glyphComponent.OutputGlyphIndex = newGlyphIndex;
              continue;
            }

            // Other parts go after all character glyphs. With 3 characters, the first new part
            // gets 3 + 1 + 0 = 4 and the next gets 5. Recording each part in the mapping below
            // keeps a part used by several composites from being inserted twice.
            glyphComponent.OutputGlyphIndex = ( ushort ) ( orderedCount + 1 + insertedGlyphs.Count );

            var insertedGlyph = glypfTable.Glyphs[ glyphComponent.GlyphIndex ];
            insertedGlyphs.Add( insertedGlyph, glyphComponent.GlyphIndex );

            oldToNewIndexMapping.Add( glyphComponent.GlyphIndex, glyphComponent.OutputGlyphIndex );
          }
        }
      }

      // Inserted parts are appended with their metrics after the character glyphs, in the order
      // this dictionary enumerates them. That order must match the indices assigned above.
      foreach ( var kvPair in insertedGlyphs )
      {
        glyphs.Add( kvPair.Key );
        metrics.Add( hmtxTable.HorizontalMetrics[ kvPair.Value ] );
      }

      return new GlyphTable( new TrueTypeFontTableRecord( "glyf", 0, 0, 0 ), glyphs, metrics );
    }

    private static HorizontalMetricsTable GenerateOutputHorizontalMetricsTable( GlyphTable newGlyphTable )
    {
      if ( newGlyphTable == null )
        throw new ArgumentNullException( "newGlyphTable" );

      // Every glyph gets a full metric and the left-side-bearing array is empty, which agrees with
      // the hhea metric count taken from the same list.
      return new HorizontalMetricsTable( new TrueTypeFontTableRecord(
          "hmtx", 0, 0, 0 ),
          newGlyphTable.HorizontalMetrics.ToArray(),
          new short[ 0 ] );
    }

    private static IndexToLocationTable GenerateOutputIndexToLocationTable( GlyphTable newGlyphTable )
    {
      if ( newGlyphTable == null )
        throw new ArgumentNullException( "newGlyphTable" );

      // One offset per glyph, plus a final one marking the end of the last glyph.
      uint[] offsets = new uint[ newGlyphTable.Glyphs.Count + 1 ];
      offsets[ 0 ] = 0;
      for ( int i = 0; i < newGlyphTable.Glyphs.Count; i++ )
      {
        // Each glyph is padded to a multiple of 4 bytes. A 13-byte glyph gets 3 bytes of padding
        // and the next offset moves by 16, while for a 12-byte glyph the computed 4 is reset to 0.
        uint paddingCount = 4 - ( newGlyphTable.Glyphs[ i ].DataLength % 4 );
        if ( paddingCount == 4 )
          paddingCount = 0;

        offsets[ i + 1 ] = offsets[ i ] + newGlyphTable.Glyphs[ i ].DataLength + paddingCount;
      }

      // Long offsets are used, matching the IndexToLocationFormat.Long given to the output head
      // table.
      return new IndexToLocationTable(
          new TrueTypeFontTableRecord( "loca", 0, 0, 0 ),
          IndexToLocationFormat.Long,
          offsets );
    }

    private static HeaderTable GenerateOutputHeaderTable( IDictionary<string, TrueTypeTable> tables )
    {
      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a HeaderTable." );
      }

      TrueTypeTable outTable;
      HeaderTable inputHeadTable;
      if ( !tables.TryGetValue( "head", out outTable )
          || ( inputHeadTable = outTable as HeaderTable ) == null )
      {
        throw new InvalidDataException( "HeaderTable can't be found." );
      }

      return new HeaderTable(
          new TrueTypeFontTableRecord( "head", 0, 0, 0 ),
          inputHeadTable,
          IndexToLocationFormat.Long );
    }

    private static HorizontalHeaderTable GenerateOutputHorizontalHeaderTable( GlyphTable newGlyphTable, IDictionary<string, TrueTypeTable> tables )
    {
      if ( newGlyphTable == null )
        throw new ArgumentNullException( "newGlyphTable" );

      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create an HorizontalHeaderTable." );
      }

      TrueTypeTable outTable;
      HorizontalHeaderTable inputHheaTable;
      if ( !tables.TryGetValue( "hhea", out outTable )
          || ( inputHheaTable = outTable as HorizontalHeaderTable ) == null )
      {
        throw new InvalidDataException( "HorizontalHeaderTable can't be found." );
      }

      return new HorizontalHeaderTable(
          new TrueTypeFontTableRecord( "hhea", 0, 0, 0 ),
          inputHheaTable,
          ( ushort ) newGlyphTable.HorizontalMetrics.Count );
    }

    private static MaximumProfileTable GenerateOutputMaximumProfileTable( GlyphTable newGlyphTable, IDictionary<string, TrueTypeTable> tables )
    {
      if ( newGlyphTable == null )
        throw new ArgumentNullException( "newGlyphTable" );

      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a MaximumProfileTable." );
      }

      TrueTypeTable outTable;
      MaximumProfileTable inputMaxpTable;
      if ( !tables.TryGetValue( "maxp", out outTable )
          || ( inputMaxpTable = outTable as MaximumProfileTable ) == null )
      {
        throw new InvalidDataException( "MaximumProfileTable can't be found." );
      }

      return new MaximumProfileTable(
          new TrueTypeFontTableRecord( "maxp", 0, 0, 0 ),
          inputMaxpTable,
          ( ushort ) newGlyphTable.Glyphs.Count );
    }

    private static NameTable GenerateOutputNameTable( IDictionary<string, TrueTypeTable> tables )
    {
      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a NameTable." );
      }

      TrueTypeTable outTable;
      NameTable inputNameTable;
      if ( !tables.TryGetValue( "name", out outTable )
          || ( inputNameTable = outTable as NameTable ) == null )
      {
        throw new InvalidDataException( "NameTable can't be found." );
      }

      return new NameTable(
          new TrueTypeFontTableRecord( "name", 0, 0, 0 ),
          inputNameTable );
    }

    private static PostScriptTable GenerateOutputPostScriptTable( IDictionary<string, TrueTypeTable> tables )
    {
      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a PostScriptTable." );
      }

      TrueTypeTable outTable;
      PostScriptTable inputPostScriptTable;
      if ( !tables.TryGetValue( "post", out outTable )
          || ( inputPostScriptTable = outTable as PostScriptTable ) == null )
      {
        throw new InvalidDataException( "PostScriptTable can't be found." );
      }

      return new PostScriptTable(
          new TrueTypeFontTableRecord( "post", 0, 0, 0 ),
          inputPostScriptTable );
    }

    private static OS2Table GenerateOutputOS2Table( IDictionary<string, TrueTypeTable> tables )
    {
      if ( tables == null || tables.Count() == 0 )
      {
        throw new InvalidOperationException( "tables must contain data to create a OS2Table." );
      }

      TrueTypeTable outTable;
      OS2Table inputOS2Table;
      if ( !tables.TryGetValue( "OS/2", out outTable )
          || ( inputOS2Table = outTable as OS2Table ) == null )
      {
        throw new InvalidDataException( "OS2Table can't be found." );
      }

      TrueTypeFontTableRecord outTableRecord = new TrueTypeFontTableRecord( "OS/2", 0, 0, 0 );
      // The copy keeps the source table's version shape. Versions 2, 3 and 4 all go through
      // OS2_V2Table, and each cast requires the parsed source table to be of that type.
      switch ( inputOS2Table.Version )
      {
        case 0:
          return new OS2Table( outTableRecord, inputOS2Table );

        case 1:
          return new OS2_V1Table( outTableRecord, ( OS2_V1Table ) inputOS2Table );

        case 2:
        case 3:
        case 4:
          return new OS2_V2Table( outTableRecord, ( OS2_V2Table ) inputOS2Table );

        case 5:
          return new OS2_V5Table( outTableRecord, ( OS2_V5Table ) inputOS2Table );

        // Any version above 5 is refused.
        default:
          throw new InvalidOperationException( "Unknown os2 Table Version." );
      }
    }

    private IList<TrueTypeTable> WriteFontDataTables<T>( Stream stream, BiMap<char, T> usedCharacters )
        where T : struct, IConvertible
    {
      if ( usedCharacters == null || usedCharacters.Count == 0 )
      {
        return null;
      }

      // Built once before the loop because the hmtx, loca, hhea and maxp tables all derive from
      // it, whatever their position in tag order.
      GlyphTable outGlyphTabel = GenerateOutputGlyphTable<T>( usedCharacters, m_tables );

      // We must follow the order of tag
      var tablesList = m_tables.Values.OrderBy( record => record.TableRecord.Tag, StringComparer.Ordinal ).ToList();
      List<TrueTypeTable> result = new List<TrueTypeTable>();

      // The result holds the tables in the order they were written, which is also the order of the
      // directory records.
      foreach ( var tableRecord in tablesList )
      {
        string tag = tableRecord.TableRecord.Tag;
        switch ( tag )
        {
          case "cmap":
            CMapTable cMapTable = GenerateOutputCMapTable<T>( usedCharacters );
            cMapTable.Write( stream );
            result.Add( cMapTable );
            break;

          case "glyf":
            outGlyphTabel.Write( stream );
            result.Add( outGlyphTabel );
            break;

          case "hmtx":
            HorizontalMetricsTable horizontalMetricsTable = GenerateOutputHorizontalMetricsTable( outGlyphTabel );
            horizontalMetricsTable.Write( stream );
            result.Add( horizontalMetricsTable );
            break;

          case "loca":
            IndexToLocationTable indexToLocationTable = GenerateOutputIndexToLocationTable( outGlyphTabel );
            indexToLocationTable.Write( stream );
            result.Add( indexToLocationTable );
            break;

          case "head":
            HeaderTable headerTable = GenerateOutputHeaderTable( m_tables );
            headerTable.Write( stream );
            result.Add( headerTable );
            break;

          case "hhea":
            HorizontalHeaderTable horizontalHeaderTable = GenerateOutputHorizontalHeaderTable( outGlyphTabel, m_tables );
            horizontalHeaderTable.Write( stream );
            result.Add( horizontalHeaderTable );
            break;

          case "maxp":
            MaximumProfileTable maximumProfileTable = GenerateOutputMaximumProfileTable( outGlyphTabel, m_tables );
            maximumProfileTable.Write( stream );
            result.Add( maximumProfileTable );
            break;

          case "name":
            NameTable nameTable = GenerateOutputNameTable( m_tables );
            nameTable.Write( stream );
            result.Add( nameTable );
            break;

          case "post":
            PostScriptTable postScriptTable = GenerateOutputPostScriptTable( m_tables );
            postScriptTable.Write( stream );
            result.Add( postScriptTable );
            break;

          case "OS/2":
            OS2Table os2Table = GenerateOutputOS2Table( m_tables );
            os2Table.Write( stream );
            result.Add( os2Table );
            break;

          // A source font with any other tag cannot be subset, and the exception ends the whole
          // build.
          default:
            throw new NotSupportedException( "Table " + tableRecord.TableRecord.Tag + " is currently not supported when generating TrueType Font." );
        }

        // Runs after every table, whatever its tag, before the next table is written.
        WriterHelper.PadTo4( stream, stream.Position );
      }

      return result;
    }

    private void WriteFontDataHeader( Stream stream )
    {
      // Writes the offset table: the version bytes, numTables, and the three binary-search fields
      // derived from numTables.
      WriterHelper.WriteBytes( stream, Version );
      WriterHelper.WriteUShort16( stream, m_tables.Count );

      int log2 = 0;
      int counter = m_tables.Count;
      // Computes floor(log2(numTables)) by shifting. For 10 tables the shifts give 5, 2, 1 and 0,
      // so log2 is 3.
      while ( ( counter = counter >> 1 ) != 0 )
        log2++;

      // With 10 tables, searchRange is 8 * 16 = 128, entrySelector is 3, and rangeShift is 160 -
      // 128 = 32.
      ushort v1 = ( ushort ) ( ( 1 << log2 ) * 16 );
      ushort v2 = ( ushort ) log2;
      ushort v3 = ( ushort ) ( m_tables.Count * 16 - v1 );

      WriterHelper.WriteUShort16( stream, v1 );
      WriterHelper.WriteUShort16( stream, v2 );
      WriterHelper.WriteUShort16( stream, v3 );
    }

    private void WriteFontDataTableRecords( Stream stream, long tableRecordsStartOffset, IList<TrueTypeTable> writtenTables )
    {
      if ( stream == null )
        throw new ArgumentNullException( "stream" );

      if ( writtenTables == null )
        throw new ArgumentNullException( "writtenTables" );

      // The snapshot below is taken after all tables are written and before any directory record
      // is, so the table checksums are computed over the finished table bytes.
      stream.Seek( tableRecordsStartOffset, SeekOrigin.Begin );
      // The cast requires a MemoryStream, which GenerateFontData supplies.
      var writtenBuffer = ( ( MemoryStream ) stream ).ToArray();

      // The head table is needed later to locate its checksum adjustment field, so a font without
      // one cannot be finished.
      var headTable = writtenTables.FirstOrDefault( writtenTable => writtenTable.TableRecord.Tag == "head" );
      if ( headTable == null )
        throw new InvalidDataException( "headTable can't be found" );

      foreach ( TrueTypeTable table in writtenTables )
      {
        UInt32 checksum;
        // The head record gets a checksum of 0, while every other record gets the checksum of its
        // own bytes in the snapshot.
        if ( table.TableRecord.Tag == "head" )
          checksum = 0;
        else
          checksum = TrueTypeTable.ComputeTableChecksum( writtenBuffer, table.OutputStartOffset, table.OutputLength );

        // Records are rebuilt from the offset and length each table reports for its written bytes.
        // They are written in list order, one after another from the reserved start.
        table.TableRecord = new TrueTypeFontTableRecord( table.TableRecord.Tag, checksum, table.OutputStartOffset,
            table.OutputLength );

        table.TableRecord.Write( stream );
      }

      // The sum is taken over the whole snapshot. Then the head table's checkSumAdjustment, at
      // offset 8 in the TrueType head table, is set to 0xB1B0AFBA minus that sum.
      writtenBuffer = ( ( MemoryStream ) stream ).ToArray();
      UInt32 computedChecksum = TrueTypeTable.ComputeTableChecksum( writtenBuffer, 0, writtenBuffer.Length );
      const uint magicNum = 0xB1B0AFBA;
      uint newChecksum = magicNum - computedChecksum;

      stream.Seek( headTable.OutputStartOffset + 8, SeekOrigin.Begin );
      WriterHelper.WriteUInt32( stream, newChecksum );
      stream.Seek( stream.Length, SeekOrigin.Begin );
    }

    /// <summary>
    /// Written as the first four bytes of the file by WriteFontDataHeader.
    /// </summary>
    private static readonly byte[] Version = new byte[] { 0, 1, 0, 0 };
  }
}
