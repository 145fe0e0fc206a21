/*
 * Reads and writes a simple glyph, whose outline is given by its own contours. Init walks the
 * contour end points, the instructions, the flags (with their repeat counts) and the x and y
 * coordinates only to find where the glyph ends; the bytes after the header are kept as read and
 * written back unchanged after the header from Glyph.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class SimpleGlyph : Glyph
    {
        // Flags defined in the truetype font.
        private const byte X_SHORT_VECTOR = 0x02;
        private const byte Y_SHORT_VECTOR = 0x04;
        private const byte REPEAT_FLAG = 0x08;
        private const byte X_IS_SAME_OR_POSITIVE = 0x10;
        private const byte Y_IS_SAME_OR_POSITIVE = 0x20;

        // Size of the header written by Glyph.Write.
        private const uint HeaderLength = 10;

        private byte[] m_data;

        internal SimpleGlyph( short numberOfContours, short xMin, short yMin, short xMax, short yMax, uint startPosition )
            : base( numberOfContours, xMin, yMin, xMax, yMax, startPosition )
        {
        }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            uint dataStart = trueTypeFontBytes.Position;

            // The last contour end point gives the point count.
            int pointCount = 0;
            for( int i = 0; i < this.m_numberOfContours; i++ )
            {
                pointCount = trueTypeFontBytes.ReadUShort16() + 1;
            }

            ushort instructionLength = trueTypeFontBytes.ReadUShort16();
            trueTypeFontBytes.Seek( trueTypeFontBytes.Position + instructionLength );

            byte[] flags = new byte[ pointCount ];
            for( int i = 0; i < pointCount; i++ )
            {
                byte flag = trueTypeFontBytes.ReadByte();
                flags[ i ] = flag;

                if( ( flag & REPEAT_FLAG ) != 0 )
                {
                    int repeatCount = trueTypeFontBytes.ReadByte();
                    for( int j = 0; ( j < repeatCount ) && ( i + 1 < pointCount ); j++ )
                    {
                        flags[ ++i ] = flag;
                    }
                }
            }

            uint coordinatesLength = 0;
            foreach( byte flag in flags )
            {
                coordinatesLength += GetCoordinateLength( flag, X_SHORT_VECTOR, X_IS_SAME_OR_POSITIVE );
                coordinatesLength += GetCoordinateLength( flag, Y_SHORT_VECTOR, Y_IS_SAME_OR_POSITIVE );
            }

            uint dataEnd = trueTypeFontBytes.Position + coordinatesLength;

            trueTypeFontBytes.Seek( dataStart );
            m_data = trueTypeFontBytes.Read( ( int )( dataEnd - dataStart ) );

            this.DataLength = HeaderLength + ( uint )m_data.Length;
        }

        internal override void Write( Stream stream )
        {
            long sourcePosition = stream.Position;

            base.Write( stream );

            if( m_data != null )
                WriterHelper.WriteBytes( stream, m_data );

            WriterHelper.PadTo4( stream, ( stream.Position - sourcePosition ) );
        }

        /// <summary>
        /// A short coordinate takes one byte; a long one takes two, unless its "same" bit says it
        /// repeats the previous value and takes none.
        /// </summary>
        private static uint GetCoordinateLength( byte flag, byte shortVector, byte isSameOrPositive )
        {
            if( ( flag & shortVector ) != 0 )
                return 1;

            return ( ( flag & isSameOrPositive ) != 0 ) ? 0u : 2u;
        }
    }
}
