/*
 * Describes one part of a composite glyph: the glyph it draws, two placement arguments, a 2x2
 * transform and option flags. GlyphIndex is the index read from the font, while OutputGlyphIndex
 * is the one written out.
 */
namespace Xceed.PdfLibrary.NET
{
    internal class GlyphComponent
    {
        internal GlyphComponent( ushort glyphIndex )
        {
            this.GlyphIndex = glyphIndex;
            // The matrix starts as identity, so a component whose record carries no transform
            // stays unscaled, and writing it again adds no transform bytes.
            this.M00 = 1.0f;
            this.M01 = 0.0f;
            this.M10 = 0.0f;
            this.M11 = 1.0f;
        }

        internal short Arg1
        {
            get; set;
        }

        internal short Arg2
        {
            get; set;
        }

        internal bool ArgsAreXYValues
        {
            get; set;
        }

        internal ushort GlyphIndex
        {
            get;
        }

        internal float M00
        {
            get;
            set;
        }

        internal float M01
        {
            get; set;
        }

        internal float M10
        {
            get; set;
        }

        internal float M11
        {
            get; set;
        }

        internal ushort OutputGlyphIndex
        {
            get;
            set;
        }

        internal bool OverlapCompound
        {
            get; set;
        }

        internal bool RoundXYToGrid
        {
            get; set;
        }

        internal bool ScaledOffset
        {
            get; set;
        }

        internal bool UnscaledOffset
        {
            get; set;
        }

        internal bool UseMyMetrics
        {
            get; set;
        }
    }
}
