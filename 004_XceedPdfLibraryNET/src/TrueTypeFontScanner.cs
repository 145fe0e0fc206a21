/*
 * Parses a TrueType font held in a TrueTypeFontBytes into table objects. Both entry points seek to
 * the start, read the directory header and then the table records. GetFontName stops at the naming
 * table, while GetTables indexes every directory entry by tag and parses a fixed set of tables.
 * All parsers share the one cursor and each seeks to its record's offset first. Several parsers
 * take earlier results as input, so head, hhea and maxp are read before hmtx, loca, glyf and post.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal static class TrueTypeFontScanner
  {
    /// <summary>
    /// Returns the PostScript name, or null when the input is null, there is no naming table, or a
    /// string in that table runs past the end of the data.
    /// </summary>
    internal static string GetFontName( TrueTypeFontBytes trueTypeFontBytes )
    {
      if( trueTypeFontBytes == null )
        return null;

      // The directory header is 12 bytes: a 32-bit version, the table count and three more 16-bit
      // fields that are skipped here.
      trueTypeFontBytes.Seek( 0 );

      trueTypeFontBytes.ReadFixed32( );
      ushort numTables = trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );

      TrueTypeFontTableRecord nameTableRecord = null;

      // Table records follow the header directly, 16 bytes each; the scan stops at the first tag
      // equal to "name", compared case-sensitively.
      for( int i = 0; i < numTables; ++i )
      {
        TrueTypeFontTableRecord tableRecord = trueTypeFontBytes.ReadTableRecord();
        if( tableRecord.Tag == "name" )
        {
          nameTableRecord = tableRecord;
          break;
        }
      }

      if( nameTableRecord == null )
        return null;

      NameTable nameTable = TrueTypeFontScanner.GetNameTable( trueTypeFontBytes, nameTableRecord ); 
      if( nameTable == null )
        return null;

      return nameTable.PostScriptName;
    }

    /// <summary>
    /// Returns tables keyed by their four-character tag. A missing head, hhea, maxp, hmtx, loca or
    /// glyf table throws InvalidDataException, while cmap, name, OS/2 and post are added only when
    /// present.
    /// </summary>
    internal static IDictionary<string, TrueTypeTable> GetTables( TrueTypeFontBytes trueTypeFontBytes )
    {
      if( trueTypeFontBytes == null )
        return null;

      Dictionary<string,TrueTypeTable> output = new Dictionary<string, TrueTypeTable>( );

      trueTypeFontBytes.Seek( 0 );

      trueTypeFontBytes.ReadFixed32( );
      ushort numTables = trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );
      trueTypeFontBytes.ReadUShort16( );

      Dictionary<string, TrueTypeFontTableRecord> tableRecords = new Dictionary<string, TrueTypeFontTableRecord>( );
      for( int i = 0; i < numTables; ++i )
      {
        TrueTypeFontTableRecord tableRecord = trueTypeFontBytes.ReadTableRecord();

        // Add throws ArgumentException if the directory lists the same tag twice.
        tableRecords.Add( tableRecord.Tag, tableRecord );
      }

      // Interpreting the head table
      TrueTypeFontTableRecord headTableRecord;
      if( !tableRecords.TryGetValue( "head", out headTableRecord ) )
        throw new InvalidDataException( "The head table was not found ont TrueTypeFont." );

      // Parsed first because its IndexToLocationFormat drives loca, and it is also passed on to
      // glyf.
      HeaderTable headTable = TrueTypeFontScanner.GetHeaderTable( trueTypeFontBytes, headTableRecord );
      output.Add( "head", headTable );

      // Interpreting the hhea table
      TrueTypeFontTableRecord hheaTableRecord;
      if( !tableRecords.TryGetValue( "hhea", out hheaTableRecord ) )
        throw new InvalidDataException( "The hhea table was not found ont TrueTypeFont." );

      // NumberOfHMetrics from this table sets how many full metric pairs hmtx holds.
      HorizontalHeaderTable hheaTable = TrueTypeFontScanner.GetHorizontalHeaderTable( trueTypeFontBytes, hheaTableRecord );
      output.Add( "hhea", hheaTable );

      // Interpreting the maxp table
      TrueTypeFontTableRecord maxpTableRecord;
      if( !tableRecords.TryGetValue( "maxp", out maxpTableRecord ) )
        throw new InvalidDataException( "The maxp table was not found ont TrueTypeFont." );

      // NumGlyphs from this table sizes the hmtx and loca results and is passed to the post
      // parser.
      MaximumProfileTable maxpTable = TrueTypeFontScanner.GetMaximumProfileTable( trueTypeFontBytes, maxpTableRecord );
      output.Add( "maxp", maxpTable );

      // Interpreting the cmap table
      TrueTypeFontTableRecord cmapTableRecord;
      if( tableRecords.TryGetValue( "cmap", out cmapTableRecord ) )
      {
        CMapTable cmapTable = TrueTypeFontScanner.GetCMapTable( trueTypeFontBytes, cmapTableRecord );
        output.Add( "cmap", cmapTable );
      }

      // Interpreting the hmtx table
      TrueTypeFontTableRecord hmtxTableRecord;
      if( !tableRecords.TryGetValue( "hmtx", out hmtxTableRecord ) )
        throw new InvalidDataException( "The hmtx table was not found ont TrueTypeFont." );

      // Depends on hheaTable and maxpTable, so this call must follow both.
      HorizontalMetricsTable hmtxTable = TrueTypeFontScanner.GetHorizontalMetricsTable( trueTypeFontBytes, hmtxTableRecord, hheaTable, maxpTable );
      output.Add( "hmtx", hmtxTable );

      // Interpreting the loca table
      TrueTypeFontTableRecord locaTableRecord;
      if( !tableRecords.TryGetValue( "loca", out locaTableRecord ) )
        throw new InvalidDataException( "The loca table was not found ont TrueTypeFont." );

      // Depends on the head format flag and on the glyph count, and its offsets in turn drive
      // glyf.
      IndexToLocationTable locaTable = TrueTypeFontScanner.GetIndexToLocationTable( trueTypeFontBytes, locaTableRecord, headTable, maxpTable );
      output.Add( "loca", locaTable );

      // Interpreting the glyf table
      TrueTypeFontTableRecord glyfTableRecord;
      if( !tableRecords.TryGetValue( "glyf", out glyfTableRecord ) )
        throw new InvalidDataException( "The glyf table was not found ont TrueTypeFont." );

      GlyphTable glyfTable = TrueTypeFontScanner.GetGlyphTable( trueTypeFontBytes, glyfTableRecord, headTable, locaTable );
      output.Add( "glyf", glyfTable );


      // Interpreting the name table
      TrueTypeFontTableRecord nameTableRecord;
      if( tableRecords.TryGetValue( "name", out nameTableRecord ) )
      {
        // GetNameTable returns null when a string extends past the data, and in that case a null
        // value is stored under the key.
        NameTable nameTable = TrueTypeFontScanner.GetNameTable( trueTypeFontBytes, nameTableRecord );
        output.Add( "name", nameTable );
      }

      // Interpreting the OS/2 table
      TrueTypeFontTableRecord os2TableRecord;
      if( tableRecords.TryGetValue( "OS/2", out os2TableRecord ) )
      {
        OS2Table os2Table = TrueTypeFontScanner.GetOS2Table( trueTypeFontBytes, os2TableRecord );
        output.Add( "OS/2", os2Table );
      }

      // Interpreting the post table
      TrueTypeFontTableRecord postTableRecord;
      if( tableRecords.TryGetValue( "post", out postTableRecord ) )
      {
        // Takes maxpTable so that the glyph-name reader has the glyph count.
        PostScriptTable postTable = TrueTypeFontScanner.GetPostScriptTable( trueTypeFontBytes, postTableRecord, maxpTable );
        output.Add( "post", postTable );
      }

      return output;
    }

    /// <summary>
    /// Reads the header and the 12-byte records, then reads each string by seeking to table offset
    /// + stringOffset + record offset. For a table at 1000 with stringOffset 126, a record at
    /// offset 20 with length 10 reads bytes 1146 through 1155.
    /// </summary>
    private static NameTable GetNameTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord nameTableRecord )
    {
      if( ( trueTypeFontBytes == null ) || ( nameTableRecord == null ) )
        return null;

      trueTypeFontBytes.Seek( nameTableRecord.Offset );

      ushort format = trueTypeFontBytes.ReadUShort16( );
      ushort count = trueTypeFontBytes.ReadUShort16( );
      ushort stringOffset = trueTypeFontBytes.ReadUShort16( );

      NameRecord[] nameRecords = new NameRecord[ count ];
      for( int i = 0; i < count; ++i )
      {
        ushort platformId = trueTypeFontBytes.ReadUShort16( );
        ushort encodingId = trueTypeFontBytes.ReadUShort16( );
        ushort languageId = trueTypeFontBytes.ReadUShort16( );
        ushort nameId = trueTypeFontBytes.ReadUShort16( );
        ushort length = trueTypeFontBytes.ReadUShort16( );
        ushort offset = trueTypeFontBytes.ReadUShort16( );

        nameRecords[ i ] = new NameRecord( platformId, encodingId, languageId, nameId, length, offset );
      }

      byte[][] datas = new byte[ count ][];
      // Computed as ulong so that the sum of the offsets cannot wrap before the bounds check.
      ulong baseOffset = (ulong) nameTableRecord.Offset + stringOffset;
      
      for( int i = 0; i < count; ++i )
      {
        NameRecord nameRecord = nameRecords[ i ];

        ulong actualOffset = baseOffset + nameRecord.Offset;
        // A single string past the end of the data abandons the whole table and returns null.
        if( ( actualOffset + nameRecord.Length ) > (ulong) trueTypeFontBytes.Length )
          return null;

        trueTypeFontBytes.Seek( (uint) actualOffset );

        datas[ i ] = trueTypeFontBytes.Read( nameRecord.Length );
      }

      // With zero records the constructor throws ArgumentNullException, and with fewer than five
      // it throws InvalidDataException.
      return new NameTable( nameTableRecord, format, nameRecords, datas );
    }

    /// <summary>
    /// Reads the head table fields in file order and throws InvalidDataException when the magic
    /// number, units per em, location format or glyph data format is outside what is accepted.
    /// </summary>
    private static HeaderTable GetHeaderTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord headTableRecord )
    {
      if( ( trueTypeFontBytes == null ) || ( headTableRecord == null ) )
        return null;

      trueTypeFontBytes.Seek( headTableRecord.Offset );

      float version = trueTypeFontBytes.ReadFixed32( );
      float fontRevision = trueTypeFontBytes.ReadFixed32( );
      uint checkSumAdjustment = trueTypeFontBytes.ReadUInt32( );
      uint magicNumber = trueTypeFontBytes.ReadUInt32( );

      if( magicNumber != 0x5F0F3CF5 )
        throw new InvalidDataException( "Magic Number for TrueType font must be 0x5F0F3CF5" );

      ushort flags = trueTypeFontBytes.ReadUShort16( );
      ushort unitsPerEm = trueTypeFontBytes.ReadUShort16( );

      // Both bounds are inclusive: 16 and 16384 pass, while 15 and 16385 throw.
      if( ( unitsPerEm < 16 ) || ( unitsPerEm > 16384 ) )
        throw new InvalidDataException( "Units per Em for TrueType font must be between 16 and 16384." );

      // ReadDate does not throw for an out-of-range value; it returns DateTime.MinValue instead.
      DateTime created = trueTypeFontBytes.ReadDate( );
      DateTime modified = trueTypeFontBytes.ReadDate( );

      short xMin = trueTypeFontBytes.ReadShort16( );
      short yMin = trueTypeFontBytes.ReadShort16( );
      short xMax = trueTypeFontBytes.ReadShort16( );
      short yMax = trueTypeFontBytes.ReadShort16( );

      MacStyle macStyle = (MacStyle) trueTypeFontBytes.ReadUShort16( );

      ushort lowestRecPPEM = trueTypeFontBytes.ReadUShort16( );
      short fontDirectionHint = trueTypeFontBytes.ReadShort16( );

      // Checked here so that GetIndexToLocationTable only ever sees Short or Long from a parsed
      // head table.
      IndexToLocationFormat indexToLocFormat = (IndexToLocationFormat) trueTypeFontBytes.ReadShort16( );
      if( ( indexToLocFormat != IndexToLocationFormat.Short ) && ( indexToLocFormat != IndexToLocationFormat.Long ) )
        throw new InvalidDataException( "Index to Loc format for TrueType font must be 0 or 1." );


      short glyphDataFormat = trueTypeFontBytes.ReadShort16( );
      if( glyphDataFormat != 0 )
        throw new InvalidDataException( "Glyph data format for TrueType font must be 0." );


      return new HeaderTable( headTableRecord, version, fontRevision, checkSumAdjustment, magicNumber, flags, unitsPerEm, created, modified,
                               xMin, yMin, xMax, yMax, macStyle, lowestRecPPEM, fontDirectionHint, indexToLocFormat, glyphDataFormat );
    }

    /// <summary>
    /// Reads the hhea fields in order; the four 16-bit fields after caretOffset are read only to
    /// move the cursor past them.
    /// </summary>
    private static HorizontalHeaderTable GetHorizontalHeaderTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord hheaTableRecord )
    {
      if( trueTypeFontBytes == null || hheaTableRecord == null )
        return null;

      trueTypeFontBytes.Seek( hheaTableRecord.Offset );

      float version = trueTypeFontBytes.ReadFixed32( );
      short ascent = trueTypeFontBytes.ReadShort16( );
      short descent = trueTypeFontBytes.ReadShort16( );
      short lineGap = trueTypeFontBytes.ReadShort16( );
      ushort advanceWidthMax = trueTypeFontBytes.ReadUShort16( );
      short minLeftSideBearing = trueTypeFontBytes.ReadShort16( );
      short minRightSideBearing = trueTypeFontBytes.ReadShort16( );
      short xMaxExtent = trueTypeFontBytes.ReadShort16( );
      short caretSlopeRise = trueTypeFontBytes.ReadShort16( );
      short caretSlopeRun = trueTypeFontBytes.ReadShort16( );
      short caretOffset = trueTypeFontBytes.ReadShort16( );
      trueTypeFontBytes.ReadShort16( );
      trueTypeFontBytes.ReadShort16( );
      trueTypeFontBytes.ReadShort16( );
      trueTypeFontBytes.ReadShort16( );
      short metricDataFormat = trueTypeFontBytes.ReadShort16( );

      // Any value other than 0 throws before numberOfHMetrics is read.
      if( metricDataFormat != 0 )
        throw new InvalidDataException( "Metric Data Format for TrueType font must be 0." );

      ushort numberOfHMetrics = trueTypeFontBytes.ReadUShort16( );

      return new HorizontalHeaderTable( hheaTableRecord, version, ascent, descent, lineGap, advanceWidthMax, minLeftSideBearing, minRightSideBearing,
                                            xMaxExtent, caretSlopeRise, caretSlopeRun, caretOffset, metricDataFormat, numberOfHMetrics );
    }

    /// <summary>
    /// Reads the version and fifteen 16-bit counts in order, whatever the version value.
    /// </summary>
    private static MaximumProfileTable GetMaximumProfileTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord maxpTableRecord )
    {
      if( trueTypeFontBytes == null || maxpTableRecord == null )
        return null;

      trueTypeFontBytes.Seek( maxpTableRecord.Offset );

      float version = trueTypeFontBytes.ReadFixed32( );
      ushort numberOfGlyphs = trueTypeFontBytes.ReadUShort16( );
      ushort maxPoints = trueTypeFontBytes.ReadUShort16( );
      ushort maxContours = trueTypeFontBytes.ReadUShort16( );
      ushort maxComponentPoints = trueTypeFontBytes.ReadUShort16( );
      ushort maxComponentContours = trueTypeFontBytes.ReadUShort16( );
      ushort maxZones = trueTypeFontBytes.ReadUShort16( );
      ushort maxTwilightPoints = trueTypeFontBytes.ReadUShort16( );
      ushort maxStorage = trueTypeFontBytes.ReadUShort16( );
      ushort maxFunctionDefs = trueTypeFontBytes.ReadUShort16( );
      ushort maxInstructionDefs = trueTypeFontBytes.ReadUShort16( );
      ushort maxStackElements = trueTypeFontBytes.ReadUShort16( );
      ushort maxSizeOfInstructions = trueTypeFontBytes.ReadUShort16( );
      ushort maxComponentElements = trueTypeFontBytes.ReadUShort16( );
      ushort maxComponentDepth = trueTypeFontBytes.ReadUShort16( );

      return new MaximumProfileTable( maxpTableRecord, version, numberOfGlyphs, maxPoints, maxContours, maxComponentPoints, maxComponentContours,
                                          maxZones, maxTwilightPoints, maxStorage, maxFunctionDefs, maxInstructionDefs, maxStackElements,
                                          maxSizeOfInstructions, maxComponentElements, maxComponentDepth );
    }

    /// <summary>
    /// Reads the encoding records first, then seeks to each subtable and creates a parser chosen by
    /// its format number. Subtables of formats other than 0, 4, 6 and 12 are left as null entries,
    /// so the array's length always equals subTableCount.
    /// </summary>
    private static CMapTable GetCMapTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord cmapTableRecord )
    {
      if( trueTypeFontBytes == null || cmapTableRecord == null )
        return null;

      trueTypeFontBytes.Seek( cmapTableRecord.Offset );

      ushort version = trueTypeFontBytes.ReadUShort16();
      ushort subTableCount = trueTypeFontBytes.ReadUShort16();

      // Each encoding record is 8 bytes: platform, encoding and a 32-bit offset.
      CMapSubTableRecord[] subTableRecords = new CMapSubTableRecord[subTableCount];

      for( int i = 0; i < subTableCount; ++i )
      {
        PlatformId  platformId    = (PlatformId) trueTypeFontBytes.ReadUShort16();;
        ushort      encodingId    = trueTypeFontBytes.ReadUShort16();;
        uint        subTableOffset    = trueTypeFontBytes.ReadUInt32();;

        subTableRecords[i] = new CMapSubTableRecord( platformId, encodingId, subTableOffset );
      }

      CMapSubTable[] subTables = new CMapSubTable[subTableCount];

      for( int i = 0; i < subTableCount; ++i )
      {
        CMapSubTableRecord subTableRecord = subTableRecords[i];

        // Subtable offsets are relative to the cmap table start; a cmap at 500 with a subtable
        // offset of 12 seeks to 512.
        trueTypeFontBytes.Seek( cmapTableRecord.Offset + subTableRecord.Offset );

        ushort format = trueTypeFontBytes.ReadUShort16();
        switch( format )
        {
          case 0:
            subTables[i] = new CMapByteEncoding( subTableRecords[i] );
            break;

          case 4:
            subTables[i] = new CMapSegmentSubTable( subTableRecords[i] );
            break;

          case 6:
            subTables[i] = new CMapTrimmedSubTable( subTableRecords[i] );
            break;

          case 12:
            subTables[i] = new CMapFullSegmentSubTable( subTableRecords[i] );
            break;

          default:
            // Unknown formats skip Init, and their slot stays null.
            continue;
        }

        // Init begins reading with the cursor just past the format field.
        subTables[i].Init( trueTypeFontBytes);
      }

      return new CMapTable( cmapTableRecord, version, subTables );
    }

    /// <summary>
    /// Reads numberOfHMetrics pairs of advance width and bearing, 4 bytes each, and then one left
    /// side bearing for each remaining glyph.
    /// </summary>
    private static HorizontalMetricsTable GetHorizontalMetricsTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord hmtxTableRecord, HorizontalHeaderTable hheaTable, MaximumProfileTable maxpTable )
    {
      if( trueTypeFontBytes == null || hmtxTableRecord == null )
        return null;

      if( hheaTable == null )
        throw new ArgumentNullException( "hheaTable" );

      if( maxpTable == null )
        throw new ArgumentNullException( "maxpTable" );

      trueTypeFontBytes.Seek( hmtxTableRecord.Offset );

      ushort numberOfGlyph = maxpTable.NumGlyphs;
      ushort numberOfHMetrics = hheaTable.NumberOfHMetrics;

      HorizontalMetric[] horizontalMetrics = new HorizontalMetric[numberOfHMetrics];

      for( int i = 0; i < numberOfHMetrics; ++i )
      {
        ushort advanceWidth = trueTypeFontBytes.ReadUShort16();
        short  leftSideBearing = trueTypeFontBytes.ReadShort16();

        horizontalMetrics[i] = new HorizontalMetric( advanceWidth, leftSideBearing );
      }

      // With 100 glyphs and 90 metric pairs, 10 extra bearings are read; if the pair count exceeds
      // the glyph count, the difference is negative and numberOfGlyph bearings are read instead.
      int length = numberOfGlyph - numberOfHMetrics;
      length = ( length >= 0 ) ? length : numberOfGlyph;

      short[] leftSideBearings = new short[length];

      for( int i = 0; i < length; ++i )
      {
        leftSideBearings[i] = trueTypeFontBytes.ReadShort16();
      }

      return new HorizontalMetricsTable( hmtxTableRecord, horizontalMetrics, leftSideBearings );
    }

    /// <summary>
    /// Produces NumGlyphs + 1 byte offsets into the glyph data, so glyph i spans from offsets[i] to
    /// offsets[i + 1].
    /// </summary>
    private static IndexToLocationTable GetIndexToLocationTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord locaTableRecord, HeaderTable headTable, MaximumProfileTable maxpTable )
    {
      if( trueTypeFontBytes == null || locaTableRecord == null )
        return null;

      if( headTable == null )
        throw new ArgumentNullException( "headTable" );

      if( maxpTable == null )
        throw new ArgumentNullException( "maxpTable" );

      trueTypeFontBytes.Seek( locaTableRecord.Offset );

      IndexToLocationFormat format = headTable.IndexToLocationFormat;
      
      int length = maxpTable.NumGlyphs + 1; // The Version 1.0 Font Spec says that numGlyph + 1 is the Length.
      uint[] offsets = new uint[ length ];

      switch( format )
      {
        case IndexToLocationFormat.Short:
          {
            // A stored value of 0x0010 becomes byte offset 32.
            for( int i = 0; i < length; ++i )
            {
              // NOTE : The Font Spec says that the actual local offset is stored as a half of its value.
              offsets[ i ] = (uint) trueTypeFontBytes.ReadUShort16() * 2;
            }
            break;
          }

        case IndexToLocationFormat.Long:
          {
            // Long offsets are already byte offsets; they replace the preallocated array with a
            // new one of the same length.
            offsets = trueTypeFontBytes.ReadUInt32Array( length );
            break;
          }

        default:
          {
            // Not supposed to happen since Spec says it can be only 0 or 1, 
            // but we never know
            throw new InvalidDataException( "Unknown format for IndexToLocation, it should be Short or Long." );
          }
      }

      return new IndexToLocationTable( locaTableRecord, format, offsets );
    }

    /// <summary>
    /// Builds one glyph per consecutive pair of loca offsets, parsing each non-empty glyph by
    /// seeking to the glyf table offset plus its loca offset.
    /// </summary>
    private static GlyphTable GetGlyphTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord glyfTableRecord, HeaderTable headTable, IndexToLocationTable locaTable )
    {
      if( trueTypeFontBytes == null || glyfTableRecord == null )
        return null;

      if( headTable == null )
        throw new ArgumentNullException( "headTable" );

      if( locaTable == null )
        throw new ArgumentNullException( "locaTable" );

      uint[] glyphOffsets = locaTable.Offsets;
      if( glyphOffsets == null )
        throw new InvalidDataException( "glyphOffsets should be defined for the TrueTypeFont in the loca table." );

      // There is one fewer glyph than offsets, since the last offset only marks the end of the
      // final glyph.
      int numberOfGlyphs = glyphOffsets.Count() - 1;

      Glyph[] glyphs = new Glyph[ numberOfGlyphs ];

      for( int i = 0; i < numberOfGlyphs; ++i )
      {
        uint currentOffset = glyphOffsets[ i ];
        uint nextOffset = glyphOffsets[ i + 1 ];

        // A zero-length span, or a span that goes backwards, yields an EmptyGlyph, and nothing is
        // read from the data for it.
        if( currentOffset >= nextOffset )
        {
          glyphs[ i ] = new EmptyGlyph();
        }
        else
        {
          uint actualOffset = glyfTableRecord.Offset + currentOffset;

          trueTypeFontBytes.Seek( actualOffset );

          // The 10-byte glyph header is read here, and Init continues from the cursor right after
          // it.
          short numberOfContours = trueTypeFontBytes.ReadShort16();
          short xMin = trueTypeFontBytes.ReadShort16();
          short yMin = trueTypeFontBytes.ReadShort16();
          short xMax = trueTypeFontBytes.ReadShort16();
          short yMax = trueTypeFontBytes.ReadShort16();

          // A non-negative contour count selects SimpleGlyph, and a negative one selects
          // CompositeGlyph.
          if( numberOfContours >= 0 )
          {
            SimpleGlyph glyph = new SimpleGlyph( numberOfContours, xMin, yMin, xMax, yMax, actualOffset );
            glyph.Init( trueTypeFontBytes );

            glyphs[ i ] = glyph;
          }
          else
          {
            CompositeGlyph glyph = new CompositeGlyph( numberOfContours, xMin, yMin, xMax, yMax, actualOffset );
            glyph.Init( trueTypeFontBytes );

            glyphs[i] = glyph;
          }
        }
      }

      // The third constructor argument is passed as null.
      return new GlyphTable( glyfTableRecord, glyphs, null );
    }

    /// <summary>
    /// Reads the fields shared by all versions, then reads more fields only as the version requires
    /// and returns as soon as it matches. Version 0 stops after winDescent, 1 adds the two code
    /// page ranges, 2 to 4 add xHeight through maxContext, and 5 adds the optical point sizes.
    /// </summary>
    private static OS2Table GetOS2Table( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord os2TableRecord )
    {
      if( trueTypeFontBytes == null || os2TableRecord == null )
        return null;

      trueTypeFontBytes.Seek( os2TableRecord.Offset );

      ushort version = trueTypeFontBytes.ReadUShort16();
      short averageCharWidth = trueTypeFontBytes.ReadShort16();
      ushort weightClass = trueTypeFontBytes.ReadUShort16();
      ushort widthClass = trueTypeFontBytes.ReadUShort16();
      short type = trueTypeFontBytes.ReadShort16();
      short subscriptXSize = trueTypeFontBytes.ReadShort16();
      short subscriptYSize = trueTypeFontBytes.ReadShort16();
      short subscriptXOffset = trueTypeFontBytes.ReadShort16();
      short subscriptYOffset = trueTypeFontBytes.ReadShort16();
      short superscriptXSize = trueTypeFontBytes.ReadShort16();
      short superscriptYSize = trueTypeFontBytes.ReadShort16();
      short superscriptXOffset = trueTypeFontBytes.ReadShort16();
      short superscriptYOffset = trueTypeFontBytes.ReadShort16();
      short strikeoutSize = trueTypeFontBytes.ReadShort16();
      short strikeoutPosition = trueTypeFontBytes.ReadShort16();
      short familyClass = trueTypeFontBytes.ReadShort16();
      byte[] panose = trueTypeFontBytes.ReadBytesArray( 10 );
      uint unicodeRange1 = trueTypeFontBytes.ReadUInt32();
      uint unicodeRange2 = trueTypeFontBytes.ReadUInt32();
      uint unicodeRange3 = trueTypeFontBytes.ReadUInt32();
      uint unicodeRange4 = trueTypeFontBytes.ReadUInt32();
      byte[] achVendId = trueTypeFontBytes.ReadBytesArray( 4 );
      ushort fsSelection = trueTypeFontBytes.ReadUShort16();
      ushort firstCharIndex = trueTypeFontBytes.ReadUShort16();
      ushort lastCharIndex = trueTypeFontBytes.ReadUShort16();
      short typoAscender = trueTypeFontBytes.ReadShort16();
      short typoDescender = trueTypeFontBytes.ReadShort16();
      short typoLineGap = trueTypeFontBytes.ReadShort16();
      short winAscent = trueTypeFontBytes.ReadShort16();
      short winDescent = trueTypeFontBytes.ReadShort16();

      if( version == 0 )
      {
        return new OS2Table( os2TableRecord, version, averageCharWidth, weightClass, widthClass, type, subscriptXSize, subscriptYSize,
                                  subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset,
                                  strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRange1, unicodeRange2, unicodeRange3, unicodeRange4,
                                  achVendId, fsSelection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent );
      }

      uint codePageRange1 = trueTypeFontBytes.ReadUInt32();
      uint codePageRange2 = trueTypeFontBytes.ReadUInt32();

      if( version == 1 )
      {
        return new OS2_V1Table( os2TableRecord, version, averageCharWidth, weightClass, widthClass, type, subscriptXSize, subscriptYSize,
                                  subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset,
                                  strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRange1, unicodeRange2, unicodeRange3, unicodeRange4,
                                  achVendId, fsSelection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent,
                                  codePageRange1, codePageRange2 );
      }


      short xHeight = trueTypeFontBytes.ReadShort16();
      short capHeight = trueTypeFontBytes.ReadShort16();
      ushort defaultChar = trueTypeFontBytes.ReadUShort16();
      ushort breakChar = trueTypeFontBytes.ReadUShort16();
      ushort maxContext = trueTypeFontBytes.ReadUShort16();

      // Versions 2, 3 and 4 share one layout and map to OS2_V2Table, with the version value passed
      // through unchanged.
      if( ( version >= 2 ) && ( version <= 4 ) )
      {
        return new OS2_V2Table( os2TableRecord, version, averageCharWidth, weightClass, widthClass, type, subscriptXSize, subscriptYSize,
                                  subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset,
                                  strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRange1, unicodeRange2, unicodeRange3, unicodeRange4,
                                  achVendId, fsSelection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent,
                                  codePageRange1, codePageRange2, xHeight, capHeight, defaultChar, breakChar, maxContext );
      }

      ushort lowerOpticalPointSize = trueTypeFontBytes.ReadUShort16();
      ushort upperOpticalPointSize = trueTypeFontBytes.ReadUShort16();

      if( version == 5 )
      {
        return new OS2_V5Table( os2TableRecord, version, averageCharWidth, weightClass, widthClass, type, subscriptXSize, subscriptYSize,
                                  subscriptXOffset, subscriptYOffset, superscriptXSize, superscriptYSize, superscriptXOffset, superscriptYOffset,
                                  strikeoutSize, strikeoutPosition, familyClass, panose, unicodeRange1, unicodeRange2, unicodeRange3, unicodeRange4,
                                  achVendId, fsSelection, firstCharIndex, lastCharIndex, typoAscender, typoDescender, typoLineGap, winAscent, winDescent,
                                  codePageRange1, codePageRange2, xHeight, capHeight, defaultChar, breakChar, maxContext, lowerOpticalPointSize,
                                  upperOpticalPointSize );
      }

      // A version above 5 reaches this point only after all version-5 fields have been read, and
      // then throws InvalidDataException.
      throw new InvalidDataException( string.Format( "Version {0} is not supported for this OS/2 Table.", version ) );
    }

    /// <summary>
    /// Reads the fixed 32-byte header and leaves the cursor right after it for GetGlyphNames, which
    /// also receives the version and maxpTable.
    /// </summary>
    private static PostScriptTable GetPostScriptTable( TrueTypeFontBytes trueTypeFontBytes, TrueTypeFontTableRecord postTableRecord, MaximumProfileTable maxpTable )
    {
      if( trueTypeFontBytes == null || postTableRecord == null )
        return null;

      trueTypeFontBytes.Seek( postTableRecord.Offset );

      float version = trueTypeFontBytes.ReadFixed32();
      float italicAngle = trueTypeFontBytes.ReadFixed32();
      short underlinePosition = trueTypeFontBytes.ReadShort16();
      short underlineThickness = trueTypeFontBytes.ReadShort16();
      // Stored as the raw 32-bit value; no comparison against zero happens here.
      uint isFixedPitch = trueTypeFontBytes.ReadUInt32();
      uint minMemType42 = trueTypeFontBytes.ReadUInt32();
      uint maxMemType42 = trueTypeFontBytes.ReadUInt32();
      uint minMemType1 = trueTypeFontBytes.ReadUInt32();
      uint maxMemType1 = trueTypeFontBytes.ReadUInt32();

      string[] glyphNames = PostScriptTable.GetGlyphNames( version, trueTypeFontBytes, maxpTable );

      return new PostScriptTable( postTableRecord, version, italicAngle, underlinePosition, underlineThickness, isFixedPitch, minMemType42, maxMemType42, minMemType1, maxMemType1, glyphNames );
    }
  }
}
