/*
 * Holds the fields of a TrueType font's 'head' table and writes them back in the table's fixed
 * order. The long constructor takes every field. The copy constructor takes another HeaderTable
 * and swaps in a new IndexToLocationFormat, which in the TrueType format selects short or long
 * glyph-location offsets. Write records where the table began and how many bytes it took in
 * OutputStartOffset and OutputLength.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class HeaderTable : TrueTypeTable
  {
    /// <summary>
    /// Stores the values as given, with no checks. MagicNumber, the bounding box and the other
    /// fields are written back unchanged by Write.
    /// </summary>
    internal HeaderTable(
      TrueTypeFontTableRecord headTableRecord,
      float version,
      float fontRevision,
      uint checkSumAdjustment,
      uint magicNumber,
      ushort flags,
      ushort unitsPerEm,
      DateTime created,
      DateTime modified,
      short xMin,
      short yMin,
      short xMax,
      short yMax,
      MacStyle macCycle,
      ushort lowestRecPPEM,
      short fontDirectionHint,
      IndexToLocationFormat indexToLocFormat,
      short glyphDataFormat )
      : base( headTableRecord )
    {
      this.Version = version;
      this.FontRevision = fontRevision;
      this.CheckSumAdjustment = checkSumAdjustment;
      this.MagicNumber = magicNumber;
      this.Flags = flags;
      this.UnitsPerEm = unitsPerEm;
      this.Created = created;
      this.Modified = modified;
      this.XMin = xMin;
      this.YMin = yMin;
      this.XMax = xMax;
      this.YMax = yMax;
      this.MacCycle = macCycle;
      this.LowestRecommendedPPEM = lowestRecPPEM;
      this.FontDirectionHint = fontDirectionHint;
      this.IndexToLocationFormat = indexToLocFormat;
      this.GlyphDataFormat = glyphDataFormat;
    }

    /// <summary>
    /// Copies every field of headerTable except IndexToLocationFormat. headerTable must not be
    /// null, since the constructor initializer reads its properties.
    /// </summary>
    internal HeaderTable(
      TrueTypeFontTableRecord headTableRecord,
      HeaderTable headerTable,
      IndexToLocationFormat indexToLocationFormat )
      : this( headTableRecord,
        headerTable.Version,
        headerTable.FontRevision,
        headerTable.CheckSumAdjustment,
        headerTable.MagicNumber,
        headerTable.Flags,
        headerTable.UnitsPerEm,
        headerTable.Created,
        headerTable.Modified,
        headerTable.XMin,
        headerTable.YMin,
        headerTable.XMax,
        headerTable.YMax,
        headerTable.MacCycle,
        headerTable.LowestRecommendedPPEM,
        headerTable.FontDirectionHint,
        indexToLocationFormat,
        headerTable.GlyphDataFormat )
    {
    }

    /// <summary>
    /// Kept from the source table but not read by Write, which writes zero in its place.
    /// </summary>
    internal uint CheckSumAdjustment
    {
      get;
    }

    internal DateTime Created
    {
      get;
    }

    internal ushort Flags
    {
      get;
    }

    internal short FontDirectionHint
    {
      get;
    }

    internal float FontRevision
    {
      get;
    }

    internal short GlyphDataFormat
    {
      get;
    }

    /// <summary>
    /// Written as a signed 16-bit value, so enum members must fit in a short.
    /// </summary>
    internal IndexToLocationFormat IndexToLocationFormat
    {
      get;
    }

    internal ushort LowestRecommendedPPEM
    {
      get;
    }

    /// <summary>
    /// Written through a cast to ushort.
    /// </summary>
    internal MacStyle MacCycle
    {
      get;
    }

    internal uint MagicNumber
    {
      get;
    }

    internal DateTime Modified
    {
      get;
    }

    internal ushort UnitsPerEm
    {
      get;
    }

    internal float Version
    {
      get;
    }

    internal short XMax
    {
      get;
    }

    internal short XMin
    {
      get;
    }

    internal short YMax
    {
      get;
    }

    internal short YMin
    {
      get;
    }

    /// <summary>
    /// The field order and widths must match the TrueType 'head' layout exactly, because readers
    /// find each field by its position. Created and Modified go through WriteDateTime, and the
    /// bounding box goes through signed 16-bit writes.
    /// </summary>
    internal override void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      long startOffset = stream.Position;
      WriterHelper.WriteFixed1616( stream, this.Version );
      WriterHelper.WriteFixed1616( stream, this.FontRevision );
      WriterHelper.WriteUInt32( stream, 0 ); // CheckSum = blank.
      WriterHelper.WriteUInt32( stream, this.MagicNumber );
      WriterHelper.WriteUShort16( stream, this.Flags );
      WriterHelper.WriteUShort16( stream, this.UnitsPerEm );
      WriterHelper.WriteDateTime( stream, this.Created );
      WriterHelper.WriteDateTime( stream, this.Modified );
      WriterHelper.WriteShort16( stream, this.XMin );
      WriterHelper.WriteShort16( stream, this.YMin );
      WriterHelper.WriteShort16( stream, this.XMax );
      WriterHelper.WriteShort16( stream, this.YMax );
      WriterHelper.WriteUShort16( stream, ( ushort )this.MacCycle );
      WriterHelper.WriteUShort16( stream, this.LowestRecommendedPPEM );
      WriterHelper.WriteShort16( stream, this.FontDirectionHint );
      WriterHelper.WriteShort16( stream, ( short )this.IndexToLocationFormat );
      WriterHelper.WriteShort16( stream, this.GlyphDataFormat );

      // Both values are cast to uint, so the table must start within the first 4 GB of the stream.
      this.OutputStartOffset = ( uint )startOffset;
      this.OutputLength = ( uint )( stream.Position - startOffset );
    }
  }
}
