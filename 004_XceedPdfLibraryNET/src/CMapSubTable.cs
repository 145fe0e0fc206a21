/*
 * Base for cmap subtables. It keeps the record a subtable was created from and its language. It
 * defines parsing from font bytes, optional setup from a used-character map, writing, and
 * code-to-glyph lookup.
 */
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal abstract class CMapSubTable
    {
        internal CMapSubTable( CMapSubTableRecord cMapSubTableRecord )
        {
            CMapSubTableRecord = cMapSubTableRecord;
        }

        internal CMapSubTableRecord CMapSubTableRecord { get; }

        internal ushort Language { get; set; }

        internal abstract void Init( TrueTypeFontBytes trueTypeFontBytes );
        /// <summary>
        /// The default does nothing; format 0 overrides it to require a non-empty map.
        /// </summary>
        internal virtual void Init( IDictionary<ushort, ushort> usedCharacters )
        {
        }
        internal abstract void Write( Stream stream );
        internal abstract int GetGlyphIndex( int code );
    }
}
