/*
 * Handles the cmap format 0 subtable, where a byte array maps each single-byte code to a glyph
 * index. Init reads the length and language, then the glyph bytes, and GetGlyphIndex indexes into
 * that array. Write emits the header fields and the glyph bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class CMapByteEncoding : CMapSubTable
    {
        internal const int Format = 0;

        internal CMapByteEncoding( CMapSubTableRecord cMapSubTableRecord ) : base( cMapSubTableRecord )
        {
        }

        internal byte[] Glyphs { get; private set; }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            // The length includes the 6 header bytes (format, length and language), so the glyph
            // array is length − 6 bytes long.
            ushort length = trueTypeFontBytes.ReadUShort16();
            Language = trueTypeFontBytes.ReadUShort16();
            Glyphs = trueTypeFontBytes.ReadBytesArray( length - 6 );
        }

        /// <summary>
        /// Does nothing beyond requiring at least one used character.
        /// </summary>
        internal override void Init( IDictionary<ushort, ushort> usedCharacters )
        {
            if( usedCharacters == null || usedCharacters.Count == 0 )
                throw new ArgumentException( "usedCharacters must contain at least 1 character." );
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            WriterHelper.WriteUShort16( stream, Format );
            WriterHelper.WriteUShort16( stream, 262 ); // subtable size = 6 + 256
            WriterHelper.WriteUShort16( stream, Language );

            byte[] glyphs = new byte[ 256 ];
            if( Glyphs != null )
                Array.Copy( Glyphs, glyphs, Math.Min( Glyphs.Length, 256 ) );
            stream.Write( glyphs, 0, 256 );
        }

        /// <summary>
        /// Codes outside the glyph array map to glyph 0.
        /// </summary>
        internal override int GetGlyphIndex( int code )
        {
            if( code < 0 || code >= Glyphs.Length )
                return 0;

            return Glyphs[ code ];
        }
    }
}
