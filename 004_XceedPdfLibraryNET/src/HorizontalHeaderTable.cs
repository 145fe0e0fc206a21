/*
 * Holds the fields of a TrueType font's 'hhea' table and writes them in the table's fixed order.
 * The copy constructor takes another instance and replaces only NumberOfHMetrics, which in the
 * TrueType format counts the full advance-width entries in the horizontal metrics table. Write
 * records the table's start and byte length in OutputStartOffset and OutputLength.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class HorizontalHeaderTable : TrueTypeTable
  {
    /// <summary>
    /// advanceWitdhMax is stored as AdvanceMaxWidth, and no value is checked.
    /// </summary>
    internal HorizontalHeaderTable(
      TrueTypeFontTableRecord hheaTableRecord,
      float version,
      short ascent,
      short descent,
      short lineGap,
      ushort advanceWitdhMax,
      short minLeftSideBearing,
      short minRightSideBearing,
      short xMaxExtend,
      short caretSlopeRise,
      short caretSlopeRun,
      short caretOffset,
      short metricDataFormat,
      ushort numberOfHMetrics )
      : base( hheaTableRecord )
    {
      this.Version = version;
      this.Ascent = ascent;
      this.Descent = descent;
      this.LineGap = lineGap;
      this.AdvanceMaxWidth = advanceWitdhMax;
      this.MinLeftSideBearing = minLeftSideBearing;
      this.MinRightSideBearing = minRightSideBearing;
      this.XMaxExtend = xMaxExtend;
      this.CaretSlopeRise = caretSlopeRise;
      this.CaretSlopeRun = caretSlopeRun;
      this.CaretOffset = caretOffset;
      this.MetricDataFormat = metricDataFormat;
      this.NumberOfHMetrics = numberOfHMetrics;
    }

    /// <summary>
    /// hheaTable must not be null, since the initializer reads its properties.
    /// </summary>
    internal HorizontalHeaderTable(
      TrueTypeFontTableRecord hheaTableRecord,
      HorizontalHeaderTable hheaTable,
      ushort numberOfHMetrics )
      : this( hheaTableRecord,
        hheaTable.Version,
        hheaTable.Ascent,
        hheaTable.Descent,
        hheaTable.LineGap,
        hheaTable.AdvanceMaxWidth,
        hheaTable.MinLeftSideBearing,
        hheaTable.MinRightSideBearing,
        hheaTable.XMaxExtend,
        hheaTable.CaretSlopeRise,
        hheaTable.CaretSlopeRun,
        hheaTable.CaretOffset,
        hheaTable.MetricDataFormat,
        numberOfHMetrics )
    {
    }

    internal ushort AdvanceMaxWidth
    {
      get;
    }

    internal short Ascent
    {
      get;
    }

    internal short CaretOffset
    {
      get;
    }

    internal short CaretSlopeRise
    {
      get;
    }

    internal short CaretSlopeRun
    {
      get;
    }

    internal short Descent
    {
      get;
    }

    internal short LineGap
    {
      get;
    }

    internal short MetricDataFormat
    {
      get;
    }

    internal short MinLeftSideBearing
    {
      get;
    }

    internal short MinRightSideBearing
    {
      get;
    }

    /// <summary>
    /// This is the only field the copy constructor changes. It is written last, as an unsigned
    /// 16-bit value.
    /// </summary>
    internal ushort NumberOfHMetrics
    {
      get;
    }

    internal float Version
    {
      get;
    }

    internal short XMaxExtend
    {
      get;
    }

    /// <summary>
    /// Eleven header fields are followed by four zero shorts, then MetricDataFormat and
    /// NumberOfHMetrics. The reserved slots keep those last two fields at the offsets readers
    /// expect. Ascent, Descent and LineGap are written signed and AdvanceMaxWidth unsigned.
    /// </summary>
    internal override void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      long startOffset = stream.Position;

      WriterHelper.WriteFixed1616( stream, this.Version );
      WriterHelper.WriteShort16( stream, this.Ascent );
      WriterHelper.WriteShort16( stream, this.Descent );
      WriterHelper.WriteShort16( stream, this.LineGap );
      WriterHelper.WriteUShort16( stream, this.AdvanceMaxWidth );
      WriterHelper.WriteShort16( stream, this.MinLeftSideBearing );
      WriterHelper.WriteShort16( stream, this.MinRightSideBearing );
      WriterHelper.WriteShort16( stream, this.XMaxExtend );
      WriterHelper.WriteShort16( stream, this.CaretSlopeRise );
      WriterHelper.WriteShort16( stream, this.CaretSlopeRun );
      WriterHelper.WriteShort16( stream, this.CaretOffset );
      WriterHelper.WriteShort16( stream, 0 ); // (reserved)
      WriterHelper.WriteShort16( stream, 0 ); // (reserved)
      WriterHelper.WriteShort16( stream, 0 ); // (reserved)
      WriterHelper.WriteShort16( stream, 0 ); // (reserved)
      WriterHelper.WriteShort16( stream, this.MetricDataFormat );
      WriterHelper.WriteUShort16( stream, this.NumberOfHMetrics );

      // Both values are cast to uint, so the table must start within the first 4 GB of the stream.
      this.OutputStartOffset = ( uint )startOffset;
      this.OutputLength = ( uint )( stream.Position - startOffset );
    }
  }
}
