/*
 * Holds a font's character-map table as a version number plus an array of sub-tables, writes it
 * back out, and picks the sub-table used to turn character codes into glyph indexes. Write emits
 * the header and every sub-table record before any sub-table body, then revisits each record to
 * store where its body landed. GetDefaultSubTable builds on GetSubTable, trying platform and
 * encoding pairs in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal class CMapTable : TrueTypeTable
    {
        internal CMapTable( TrueTypeFontTableRecord cmapTableRecord, ushort version, CMapSubTable[] cMapSubTables )
            : base( cmapTableRecord )
        {
            if( cMapSubTables == null )
                throw new ArgumentNullException( "cMapSubTables" );

            this.Version = version;
            this.SubTables = cMapSubTables;
        }

        internal CMapSubTable[] SubTables
        {
            get;
            private set;
        }

        internal ushort Version
        {
            get;
            private set;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            long sourcePosition = stream.Position;

            WriterHelper.WriteUShort16( stream, this.Version );
            WriterHelper.WriteUShort16( stream, ( ushort )this.SubTables.Count() );

            // All records are written together after the 4-byte header, before their offsets are
            // known; the next loop fills the offsets in.
            foreach( CMapSubTable currentSubTable in this.SubTables )
            {
                currentSubTable.CMapSubTableRecord.Write( stream );
            }

            foreach( CMapSubTable currentSubTables in this.SubTables )
            {
                // The offset is taken just before the body is written, so it is the distance from
                // the table start to that body; with two sub-tables the first body starts after
                // the header and both records.
                currentSubTables.CMapSubTableRecord.WriteUpdatedOffset( stream, stream.Position - sourcePosition );
                currentSubTables.Write( stream );
            }

            this.OutputStartOffset = ( uint )sourcePosition;
            this.OutputLength = ( uint )( stream.Position - sourcePosition );
        }

        internal CMapSubTable GetDefaultSubTable()
        {
            // The first non-null match wins, and an InvalidDataException is thrown when none of
            // the four lookups finds a sub-table.
            return this.GetSubTable( PlatformId.Windows, 1 )
                     ?? this.GetSubTable( PlatformId.Windows, 10 )
                     ?? this.GetSubTable( PlatformId.Unicode )
                     ?? this.GetSubTable( PlatformId.Macintosh )
                     ?? throw new InvalidDataException( "Can't find a valid SubTable for Cmap." );
        }

        internal CMapSubTable GetSubTable( PlatformId platformId, ushort encodingId = 0 )
        {
            IEnumerable<CMapSubTable> subTables = this.SubTables.Where(
                ( subTable ) =>
                {
                    return subTable?.CMapSubTableRecord.PlatformId == platformId;
                } );

            // An encodingId of 0 means any encoding, so the first sub-table of that platform is
            // returned; null is returned when nothing matches, and null entries never match.
            if( encodingId != 0 )
            {
                return subTables.FirstOrDefault( ( subTable ) =>
                {
                    return subTable.CMapSubTableRecord.EncodingId == encodingId;
                } );
            }

            return subTables.FirstOrDefault();
        }
    }
}
