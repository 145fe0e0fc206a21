/*
 * Writes the table of glyph offsets in either the short or the long layout chosen by Format, and
 * records the table's start and length.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class IndexToLocationTable : TrueTypeTable
    {
        internal IndexToLocationTable( TrueTypeFontTableRecord locaTableRecord, IndexToLocationFormat format, uint[] offsets )
            : base( locaTableRecord )
        {
            if( offsets == null )
                throw new ArgumentNullException( "offsets" );

            Format = format;
            Offsets = offsets;
        }

        internal IndexToLocationFormat Format
        {
            get;
            private set;
        }

        internal uint[] Offsets
        {
            get;
            private set;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            long sourcePosition = stream.Position;

            foreach( uint offset in this.Offsets )
            {
                switch( this.Format )
                {
                    case IndexToLocationFormat.Short:
                    // The short layout stores half the offset, so 1000 is written as 500. An odd
                    // offset loses its low bit, and offsets above 131071 do not fit in 16 bits.
                    WriterHelper.WriteUShort16( stream, ( ushort )( offset / 2 ) );
                    break;

                    case IndexToLocationFormat.Long:
                    WriterHelper.WriteUInt32( stream, offset );
                    break;

                    default:
                    // An unknown format throws only on the first offset, so an empty offset array
                    // writes nothing and never throws.
                    throw new InvalidOperationException( "Unknown Format for IndexToLocation Table." );
                }
            }

            this.OutputStartOffset = ( uint )sourcePosition;
            this.OutputLength = ( uint )( stream.Position - sourcePosition );
        }
    }
}
