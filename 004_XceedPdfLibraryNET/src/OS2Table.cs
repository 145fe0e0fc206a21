/*
 * Holds the values of a font's OS/2 metrics table and writes them out in a fixed order. One
 * constructor takes every value; the other copies them from an existing table under a new table
 * record. Write checks the two fixed-size byte arrays before writing anything, then emits the
 * fields in table order, 78 bytes in all whatever Version holds, and records where the table
 * starts and how long it is.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class OS2Table : TrueTypeTable
    {
        //http://www.microsoft.com/typography/otspec/os2ver0.htm

        internal OS2Table( TrueTypeFontTableRecord os2TableRecord, ushort version, short xAvgCharWidth, ushort usWeightClass, ushort usWidthClass, short fsType, short ySubscriptXSize, short ySubscriptYSize, short ySubscriptXOffset, short ySubscriptYOffset, short ySuperscriptXSize, short ySuperscriptYSize, short ySuperscriptXOffset, short ySuperscriptYOffset, short yStrikeoutSize, short yStrikeoutPosition, short sFamilyClass, byte[] panose, uint ulUnicodeRange1, uint ulUnicodeRange2, uint ulUnicodeRange3, uint ulUnicodeRange4, byte[] achVendID, ushort fsSelection, ushort usFirstCharIndex, ushort usLastCharIndex, short sTypoAscender, short sTypoDescender, short sTypoLineGap, short usWinAscent, short usWinDescent )
            : base( os2TableRecord )
        {
            // No value is checked here; Panose and AchVendID may be null or the wrong length until
            // Write rejects them.
            this.Version = version;
            this.XAvgCharWidth = xAvgCharWidth;
            this.UsWeightClass = usWeightClass;
            this.UsWidthClass = usWidthClass;
            this.FsType = fsType;
            this.YSubscriptXSize = ySubscriptXSize;
            this.YSubscriptYSize = ySubscriptYSize;
            this.YSubscriptXOffset = ySubscriptXOffset;
            this.YSubscriptYOffset = ySubscriptYOffset;
            this.YSuperscriptXSize = ySuperscriptXSize;
            this.YSuperscriptYSize = ySuperscriptYSize;
            this.YSuperscriptXOffset = ySuperscriptXOffset;
            this.YSuperscriptYOffset = ySuperscriptYOffset;
            this.YStrikeoutSize = yStrikeoutSize;
            this.YStrikeoutPosition = yStrikeoutPosition;
            this.SFamilyClass = sFamilyClass;
            // The array reference is kept rather than copied, so later changes to the caller's
            // array show up in this table.
            this.Panose = panose;
            this.UlUnicodeRange1 = ulUnicodeRange1;
            this.UlUnicodeRange2 = ulUnicodeRange2;
            this.UlUnicodeRange3 = ulUnicodeRange3;
            this.UlUnicodeRange4 = ulUnicodeRange4;
            this.AchVendID = achVendID;
            this.FsSelection = fsSelection;
            this.UsFirstCharIndex = usFirstCharIndex;
            this.UsLastCharIndex = usLastCharIndex;
            this.STypoAscender = sTypoAscender;
            this.STypoDescender = sTypoDescender;
            this.STypoLineGap = sTypoLineGap;
            this.UsWinAscent = usWinAscent;
            this.UsWinDescent = usWinDescent;
        }

        /// <summary>
        /// Takes every value from os2Table, including its Panose and AchVendID array references, so
        /// both tables share those arrays. A null os2Table fails on the first member access.
        /// </summary>
        internal OS2Table( TrueTypeFontTableRecord os2TableRecord, OS2Table os2Table )
            : this( os2TableRecord, os2Table.Version, os2Table.XAvgCharWidth, os2Table.UsWeightClass, os2Table.UsWidthClass, os2Table.FsType, os2Table.YSubscriptXSize, os2Table.YSubscriptYSize, os2Table.YSubscriptXOffset, os2Table.YSubscriptYOffset, os2Table.YSuperscriptXSize, os2Table.YSuperscriptYSize, os2Table.YSuperscriptXOffset, os2Table.YSuperscriptYOffset, os2Table.YStrikeoutSize, os2Table.YStrikeoutPosition, os2Table.SFamilyClass, os2Table.Panose, os2Table.UlUnicodeRange1, os2Table.UlUnicodeRange2, os2Table.UlUnicodeRange3, os2Table.UlUnicodeRange4, os2Table.AchVendID, os2Table.FsSelection, os2Table.UsFirstCharIndex, os2Table.UsLastCharIndex, os2Table.STypoAscender, os2Table.STypoDescender, os2Table.STypoLineGap, os2Table.UsWinAscent, os2Table.UsWinDescent )
        {
        }

        /// <summary>
        /// Must hold exactly 4 bytes when Write runs.
        /// </summary>
        internal byte[] AchVendID
        {
            get;
        }

        internal ushort FsSelection
        {
            get;
        }

        /// <summary>
        /// Kept signed but written as the same 16 bits unsigned, so -1 becomes 0xFFFF.
        /// </summary>
        internal short FsType
        {
            get;
        }

        /// <summary>
        /// Must hold exactly 10 bytes when Write runs.
        /// </summary>
        internal byte[] Panose
        {
            get;
        }

        internal short SFamilyClass
        {
            get;
        }

        internal short STypoAscender
        {
            get;
        }

        internal short STypoDescender
        {
            get;
        }

        internal short STypoLineGap
        {
            get;
        }

        internal uint UlUnicodeRange1
        {
            get;
        }

        internal uint UlUnicodeRange2
        {
            get;
        }

        internal uint UlUnicodeRange3
        {
            get;
        }

        internal uint UlUnicodeRange4
        {
            get;
        }

        internal ushort UsFirstCharIndex
        {
            get;
        }

        internal ushort UsLastCharIndex
        {
            get;
        }

        internal ushort UsWeightClass
        {
            get;
        }

        internal ushort UsWidthClass
        {
            get;
        }

        /// <summary>
        /// This value and UsWinDescent are kept signed but written unsigned. A value of -1 is
        /// written as 0xFFFF, and only 0 to 32767 keep their meaning for an unsigned reader.
        /// </summary>
        internal short UsWinAscent
        {
            get;
        }

        internal short UsWinDescent
        {
            get;
        }

        /// <summary>
        /// Written as is; it does not change which fields Write emits.
        /// </summary>
        internal ushort Version
        {
            get;
        }

        internal short XAvgCharWidth
        {
            get;
        }

        internal short YStrikeoutPosition
        {
            get;
        }

        internal short YStrikeoutSize
        {
            get;
        }

        internal short YSubscriptXOffset
        {
            get;
        }

        internal short YSubscriptYOffset
        {
            get;
        }

        internal short YSubscriptXSize
        {
            get;
        }

        internal short YSubscriptYSize
        {
            get;
        }

        internal short YSuperscriptXSize
        {
            get;
        }

        internal short YSuperscriptYSize
        {
            get;
        }

        internal short YSuperscriptXOffset
        {
            get;
        }

        internal short YSuperscriptYOffset
        {
            get;
        }

        internal override void Write( Stream stream )
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            // Both array checks come before any write, so a rejected table leaves the stream
            // untouched.
            if( this.Panose == null || this.Panose.Length != 10 )
                throw new InvalidDataException( "Panose must be exactly 10 bytes." );

            if( AchVendID == null || AchVendID.Length != 4 )
                throw new InvalidDataException( "achVendID must be exactly 4 bytes." );

            long sourcePosition = stream.Position;

            // The order of the writes below is the table's field order, so moving any one of them
            // shifts every later field.
            WriterHelper.WriteUShort16( stream, Version );
            WriterHelper.WriteShort16( stream, XAvgCharWidth );
            WriterHelper.WriteUShort16( stream, UsWeightClass );
            WriterHelper.WriteUShort16( stream, UsWidthClass );
            WriterHelper.WriteUShort16( stream, ( ushort )FsType );
            WriterHelper.WriteShort16( stream, YSubscriptXSize );
            WriterHelper.WriteShort16( stream, YSubscriptYSize );
            WriterHelper.WriteShort16( stream, YSubscriptXOffset );
            WriterHelper.WriteShort16( stream, YSubscriptYOffset );
            WriterHelper.WriteShort16( stream, YSuperscriptXSize );
            WriterHelper.WriteShort16( stream, YSuperscriptYSize );
            WriterHelper.WriteShort16( stream, YSuperscriptXOffset );
            WriterHelper.WriteShort16( stream, YSuperscriptYOffset );
            WriterHelper.WriteShort16( stream, YStrikeoutSize );
            WriterHelper.WriteShort16( stream, YStrikeoutPosition );
            WriterHelper.WriteShort16( stream, SFamilyClass );

            // The 10 Panose bytes sit between the family class and the four Unicode range words.
            WriterHelper.WriteBytes( stream, Panose );

            // Each Unicode range is a 32-bit word, 16 bytes for the four.
            WriterHelper.WriteUInt32( stream, UlUnicodeRange1 );
            WriterHelper.WriteUInt32( stream, UlUnicodeRange2 );
            WriterHelper.WriteUInt32( stream, UlUnicodeRange3 );
            WriterHelper.WriteUInt32( stream, UlUnicodeRange4 );

            // The 4 vendor ID bytes follow the Unicode ranges.
            WriterHelper.WriteBytes( stream, AchVendID );

            WriterHelper.WriteUShort16( stream, FsSelection );
            WriterHelper.WriteUShort16( stream, UsFirstCharIndex );
            WriterHelper.WriteUShort16( stream, UsLastCharIndex );
            WriterHelper.WriteShort16( stream, STypoAscender );
            WriterHelper.WriteShort16( stream, STypoDescender );
            WriterHelper.WriteShort16( stream, STypoLineGap );
            WriterHelper.WriteUShort16( stream, ( ushort )UsWinAscent );
            WriterHelper.WriteUShort16( stream, ( ushort )UsWinDescent );

            // Start and length are recorded only after the last field, so a write that throws
            // leaves them unchanged.
            this.OutputStartOffset = ( uint )sourcePosition;
            this.OutputLength = ( uint )( stream.Position - sourcePosition );
        }
    }
}
