/*
 * Abstract base for glyphs that keeps the contour count, bounding box and start offset read from
 * the font. Its Write emits those five 16-bit header values, so subclasses call it first and then
 * append their own data. Each subclass supplies Init.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal abstract class Glyph
    {
        internal uint m_startPosition;
        internal short m_numberOfContours;
        internal short m_xMin;
        internal short m_yMin;
        internal short m_xMax;
        internal short m_yMax;

        internal abstract void Init( TrueTypeFontBytes trueTypeFontBytes );

        internal Glyph( short numberOfContours, short xMin, short yMin, short xMax, short yMax, uint startPosition )
        {
            this.m_numberOfContours = numberOfContours;
            this.m_xMin = xMin;
            this.m_yMin = yMin;
            this.m_xMax = xMax;
            this.m_yMax = yMax;
            this.m_startPosition = startPosition;
        }

        /// <summary>
        /// Subclasses set this after parsing; it stays 0 unless one assigns it.
        /// </summary>
        internal uint DataLength
        {
            get; set;
        }

        internal virtual void Write( Stream stream )
        {
            WriterHelper.WriteShort16( stream, this.m_numberOfContours );
            WriterHelper.WriteShort16( stream, this.m_xMin );
            WriterHelper.WriteShort16( stream, this.m_yMin );
            WriterHelper.WriteShort16( stream, this.m_xMax );
            WriterHelper.WriteShort16( stream, this.m_yMax );
        }
    }
}
