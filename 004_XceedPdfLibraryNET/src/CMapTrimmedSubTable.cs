/*
 * Parses a trimmed character map: one contiguous run of codes starting at FirstCode, with one
 * glyph index per code. It can be read, but Write and GetGlyphIndex throw NotSupportedException.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class CMapTrimmedSubTable : CMapSubTable
    {
        internal const int Format = 6;

        internal CMapTrimmedSubTable( CMapSubTableRecord cMapSubTableRecord )
            : base( cMapSubTableRecord )
        {
        }

        internal ushort EntryCount
        {
            get;
            private set;
        }

        internal ushort FirstCode
        {
            get;
            private set;
        }

        internal ushort[] Glyphs
        {
            get;
            private set;
        }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            // Reading starts at the length field, which is discarded; the number of glyph entries
            // comes from EntryCount instead.
            trueTypeFontBytes.ReadUShort16();
            this.Language = trueTypeFontBytes.ReadUShort16();
            this.FirstCode = trueTypeFontBytes.ReadUShort16();
            this.EntryCount = trueTypeFontBytes.ReadUShort16();
            // The entries map codes in order, so FirstCode 32 with EntryCount 3 covers codes 32,
            // 33 and 34.
            this.Glyphs = trueTypeFontBytes.ReadUShort16Array( this.EntryCount );
        }

        internal override void Write( Stream stream )
        {
            throw new NotSupportedException();
        }

        internal override int GetGlyphIndex( int code )
        {
            throw new NotSupportedException();
        }
    }
}
