/*
 * Reads a cmap format 12 subtable, made of groups that each map a contiguous range of 32-bit
 * character codes to consecutive glyph ids. Init skips the reserved field and reads the length,
 * language and group count. It then checks the count against the length before reading the groups.
 * Write and GetGlyphIndex throw, so this subtable only exposes Groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class CMapFullSegmentSubTable : CMapSubTable
    {
        internal const int Format = 12;

        internal CMapFullSegmentSubTable( CMapSubTableRecord cMapSubTableRecord )
            : base( cMapSubTableRecord )
        {
        }

        internal Group[] Groups { get; private set; }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            trueTypeFontBytes.ReadUShort16(); // Skip reserved
            uint length = trueTypeFontBytes.ReadUInt32();
            // Language is 32 bits in this format; the cast keeps only the low 16 bits.
            Language = ( ushort )trueTypeFontBytes.ReadUInt32();
            uint groupsNumber = trueTypeFontBytes.ReadUInt32();

            // Subtable header is 16 bytes, followed by 12 bytes per group.
            if( 16UL + ( groupsNumber * 12UL ) > length )
                throw new InvalidDataException( "The cmap format 12 group count exceeds the subtable length." );

            // The check above uses 64-bit arithmetic so a large count cannot overflow. A length of
            // 40 allows 2 groups (16 + 24 bytes), while 3 groups would need 52 and throw.
            var groups = new List<Group>();
            for( uint i = 0; i < groupsNumber; i++ )
            {
                Group group = new Group();
                // The file stores each group as start code, end code, then start glyph, which
                // differs from the order the struct declares its fields in.
                group.StartCharCode = trueTypeFontBytes.ReadUInt32();
                group.EndCharCode = trueTypeFontBytes.ReadUInt32();
                group.StartGlyphId = trueTypeFontBytes.ReadUInt32();
                groups.Add( group );
            }
            Groups = groups.ToArray();
        }

        internal override void Write( Stream stream )
        {
            throw new NotSupportedException();
        }

        internal override int GetGlyphIndex( int code )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Format 12.0 mapping from character codes to glyph indices
        /// </summary>
        internal struct Group
        {
            /// <summary>
            /// The last code of the group, inclusive. Code c in the group maps to StartGlyphId + (c
            /// − StartCharCode).
            /// </summary>
            internal uint EndCharCode;
            /// <summary>
            /// First character code in this group; 
            /// </summary>
            internal uint StartCharCode;
            /// <summary>
            /// Glyph index corresponding to the starting character code
            /// </summary>
            internal uint StartGlyphId;
        }
    }
}
