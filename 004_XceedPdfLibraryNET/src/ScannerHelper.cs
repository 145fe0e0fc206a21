/*
 * Classifies single bytes for the PDF scanner and names the byte values and keywords that callers
 * match against. Whitespace and delimiter membership come from two 256-entry bit tables indexed by
 * the byte itself, so every byte value has an answer. A regular byte is one that is in neither
 * table. ConsumeEndOfLineMarker moves a shared scan position past one line ending, and it treats a
 * carriage return followed by a line feed as a single marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  static class ScannerHelper
  {
    /// <summary>
    /// Byte values are ASCII codes, so Zero through Nine form the contiguous range '0' to '9',
    /// which IsDigit relies on.
    /// </summary>
    internal const byte Null = 0;
    internal const byte HorizontalTab = 9;
    internal const byte LineFeed = 10;
    internal const byte FormFeed = 12;
    internal const byte CarriageReturn = 13;
    internal const byte Space = 32;
    internal const byte NumberSign = 35;
    internal const byte Percent = 37;
    internal const byte OpeningParenthesis = 40;
    internal const byte ClosingParenthesis = 41;
    internal const byte Plus = 43;
    internal const byte Minus = 45;
    internal const byte Exp = 69;
    internal const byte LowerExp = 101;
    internal const byte Dot = 46;
    internal const byte Slash = 47;
    internal const byte Zero = 48;
    internal const byte One = 49;
    internal const byte Two = 50;
    internal const byte Three = 51;
    internal const byte Four = 52;
    internal const byte Five = 53;
    internal const byte Six = 54;
    internal const byte Seven = 55;
    internal const byte Eight = 56;
    internal const byte Nine = 57;
    internal const byte OpeningAngleBracket = 60;
    internal const byte ClosingAngleBracket = 62;
    internal const byte A = 65;
    internal const byte B = 66;
    internal const byte E = 69;
    internal const byte F = 70;
    internal const byte I = 73;
    internal const byte OpeningSquareBracket = 91;
    internal const byte BackSlash = 92;
    internal const byte ClosingSquareBracket = 93;
    internal const byte LowerA = 97;
    internal const byte LowerB = 98;
    internal const byte LowerF = 102;
    internal const byte LowerN = 110;
    internal const byte LowerR = 114;
    internal const byte LowerT = 116;
    internal const byte OpeningBrace = 123;
    internal const byte ClosingBrace = 125;
    internal const string ID = "ID";
    internal const string IsReference = "R";
    internal const string StartXRef = "startxref";
    internal const string Trailer = "trailer";
    internal const string XRef = "xref";
    internal const string FreeEntry = "f";
    internal const string InUseEntry = "n";
    internal const string StartObject = "obj";
    internal const string EndObject = "endobj";
    internal const string StartStream = "stream";
    internal const string EndStream = "endstream";
    internal const string TrueType = "TrueType";
    internal const string Type0 = "Type0";
    internal const string Type1 = "Type1";
    internal const string CIDFontType0 = "CIDFontType0";
    internal const string CIDFontType2 = "CIDFontType2";
    internal const string ButtonFormField = "Btn";
    internal const string TextFormField = "Tx";
    internal const string ChoiceField = "Ch";
    internal const string SignatureField = "Sig";

    /// <summary>
    /// Returns false and leaves the position unchanged when the current byte is neither CR nor LF.
    /// Otherwise it moves past that byte, and after a CR only, past one following LF. For example,
    /// "\r\n" at position 4 leaves the position at 6, while "\n\r" at position 4 moves it only to
    /// 5. The position must already be inside the array, but a CR as the last byte is handled
    /// without reading past the end.
    /// </summary>
    internal static bool ConsumeEndOfLineMarker( byte[] inputBytes, ref long inputBytesPosition )
    {
      if( inputBytes == null )
        throw new ArgumentNullException( "inputBytes" );
      if( inputBytes.Length == 0 )
        throw new ArgumentException( "inputBytes must not be empty.", "inputBytes" );
      if( inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length )
        throw new ArgumentOutOfRangeException( "inputBytesPosition", inputBytesPosition, "inputBytesPosition must be within the input bytes." );

      if( !ScannerHelper.IsEndOfLine( inputBytes[ inputBytesPosition ] ) )
        return false;

      bool hasCarriageReturn = ScannerHelper.IsCarriageReturn( inputBytes[ inputBytesPosition ] );
      ++inputBytesPosition;

      if( ( hasCarriageReturn ) && ( inputBytesPosition < inputBytes.Length ) && ( ScannerHelper.IsLineFeed( inputBytes[ inputBytesPosition ] ) ) )
        ++inputBytesPosition;

      return true;
    }

    /// <summary>
    /// Any byte value is a valid index because the table has 256 entries. NUL, tab, LF, form feed,
    /// CR and space are whitespace.
    /// </summary>
    internal static bool IsWhitespace( byte b )
    {
      return ScannerHelper.WhiteSpaceCharacters[ b ];
    }

    /// <summary>
    /// Every bit starts false, and only the six listed bytes are set.
    /// </summary>
    static readonly BitArray WhiteSpaceCharacters = new BitArray( sizeof( byte ) * 256, false )
    {
      [ ScannerHelper.Null ] = true,
      [ ScannerHelper.HorizontalTab ] = true,
      [ ScannerHelper.LineFeed ] = true,
      [ ScannerHelper.FormFeed ] = true,
      [ ScannerHelper.CarriageReturn ] = true,
      [ ScannerHelper.Space ] = true
    };

    internal static bool IsEndOfLine( byte b )
    {
      return ScannerHelper.IsLineFeed( b ) || ScannerHelper.IsCarriageReturn( b );
    }

    internal static bool IsLineFeed( byte b )
    {
      return b == ScannerHelper.LineFeed;
    }

    internal static bool IsCarriageReturn( byte b )
    {
      return b == ScannerHelper.CarriageReturn;
    }

    internal static bool IsDelimiter( byte b )
    {
      return ScannerHelper.DelimiterCharacters[ b ];
    }

    /// <summary>
    /// A regular byte can be part of a keyword, name or number run. For example, 'a', '#' and '+'
    /// are regular, while '/' (a delimiter) and space are not.
    /// </summary>
    internal static bool IsRegular( byte b )
    {
      return ( ( !ScannerHelper.IsWhitespace( b ) ) && ( !ScannerHelper.IsDelimiter( b ) ) );
    }

    static readonly BitArray DelimiterCharacters = new BitArray( sizeof( byte ) * 256, false )
    {
      [ ScannerHelper.Percent ] = true,
      [ ScannerHelper.OpeningParenthesis ] = true,
      [ ScannerHelper.ClosingParenthesis ] = true,
      [ ScannerHelper.Slash ] = true,
      [ ScannerHelper.OpeningAngleBracket ] = true,
      [ ScannerHelper.ClosingAngleBracket ] = true,
      [ ScannerHelper.OpeningSquareBracket ] = true,
      [ ScannerHelper.ClosingSquareBracket ] = true,
      [ ScannerHelper.OpeningBrace ] = true,
      [ ScannerHelper.ClosingBrace ] = true
    };

    /// <summary>
    /// True only for '0' to '9' and '.', so a sign byte on its own is not a number here.
    /// IsNumberOrNumberSign accepts a wider set.
    /// </summary>
    internal static bool IsNumber( byte b )
    {
      return ( ScannerHelper.IsDigit( b ) || b == ScannerHelper.Dot );
    }

    internal static bool IsNumberSign( byte b )
    {
      return ( ( b == ScannerHelper.Plus ) || ( b == ScannerHelper.Minus ) );
    }

    /// <summary>
    /// Accepts digits, '.', '+', '-' and the uppercase 'E' held in Exp.
    /// </summary>
    internal static bool IsNumberOrNumberSign( byte b )
    {
      return ( ( ScannerHelper.IsNumber( b ) ) || ( b == ScannerHelper.Plus ) || ( b == ScannerHelper.Minus ) || ( b == ScannerHelper.Exp ) );
    }

    internal static bool IsSpace( byte b )
    {
      return b == ScannerHelper.Space;
    }

    internal static bool IsClosingAngleBracket( byte b )
    {
      return b == ScannerHelper.ClosingAngleBracket;
    }

    /// <summary>
    /// Accepts '0' to '9', 'A' to 'F' and 'a' to 'f'. Other letters, such as 'G', are rejected.
    /// </summary>
    internal static bool IsHexadecimal( byte b )
    {
      return ( ( ScannerHelper.IsDigit( b ) ) || ( b >= ScannerHelper.A && b <= ScannerHelper.F ) || ( b >= ScannerHelper.LowerA && b <= ScannerHelper.LowerF ) );
    }

    /// <summary>
    /// Membership test against the four-entry set below. The result depends on NameToken's Equals
    /// and GetHashCode, which HashSet uses.
    /// </summary>
    internal static bool IsInheritableFormFieldDictEntry( NameToken entry )
    {
      return ScannerHelper.InheritableFormDictEntry.Contains( entry );
    }

    private static bool IsDigit( byte b )
    {
      return ( b >= ScannerHelper.Zero && b <= ScannerHelper.Nine );
    }

    static readonly HashSet<NameToken> InheritableFormDictEntry = new HashSet<NameToken>()
    {
      NameToken.FieldType,
      NameToken.FieldFlag,
      NameToken.Value,
      NameToken.DefaultValue,
    };
  }
}
