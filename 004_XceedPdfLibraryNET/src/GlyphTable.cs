/*
 * Holds the glyph list of the outline table and writes each glyph back to back in list order,
 * recording where the table starts and how long it is.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class GlyphTable : TrueTypeTable
    {
        internal GlyphTable( TrueTypeFontTableRecord glyfTableRecord, IList<Glyph> glyphs, IList<HorizontalMetric> horizontalMetrics = null )
            : base( glyfTableRecord )
        {
            if( glyphs == null )
                throw new ArgumentNullException( "glyphs" );

            this.Glyphs = glyphs;
            this.HorizontalMetrics = horizontalMetrics;
        }

        internal IList<Glyph> Glyphs
        {
            get;
            private set;
        }

        internal IList<HorizontalMetric> HorizontalMetrics
        {
            get;
            private set;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            long sourcePosition = stream.Position;

            // Nothing is added between glyphs here; each glyph's own Write decides its size, and
            // an EmptyGlyph contributes nothing.
            foreach( Glyph currentGlyph in Glyphs )
            {
                currentGlyph.Write( stream );
            }

            this.OutputStartOffset = ( uint )sourcePosition;
            this.OutputLength = ( uint )( stream.Position - sourcePosition );
        }
    }
}
