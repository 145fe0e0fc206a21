/*
 * An immutable pair of a glyph's advance width and left side bearing; ToString prints both
 * numbers.
 */
namespace Xceed.PdfLibrary.NET
{
    internal readonly struct HorizontalMetric
    {
        internal HorizontalMetric( ushort advanceWidth, short leftSideBearing )
        {
            this.AdvanceWidth = advanceWidth;
            this.LeftSideBearing = leftSideBearing;
        }

        internal ushort AdvanceWidth
        {
            get;
        }

        internal short LeftSideBearing
        {
            get;
        }

        public override string ToString()
        {
            return string.Format( "AdvanceWidth:{0}, LSB:{1}",
                this.AdvanceWidth,
                this.LeftSideBearing );
        }
    }
}
