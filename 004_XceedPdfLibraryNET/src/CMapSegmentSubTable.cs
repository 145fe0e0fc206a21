/*
 * Reads, builds, writes and queries a segment-based character map, in which parallel arrays
 * describe ranges of character codes and how each range maps to glyph indexes. One Init parses the
 * arrays from font bytes; the other builds them from a dictionary of used characters, giving one
 * single-code segment per character plus a closing 0xFFFF segment. Write serializes the arrays and
 * patches the length field afterwards, and GetGlyphIndex resolves a code by scanning the segments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class CMapSegmentSubTable : CMapSubTable
    {
        internal const int Format = 4;

        internal CMapSegmentSubTable( CMapSubTableRecord cMapSubTableRecord )
            : base( cMapSubTableRecord )
        {
        }

        /// <summary>
        /// Parallel to StartCodes, IdDeltas and IdRangeOffsets: entry i of each array belongs to
        /// segment i, and segments are kept in ascending code order.
        /// </summary>
        internal ushort[] EndCodes
        {
            get;
            private set;
        }

        internal ushort EntrySelector
        {
            get;
            private set;
        }

        internal ushort[] Glyphs
        {
            get;
            private set;
        }

        internal short[] IdDeltas
        {
            get;
            private set;
        }

        internal ushort[] IdRangeOffsets
        {
            get;
            private set;
        }

        internal ushort RangeShift
        {
            get;
            private set;
        }

        internal ushort SearchRange
        {
            get;
            private set;
        }

        internal ushort[] StartCodes
        {
            get;
            private set;
        }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            // Reading starts at the length field, which follows the format number in the sub-table
            // layout.
            ushort length = trueTypeFontBytes.ReadUShort16();
            this.Language = trueTypeFontBytes.ReadUShort16();
            ushort segCountX2 = trueTypeFontBytes.ReadUShort16();
            this.SearchRange = trueTypeFontBytes.ReadUShort16();
            this.EntrySelector = trueTypeFontBytes.ReadUShort16();
            this.RangeShift = trueTypeFontBytes.ReadUShort16();

            int numberSegments = segCountX2 / 2;

            this.EndCodes = trueTypeFontBytes.ReadUShort16Array( numberSegments );

            trueTypeFontBytes.ReadUShort16(); // reservedPad
            this.StartCodes = trueTypeFontBytes.ReadUShort16Array( numberSegments );
            this.IdDeltas = trueTypeFontBytes.ReadShort16Array( numberSegments );
            this.IdRangeOffsets = trueTypeFontBytes.ReadUShort16Array( numberSegments );

            // (length -( offset of the ( reservedPad + startCode , idDelta , IdRangeOffset ) ) / 2.
            int glyphLength = ( length - ( 14 + ( ( numberSegments * 2 ) ) + 2 + ( numberSegments * 2 ) + ( numberSegments * 2 ) + ( numberSegments * 2 ) ) ) / 2; // in element, 2 bytes at a time. ( 2 * NumberOfElements in bytes )
            // The glyph array is whatever the length leaves after the 14-byte header, 8 bytes per
            // segment and the 2-byte pad; for length 40 and 2 segments, 40 - 32 = 8 bytes, so 4
            // entries are read.
            this.Glyphs = trueTypeFontBytes.ReadUShort16Array( glyphLength );
        }

        internal override void Init( IDictionary<ushort, ushort> usedCharacters )
        {
            //http://developer.apple.com/fonts/TTRefMan/RM06/Chap6cmap.html

            if( usedCharacters == null || ( usedCharacters.Count == 0 ) )
                throw new ArgumentException( "usedCharacters must contain at least 1 character." );

            this.Language = 0;

            // +1 for 0xFFFF/0xFFFF entry.
            int segmentCount = usedCharacters.Count + 1;

            ushort segCountX2 = ( ushort )( segmentCount * 2 );

            // entrySelector ends as the largest e with 2^e not above segmentCount, capped at 15.
            // For 5 characters, segmentCount is 6 and the loop stops at e = 2, so SearchRange
            // becomes 8 and RangeShift becomes 12 - 8 = 4.
            ushort entrySelector = 0;
            // log² of a number can be computed this way.
            while( ( ( 1 << ( entrySelector + 1 ) ) <= segmentCount ) && ( entrySelector < 15 ) )
            {
                ++entrySelector;
            }
            this.EntrySelector = entrySelector;

            ushort twoTimexRangePow2 = ( ushort )( 1 << entrySelector );
            this.SearchRange = ( ushort )( 2 * twoTimexRangePow2 );
            this.RangeShift = ( ushort )( segCountX2 - this.SearchRange );

            this.EndCodes = new ushort[ segmentCount ];
            this.StartCodes = new ushort[ segmentCount ];
            this.IdDeltas = new short[ segmentCount ];
            this.IdRangeOffsets = new ushort[ segmentCount ];

            // There is one glyph entry per used character; the closing segment needs none because
            // its range offset is 0.
            this.Glyphs = new ushort[ usedCharacters.Count ];

            // currentSegmentCount must be in ascending order.
            KeyValuePair<ushort, ushort>[] sortedCharactersToIndex = usedCharacters.OrderBy( x => x.Key ).ToArray();
            for( int i = 0; i < sortedCharactersToIndex.Count(); i++ )
            {
                ushort character = sortedCharactersToIndex[ i ].Key;
                ushort index = sortedCharactersToIndex[ i ].Value;

                this.EndCodes[ i ] = character;
                this.StartCodes[ i ] = character;
                this.IdDeltas[ i ] = 0;
                // The offset is the byte distance from this segment's own IdRangeOffsets slot to
                // Glyphs[i]: segmentCount - i slots remain in IdRangeOffsets and i entries precede
                // it in Glyphs. Every segment therefore gets 2 * segmentCount; with 3 segments
                // that is 6 for each.
                this.IdRangeOffsets[ i ] = ( ushort )( 2 * ( segmentCount - i ) + ( 2 * i ) );

                this.Glyphs[ i ] = index;
            }

            // Add [ 0xFFFF, 0xFFFF ].
            // This is required by the specification.
            // http://www.microsoft.com/opentype/otspec/cmap.htm
            int lastIndex = segmentCount - 1;
            this.EndCodes[ lastIndex ] = 0xFFFF;
            this.StartCodes[ lastIndex ] = 0xFFFF;
            // With a range offset of 0 the code is mapped by adding the delta, so 0xFFFF + 1 wraps
            // to glyph 0.
            this.IdDeltas[ lastIndex ] = 1;
            this.IdRangeOffsets[ lastIndex ] = 0;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            long sourcePosition = stream.Position;

            WriterHelper.WriteUShort16( stream, Format );

            // This is the position of the length field, patched once the full size is known.
            long countPosition = stream.Position;

            WriterHelper.WriteUShort16( stream, 0 ); // Length updated later.
            WriterHelper.WriteUShort16( stream, this.Language );

            ushort segmentCount = ( ushort )( this.EndCodes?.Length ?? 0 );

            WriterHelper.WriteUShort16( stream, ( ushort )( segmentCount * 2 ) ); // SegCountX2 = 2 * SegCount.

            WriterHelper.WriteUShort16( stream, this.SearchRange );
            WriterHelper.WriteUShort16( stream, this.EntrySelector );
            WriterHelper.WriteUShort16( stream, this.RangeShift );

            WriterHelper.WriteUShort16Array( stream, this.EndCodes );

            WriterHelper.WriteUShort16( stream, 0 ); // ReservedPad.

            WriterHelper.WriteUShort16Array( stream, this.StartCodes );
            WriterHelper.WriteShort16Array( stream, this.IdDeltas );
            WriterHelper.WriteUShort16Array( stream, this.IdRangeOffsets );
            WriterHelper.WriteUShort16Array( stream, this.Glyphs );

            // The length covers the format field through the glyph array. The stream then returns
            // to its end, which is where writing continues only if this sub-table was being
            // appended there.
            ushort length = ( ushort )( stream.Position - sourcePosition );
            stream.Seek( countPosition, SeekOrigin.Begin );
            WriterHelper.WriteUShort16( stream, length );
            stream.Seek( stream.Length, SeekOrigin.Begin );
        }

        /// <summary>
        /// Segments are scanned in order rather than searched through SearchRange. A zero range
        /// offset maps by delta alone. Otherwise the offset, halved into 16-bit entries, counts
        /// from segment i's slot, and the entries left in IdRangeOffsets are subtracted so the
        /// result lands in Glyphs. For a table built from 'A'-&gt;36 and 'C'-&gt;38, code 67 hits
        /// segment 1: pos = 3 + 0 + 1 - 3 = 1, giving 38. Code 66 matches no segment and throws, as
        /// does a zero entry or a position outside Glyphs.
        /// </summary>
        internal override int GetGlyphIndex( int code )
        {
            for( int i = 0; i < this.EndCodes.Length; i++ )
            {
                if( code >= this.StartCodes[ i ] && code <= this.EndCodes[ i ] )
                {
                    if( this.IdRangeOffsets[ i ] == 0 )
                        return ( ( code + this.IdDeltas[ i ] ) & 0xFFFF );

                    int rangeStart = ( this.IdRangeOffsets[ i ] >> 1 );

                    int avabileEntry = ( this.EndCodes.Length );
                    int pos = rangeStart + ( code - this.StartCodes[ i ] ) + i - avabileEntry;
                    if( ( ( pos < this.Glyphs.Length ) && ( pos >= 0 ) ) )
                    {
                        ushort arrayValue = this.Glyphs[ pos ];
                        if( arrayValue != 0 )
                            return ( ( arrayValue + this.IdDeltas[ i ] ) & 0xFFFF );
                    }

                    throw new InvalidOperationException( string.Format( "The font doesn't contain the character {0}.", ( char )code ) );
                }
            }

            throw new InvalidOperationException( string.Format( "The font doesn't contain the character {0}.", ( char )code ) );
        }
    }
}
