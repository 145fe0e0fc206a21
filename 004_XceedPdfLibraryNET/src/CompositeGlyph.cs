/*
 * Reads and writes a composite glyph, whose outline is built from other glyphs, each placed with
 * two arguments and an optional 2x2 transform. Init decodes component records after the glyph
 * header until a record's flags stop asking for more, then reads optional instructions. Write
 * rebuilds every flag word from the component's properties instead of keeping the read flags, and
 * picks the argument width and transform form from the stored values. It writes each component's
 * OutputGlyphIndex, and transform entries travel as signed 2.14 fixed-point numbers.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class CompositeGlyph : Glyph
    {
        // Flags defined in the truetype font.
        private const ushort ARG_1_AND_2_ARE_WORDS = 0x0001;
        private const ushort ARGS_ARE_XY_VALUES = 0x0002;
        private const ushort ROUND_XY_TO_GRID = 0x0004;
        private const ushort WE_HAVE_A_SCALE = 0x0008;
        private const ushort MORE_COMPONENTS = 0x0020;
        private const ushort WE_HAVE_AN_X_AND_Y_SCALE = 0x0040;
        private const ushort WE_HAVE_A_TWO_BY_TWO = 0x0080;
        private const ushort WE_HAVE_INSTRUCTIONS = 0x0100;
        private const ushort USE_MY_METRICS = 0x0200;
        private const ushort OVERLAP_COMPOUND = 0x0400;
        private const ushort SCALED_COMPONENT_OFFSET = 0x0800;
        private const ushort UNSCALED_COMPONENT_OFFSET = 0x1000;

        internal CompositeGlyph( short numberOfContours, short xMin, short yMin, short xMax, short yMax, uint startPosition )
            : base( numberOfContours, xMin, yMin, xMax, yMax, startPosition )
        {
            // The capacity is only a starting size; Init adds as many components as the records
            // describe.
            this.Components = new List<GlyphComponent>( 2 );
        }

        internal List<GlyphComponent> Components
        {
            get;
            private set;
        }

        internal byte[] Instructions
        {
            get;
            private set;
        }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
            if( trueTypeFontBytes == null )
                throw new ArgumentNullException( "trueTypeFontBytes" );

            bool moreComponents = false;

            ushort flags;

            // A composite glyph always has at least one component, so the first record is read
            // before the flag is tested.
            do
            {
                flags = trueTypeFontBytes.ReadUShort16();

                // The component's source glyph index follows its flags word.
                GlyphComponent glyphComponent = new GlyphComponent( trueTypeFontBytes.ReadUShort16() );
                glyphComponent.ArgsAreXYValues = ( ( flags & ARGS_ARE_XY_VALUES ) != 0 );
                glyphComponent.RoundXYToGrid = ( ( flags & ROUND_XY_TO_GRID ) != 0 );
                glyphComponent.UseMyMetrics = ( ( flags & USE_MY_METRICS ) != 0 );
                glyphComponent.OverlapCompound = ( ( flags & OVERLAP_COMPOUND ) != 0 );
                glyphComponent.ScaledOffset = ( ( flags & SCALED_COMPONENT_OFFSET ) != 0 );
                glyphComponent.UnscaledOffset = ( ( flags & UNSCALED_COMPONENT_OFFSET ) != 0 );

                // If ARG_1_AND_2_ARE_WORDS is set words are used, otherwise bytes are used.
                if( ( flags & ARG_1_AND_2_ARE_WORDS ) != 0 )
                {
                    glyphComponent.Arg1 = trueTypeFontBytes.ReadShort16();
                    glyphComponent.Arg2 = trueTypeFontBytes.ReadShort16();
                }
                else
                {
                    // Byte arguments are widened into the same short properties used for word
                    // arguments.
                    glyphComponent.Arg1 = trueTypeFontBytes.ReadByte();
                    glyphComponent.Arg2 = trueTypeFontBytes.ReadByte();
                }

                // Note: See 16.1 - Transformation Options.
                //http://developer.apple.com/fonts/TTRefMan/RM06/Chap6glyf.html
                // WE_HAVE_A_SCALE, x and y scales are same
                if( ( flags & WE_HAVE_A_SCALE ) != 0 )
                {
                    // The transform flags are tested in this order, so at most one form is read:
                    // one shared scale, separate x and y scales, or the full 2x2 matrix. With none
                    // set, the component keeps the identity matrix from its constructor.
                    glyphComponent.M00 = glyphComponent.M11 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                }
                // WE_HAVE_AN_X_AND_Y_SCALE, x and y scales are different
                else if( ( flags & WE_HAVE_AN_X_AND_Y_SCALE ) != 0 )
                {
                    glyphComponent.M00 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                    glyphComponent.M11 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                }
                // WE_HAVE_A_TWO_BY_TWO
                else if( ( flags & WE_HAVE_A_TWO_BY_TWO ) != 0 )
                {
                    glyphComponent.M00 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                    glyphComponent.M01 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                    glyphComponent.M10 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                    glyphComponent.M11 = F2Dot14ToFloat( trueTypeFontBytes.ReadShort16() );
                }

                this.Components.Add( glyphComponent );

                moreComponents = ( ( flags & MORE_COMPONENTS ) != 0 );

            } while( moreComponents );

            // flags still holds the last component's word, and that is the one whose instruction
            // bit is checked.
            if( ( flags & WE_HAVE_INSTRUCTIONS ) != 0 )
            {
                ushort numInstructions = trueTypeFontBytes.ReadUShort16();
                this.Instructions = trueTypeFontBytes.Read( numInstructions );
            }

            this.DataLength = trueTypeFontBytes.Position - this.m_startPosition - 1;

            trueTypeFontBytes.Seek( this.m_startPosition + this.DataLength );
        }

        internal override void Write( Stream stream )
        {
            long sourcePosition = stream.Position;

            // The 10-byte header from Glyph comes first.
            base.Write( stream );

            for( int i = 0; i < this.Components.Count; i++ )
            {
                GlyphComponent currentElement = this.Components[ i ];

                // Flags are rebuilt from the component's properties and from the values checked
                // below.
                ushort flags = 0;

                if( currentElement.ArgsAreXYValues )
                    flags |= ARGS_ARE_XY_VALUES;

                if( currentElement.RoundXYToGrid )
                    flags |= ROUND_XY_TO_GRID;

                if( currentElement.UseMyMetrics )
                    flags |= USE_MY_METRICS;

                if( currentElement.OverlapCompound )
                    flags |= OVERLAP_COMPOUND;

                if( currentElement.ScaledOffset )
                    flags |= SCALED_COMPONENT_OFFSET;

                if( currentElement.UnscaledOffset )
                    flags |= UNSCALED_COMPONENT_OFFSET;

                // Note: See 16.1 - Transformation Options.
                // http://developer.apple.com/fonts/TTRefMan/RM06/Chap6glyf.html

                // If M01 or M10 isn't 0 we must use the WE_HAVE_A_TWO_BY_TWO flags.
                bool x01Isntzero = Math.Abs( currentElement.M01 ) > 0.0f;
                // Despite their names, these two checks are true whenever M00 or M11 differs from
                // 1 in either direction.
                bool x10Isntzero = Math.Abs( currentElement.M10 ) > 0.0f;
                bool x00IsGreaterThan1 = Math.Abs( currentElement.M00 - 1.0f ) > 0.0f;
                bool x11IsGreaterThan1 = Math.Abs( currentElement.M11 - 1.0f ) > 0.0f;
                // Any off-diagonal entry forces the full matrix. Otherwise, if only M00 differs
                // from 1, the shared scale is chosen only when M11 and M00 agree within 0.000001,
                // and separate scales otherwise. If M11 differs, or both do, separate scales are
                // written. So M00 = M11 = 0.5 is written as two 2-byte scales, and M00 = M11 = 1
                // writes no transform at all.
                if( x01Isntzero || x10Isntzero )
                {
                    flags |= WE_HAVE_A_TWO_BY_TWO;
                }
                else
                {
                    // If x00 or x11 is greater than 1.
                    if( x00IsGreaterThan1 && !x11IsGreaterThan1 )
                    {
                        if( Math.Abs( currentElement.M11 - currentElement.M00 ) < 0.000001 ) //epsilon
                        {
                            flags |= WE_HAVE_A_SCALE;
                        }
                        else
                        {
                            flags |= WE_HAVE_AN_X_AND_Y_SCALE;
                        }
                    }
                    else if( x00IsGreaterThan1 | x11IsGreaterThan1 )
                    {
                        flags |= WE_HAVE_AN_X_AND_Y_SCALE;
                    }
                }

                // If there's more components.
                if( i < this.Components.Count - 1 )
                    flags |= MORE_COMPONENTS;
                else if( ( this.Instructions != null ) && ( this.Instructions.Length > 0 ) )
                    flags |= WE_HAVE_INSTRUCTIONS;

                // If the value are bigger than byte, ARG_1_AND_2_ARE_WORDS flags is mandatory to parse the glyphComponent correctly.
                if( ( currentElement.Arg1 < sbyte.MinValue || currentElement.Arg1 > sbyte.MaxValue || currentElement.Arg2 < sbyte.MinValue || currentElement.Arg2 > sbyte.MaxValue ) )
                    flags |= ARG_1_AND_2_ARE_WORDS;

                // By now the word flag is set if either argument lies outside -128 to 127. Arg1 =
                // 200 with Arg2 = 0 writes both as 16-bit values, while 5 and -3 are written as
                // single bytes holding their low 8 bits.
                WriterHelper.WriteUShort16( stream, flags );
                // The output index is written, not the GlyphIndex read from the font; if the
                // caller never assigns it, 0 is written.
                WriterHelper.WriteUShort16( stream, currentElement.OutputGlyphIndex );

                if( ( flags & ARG_1_AND_2_ARE_WORDS ) != 0 )
                {
                    WriterHelper.WriteShort16( stream, currentElement.Arg1 );
                    WriterHelper.WriteShort16( stream, currentElement.Arg2 );
                }
                else
                {
                    stream.WriteByte( ( byte )( currentElement.Arg1 & 0xFF ) );
                    stream.WriteByte( ( byte )( currentElement.Arg2 & 0xFF ) );
                }

                // The same flag order as in Init decides how many 2.14 values follow, so the bytes
                // read back match what was written.
                if( ( flags & WE_HAVE_A_SCALE ) != 0 )
                {
                    WriteF2Dot14( stream, currentElement.M00 );
                }
                else if( ( flags & WE_HAVE_AN_X_AND_Y_SCALE ) != 0 )
                {
                    WriteF2Dot14( stream, currentElement.M00 );
                    WriteF2Dot14( stream, currentElement.M11 );
                }
                else if( ( flags & WE_HAVE_A_TWO_BY_TWO ) != 0 )
                {
                    WriteF2Dot14( stream, currentElement.M00 );
                    WriteF2Dot14( stream, currentElement.M01 );
                    WriteF2Dot14( stream, currentElement.M10 );
                    WriteF2Dot14( stream, currentElement.M11 );
                }
            }

            // The instruction count and bytes follow the last component only when there are
            // instructions.
            if( ( this.Instructions != null ) && ( this.Instructions.Length > 0 ) )
            {
                WriterHelper.WriteUShort16( stream, ( ushort )this.Instructions.Length );
                WriterHelper.WriteBytes( stream, this.Instructions );
            }

            // Padding is computed from the number of bytes this glyph has written, header
            // included.
            WriterHelper.PadTo4( stream, ( stream.Position - sourcePosition ) );
        }

        /// <summary>
        /// In 2.14 fixed point the short is divided by 2^14, so 16384 gives 1.0, -8192 gives -0.5
        /// and -32768 gives -2.0.
        /// </summary>
        private static float F2Dot14ToFloat( short v )
        {
            return ( ( float )v ) / 16384.0f;
        }

        private static void WriteF2Dot14( Stream stream, float value )
        {
            // The value is clamped to what a signed 2.14 can hold, then scaled and rounded: 0.5
            // becomes 8192 and 1.9999 becomes 32766. Larger values are clamped first, so 3.0 also
            // writes 32766.
            int f2Dot14Value = ( int )Math.Round( MathUtils.Clamp( value, -2, 1.9999f ) * 16384 );
            WriterHelper.WriteShort16( stream, ( short )f2Dot14Value );
        }
    }
}
