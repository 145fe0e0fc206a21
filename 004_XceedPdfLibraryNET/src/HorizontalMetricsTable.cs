/*
 * Writes the horizontal metrics table: first every advance width and left side bearing pair, then
 * the extra left side bearings that have no width of their own. It records the table's start and
 * length.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class HorizontalMetricsTable : TrueTypeTable
    {
        internal HorizontalMetricsTable( TrueTypeFontTableRecord tableRecord, HorizontalMetric[] horizontalMetrics, short[] leftSideBearings )
            : base( tableRecord )
        {
            // Either array may be empty, but neither may be null.
            if( horizontalMetrics == null )
                throw new ArgumentNullException( "horizontalMetrics" );

            if( leftSideBearings == null )
                throw new ArgumentNullException( "leftSideBearings" );

            this.HorizontalMetrics = horizontalMetrics;
            this.LeftSideBearings = leftSideBearings;
        }

        internal HorizontalMetric[] HorizontalMetrics
        {
            get;
        }

        internal short[] LeftSideBearings
        {
            get;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            long sourcePosition = stream.Position;

            // Each pair takes 4 bytes and each trailing bearing 2, so 3 pairs and 2 extra bearings
            // give 12 + 4 = 16 bytes.
            foreach( HorizontalMetric currentMetric in this.HorizontalMetrics )
            {
                WriterHelper.WriteUShort16( stream, currentMetric.AdvanceWidth );
                WriterHelper.WriteShort16( stream, currentMetric.LeftSideBearing );
            }

            foreach( short leftSideBearing in this.LeftSideBearings )
            {
                WriterHelper.WriteShort16( stream, leftSideBearing );
            }

            this.OutputStartOffset = ( uint )sourcePosition;
            this.OutputLength = ( uint )( stream.Position - sourcePosition );
        }
    }
}
