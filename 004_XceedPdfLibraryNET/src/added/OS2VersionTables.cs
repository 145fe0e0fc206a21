/*
 * The later versions of the OS/2 metrics table. Each version adds its fields after those of the
 * previous one: version 1 the code page ranges, versions 2 to 4 the x-height, cap height, default
 * and break characters and max context, version 5 the optical point sizes. Write emits the
 * previous version's fields, then the new ones, and widens the recorded length.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    // OS/2 table version 1.
    internal class OS2_V1Table : OS2Table
    {
        /// <summary>
        /// Takes all the fields that OS2Table takes, plus the two code page range words of version
        /// 1. The version argument is stored as given; the class chosen decides which fields Write
        /// emits.
        /// </summary>
        internal OS2_V1Table( TrueTypeFontTableRecord os2TableRecord, ushort version, short xAvgCharWidth, ushort usWeightClass, ushort usWidthClass, short fsType, short ySubscriptXSize, short ySubscriptYSize, short ySubscriptXOffset, short ySubscriptYOffset, short ySuperscriptXSize, short ySuperscriptYSize, short ySuperscriptXOffset, short ySuperscriptYOffset, short yStrikeoutSize, short yStrikeoutPosition, short sFamilyClass, byte[] panose, uint ulUnicodeRange1, uint ulUnicodeRange2, uint ulUnicodeRange3, uint ulUnicodeRange4, byte[] achVendID, ushort fsSelection, ushort usFirstCharIndex, ushort usLastCharIndex, short sTypoAscender, short sTypoDescender, short sTypoLineGap, short usWinAscent, short usWinDescent, uint ulCodePageRange1, uint ulCodePageRange2 )
            : base( os2TableRecord, version, xAvgCharWidth, usWeightClass, usWidthClass, fsType, ySubscriptXSize, ySubscriptYSize, ySubscriptXOffset, ySubscriptYOffset, ySuperscriptXSize, ySuperscriptYSize, ySuperscriptXOffset, ySuperscriptYOffset, yStrikeoutSize, yStrikeoutPosition, sFamilyClass, panose, ulUnicodeRange1, ulUnicodeRange2, ulUnicodeRange3, ulUnicodeRange4, achVendID, fsSelection, usFirstCharIndex, usLastCharIndex, sTypoAscender, sTypoDescender, sTypoLineGap, usWinAscent, usWinDescent )
        {
            this.UlCodePageRange1 = ulCodePageRange1;
            this.UlCodePageRange2 = ulCodePageRange2;
        }

        /// <summary>
        /// Carries the values of an existing version 1 table over to another table record by
        /// reading each property and passing it to the full constructor, so a new field must be
        /// added to both constructors.
        /// </summary>
        internal OS2_V1Table( TrueTypeFontTableRecord os2TableRecord, OS2_V1Table os2Table )
            : this( os2TableRecord, os2Table.Version, os2Table.XAvgCharWidth, os2Table.UsWeightClass, os2Table.UsWidthClass, os2Table.FsType, os2Table.YSubscriptXSize, os2Table.YSubscriptYSize, os2Table.YSubscriptXOffset, os2Table.YSubscriptYOffset, os2Table.YSuperscriptXSize, os2Table.YSuperscriptYSize, os2Table.YSuperscriptXOffset, os2Table.YSuperscriptYOffset, os2Table.YStrikeoutSize, os2Table.YStrikeoutPosition, os2Table.SFamilyClass, os2Table.Panose, os2Table.UlUnicodeRange1, os2Table.UlUnicodeRange2, os2Table.UlUnicodeRange3, os2Table.UlUnicodeRange4, os2Table.AchVendID, os2Table.FsSelection, os2Table.UsFirstCharIndex, os2Table.UsLastCharIndex, os2Table.STypoAscender, os2Table.STypoDescender, os2Table.STypoLineGap, os2Table.UsWinAscent, os2Table.UsWinDescent, os2Table.UlCodePageRange1, os2Table.UlCodePageRange2 )
        {
        }

        /// <summary>
        /// Bits 0 to 31 of the code page range field, written right after the fields of OS2Table.
        /// </summary>
        internal uint UlCodePageRange1
        {
            get;
        }

        /// <summary>
        /// Bits 32 to 63 of the same field, written right after UlCodePageRange1.
        /// </summary>
        internal uint UlCodePageRange2
        {
            get;
        }

        /// <summary>
        /// base.Write must run first so the earlier fields come first; the two 4-byte ranges then
        /// add 8 bytes to the table.
        /// </summary>
        internal override void Write( Stream stream )
        {
            base.Write( stream );

            WriterHelper.WriteUInt32( stream, UlCodePageRange1 );
            WriterHelper.WriteUInt32( stream, UlCodePageRange2 );

            // Measured from OutputStartOffset to the stream's current position, which replaces the
            // length the base Write set; OS2_V2Table and OS2_V5Table recompute it again after
            // their own fields.
            this.OutputLength = ( uint )( stream.Position - this.OutputStartOffset );
        }
    }

    // OS/2 table version 2 to 4.
    internal class OS2_V2Table : OS2_V1Table
    {
        /// <summary>
        /// One class serves versions 2, 3 and 4, which share the same field layout. It adds five
        /// fields to the version 1 arguments, and the version number passed in tells them apart.
        /// </summary>
        internal OS2_V2Table( TrueTypeFontTableRecord os2TableRecord, ushort version, short xAvgCharWidth, ushort usWeightClass, ushort usWidthClass, short fsType, short ySubscriptXSize, short ySubscriptYSize, short ySubscriptXOffset, short ySubscriptYOffset, short ySuperscriptXSize, short ySuperscriptYSize, short ySuperscriptXOffset, short ySuperscriptYOffset, short yStrikeoutSize, short yStrikeoutPosition, short sFamilyClass, byte[] panose, uint ulUnicodeRange1, uint ulUnicodeRange2, uint ulUnicodeRange3, uint ulUnicodeRange4, byte[] achVendID, ushort fsSelection, ushort usFirstCharIndex, ushort usLastCharIndex, short sTypoAscender, short sTypoDescender, short sTypoLineGap, short usWinAscent, short usWinDescent, uint ulCodePageRange1, uint ulCodePageRange2, short sxHeight, short sCapHeight, ushort usDefaultChar, ushort usBreakChar, ushort usMaxContext )
            : base( os2TableRecord, version, xAvgCharWidth, usWeightClass, usWidthClass, fsType, ySubscriptXSize, ySubscriptYSize, ySubscriptXOffset, ySubscriptYOffset, ySuperscriptXSize, ySuperscriptYSize, ySuperscriptXOffset, ySuperscriptYOffset, yStrikeoutSize, yStrikeoutPosition, sFamilyClass, panose, ulUnicodeRange1, ulUnicodeRange2, ulUnicodeRange3, ulUnicodeRange4, achVendID, fsSelection, usFirstCharIndex, usLastCharIndex, sTypoAscender, sTypoDescender, sTypoLineGap, usWinAscent, usWinDescent, ulCodePageRange1, ulCodePageRange2 )
        {
            this.SxHeight = sxHeight;
            this.SCapHeight = sCapHeight;
            this.UsDefaultChar = usDefaultChar;
            this.UsBreakChar = usBreakChar;
            this.UsMaxContext = usMaxContext;
        }

        /// <summary>
        /// Same copy as for version 1, onto another table record, with the five added values also
        /// read from os2Table.
        /// </summary>
        internal OS2_V2Table( TrueTypeFontTableRecord os2TableRecord, OS2_V2Table os2Table )
            : this( os2TableRecord, os2Table.Version, os2Table.XAvgCharWidth, os2Table.UsWeightClass, os2Table.UsWidthClass, os2Table.FsType, os2Table.YSubscriptXSize, os2Table.YSubscriptYSize, os2Table.YSubscriptXOffset, os2Table.YSubscriptYOffset, os2Table.YSuperscriptXSize, os2Table.YSuperscriptYSize, os2Table.YSuperscriptXOffset, os2Table.YSuperscriptYOffset, os2Table.YStrikeoutSize, os2Table.YStrikeoutPosition, os2Table.SFamilyClass, os2Table.Panose, os2Table.UlUnicodeRange1, os2Table.UlUnicodeRange2, os2Table.UlUnicodeRange3, os2Table.UlUnicodeRange4, os2Table.AchVendID, os2Table.FsSelection, os2Table.UsFirstCharIndex, os2Table.UsLastCharIndex, os2Table.STypoAscender, os2Table.STypoDescender, os2Table.STypoLineGap, os2Table.UsWinAscent, os2Table.UsWinDescent, os2Table.UlCodePageRange1, os2Table.UlCodePageRange2, os2Table.SxHeight, os2Table.SCapHeight, os2Table.UsDefaultChar, os2Table.UsBreakChar, os2Table.UsMaxContext )
        {
        }

        /// <summary>
        /// Height of lowercase x in font units, signed.
        /// </summary>
        internal short SxHeight
        {
            get;
        }

        /// <summary>
        /// Height of capital letters in font units, signed.
        /// </summary>
        internal short SCapHeight
        {
            get;
        }

        /// <summary>
        /// Character shown when text asks for one the font lacks.
        /// </summary>
        internal ushort UsDefaultChar
        {
            get;
        }

        /// <summary>
        /// Character treated as the word break.
        /// </summary>
        internal ushort UsBreakChar
        {
            get;
        }

        /// <summary>
        /// Largest number of characters that any layout feature uses as context.
        /// </summary>
        internal ushort UsMaxContext
        {
            get;
        }

        /// <summary>
        /// After the version 1 fields come two signed and three unsigned 16-bit values, 10 bytes,
        /// so this class writes 18 bytes beyond the OS2Table fields.
        /// </summary>
        internal override void Write( Stream stream )
        {
            base.Write( stream );

            WriterHelper.WriteShort16( stream, SxHeight );
            WriterHelper.WriteShort16( stream, SCapHeight );
            WriterHelper.WriteUShort16( stream, UsDefaultChar );
            WriterHelper.WriteUShort16( stream, UsBreakChar );
            WriterHelper.WriteUShort16( stream, UsMaxContext );

            // Recomputed after the five new fields so that it covers them, replacing the version 1
            // length.
            this.OutputLength = ( uint )( stream.Position - this.OutputStartOffset );
        }
    }

    // OS/2 table version 5.
    internal class OS2_V5Table : OS2_V2Table
    {
        /// <summary>
        /// Adds the optical point size range to the version 2 arguments; the other fields pass
        /// through unchanged.
        /// </summary>
        internal OS2_V5Table( TrueTypeFontTableRecord os2TableRecord, ushort version, short xAvgCharWidth, ushort usWeightClass, ushort usWidthClass, short fsType, short ySubscriptXSize, short ySubscriptYSize, short ySubscriptXOffset, short ySubscriptYOffset, short ySuperscriptXSize, short ySuperscriptYSize, short ySuperscriptXOffset, short ySuperscriptYOffset, short yStrikeoutSize, short yStrikeoutPosition, short sFamilyClass, byte[] panose, uint ulUnicodeRange1, uint ulUnicodeRange2, uint ulUnicodeRange3, uint ulUnicodeRange4, byte[] achVendID, ushort fsSelection, ushort usFirstCharIndex, ushort usLastCharIndex, short sTypoAscender, short sTypoDescender, short sTypoLineGap, short usWinAscent, short usWinDescent, uint ulCodePageRange1, uint ulCodePageRange2, short sxHeight, short sCapHeight, ushort usDefaultChar, ushort usBreakChar, ushort usMaxContext, ushort usLowerOpticalPointSize, ushort usUpperOpticalPointSize )
            : base( os2TableRecord, version, xAvgCharWidth, usWeightClass, usWidthClass, fsType, ySubscriptXSize, ySubscriptYSize, ySubscriptXOffset, ySubscriptYOffset, ySuperscriptXSize, ySuperscriptYSize, ySuperscriptXOffset, ySuperscriptYOffset, yStrikeoutSize, yStrikeoutPosition, sFamilyClass, panose, ulUnicodeRange1, ulUnicodeRange2, ulUnicodeRange3, ulUnicodeRange4, achVendID, fsSelection, usFirstCharIndex, usLastCharIndex, sTypoAscender, sTypoDescender, sTypoLineGap, usWinAscent, usWinDescent, ulCodePageRange1, ulCodePageRange2, sxHeight, sCapHeight, usDefaultChar, usBreakChar, usMaxContext )
        {
            this.UsLowerOpticalPointSize = usLowerOpticalPointSize;
            this.UsUpperOpticalPointSize = usUpperOpticalPointSize;
        }

        /// <summary>
        /// Copies a version 5 table onto another table record, with both optical sizes taken from
        /// os2Table as well.
        /// </summary>
        internal OS2_V5Table( TrueTypeFontTableRecord os2TableRecord, OS2_V5Table os2Table )
            : this( os2TableRecord, os2Table.Version, os2Table.XAvgCharWidth, os2Table.UsWeightClass, os2Table.UsWidthClass, os2Table.FsType, os2Table.YSubscriptXSize, os2Table.YSubscriptYSize, os2Table.YSubscriptXOffset, os2Table.YSubscriptYOffset, os2Table.YSuperscriptXSize, os2Table.YSuperscriptYSize, os2Table.YSuperscriptXOffset, os2Table.YSuperscriptYOffset, os2Table.YStrikeoutSize, os2Table.YStrikeoutPosition, os2Table.SFamilyClass, os2Table.Panose, os2Table.UlUnicodeRange1, os2Table.UlUnicodeRange2, os2Table.UlUnicodeRange3, os2Table.UlUnicodeRange4, os2Table.AchVendID, os2Table.FsSelection, os2Table.UsFirstCharIndex, os2Table.UsLastCharIndex, os2Table.STypoAscender, os2Table.STypoDescender, os2Table.STypoLineGap, os2Table.UsWinAscent, os2Table.UsWinDescent, os2Table.UlCodePageRange1, os2Table.UlCodePageRange2, os2Table.SxHeight, os2Table.SCapHeight, os2Table.UsDefaultChar, os2Table.UsBreakChar, os2Table.UsMaxContext, os2Table.UsLowerOpticalPointSize, os2Table.UsUpperOpticalPointSize )
        {
        }

        /// <summary>
        /// Lower end of the point size range the font is designed for, in twentieths of a point.
        /// </summary>
        internal ushort UsLowerOpticalPointSize
        {
            get;
        }

        /// <summary>
        /// Upper end of that range, in the same unit.
        /// </summary>
        internal ushort UsUpperOpticalPointSize
        {
            get;
        }

        /// <summary>
        /// Adds 4 bytes after the version 2 to 4 fields, 22 bytes beyond the OS2Table fields in
        /// all; because base.Write runs first, the fields come out in version order.
        /// </summary>
        internal override void Write( Stream stream )
        {
            base.Write( stream );

            WriterHelper.WriteUShort16( stream, UsLowerOpticalPointSize );
            WriterHelper.WriteUShort16( stream, UsUpperOpticalPointSize );

            // Recomputed last, so the recorded length spans every field from version 0 to version
            // 5.
            this.OutputLength = ( uint )( stream.Position - this.OutputStartOffset );
        }
    }

}
