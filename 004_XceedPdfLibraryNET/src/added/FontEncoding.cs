/*
 * Font encodings: code -> glyph name -> Unicode. The standard tables (PDF 32000-1, Annex D) are
 * kept as strings in Differences-array syntax: a number sets the current code, each name takes it
 * and advances it, "-" skips a code.
 */
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal abstract class FontEncoding
  {
    /// <summary>
    /// Names for codes 32 to 126 in order, so a table string that starts with this gets space at 32
    /// and asciitilde at 126 before its own entries are read; a later entry for the same code
    /// replaces the one set here.
    /// </summary>
    private const string Ascii = "32 space exclam quotedbl numbersign dollar percent ampersand quotesingle parenleft parenright asterisk plus comma hyphen period slash zero one two three four five six seven eight nine colon semicolon less equal greater question at A B C D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright asciicircum underscore grave a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft bar braceright asciitilde";
    // Unicode of cp1252 codes 128..159 (0 = unused).
    private const string WinHigh = "\u20AC\0\u201A\u0192\u201E\u2026\u2020\u2021\u02C6\u2030\u0160\u2039\u0152\0\u017D\0\0\u2018\u2019\u201C\u201D\u2022\u2013\u2014\u02DC\u2122\u0161\u203A\u0153\0\u017E\u0178";
    /// <summary>
    /// Pairs of a glyph name and its code point in hexadecimal; BuildGlyphList stores them after
    /// the WinAnsi names and overwrites any entry of the same name, such as quoteright.
    /// </summary>
    private const string ExtraGlyphs = "fi FB01 fl FB02 fraction 2044 dotlessi 0131 breve 02D8 dotaccent 02D9 ring 02DA hungarumlaut 02DD ogonek 02DB caron 02C7 Lslash 0141 lslash 0142 quoteright 2019 quoteleft 2018";

    /// <summary>
    /// Reading the tail: "128 Euro 130 quotesinglbase florin" puts Euro at 128, quotesinglbase at
    /// 130 and florin at 131, leaving 129 with no entry; "158 zcaron Ydieresis space" fills 158,
    /// 159 and 160, so space is named at both 32 and 160.
    /// </summary>
    internal static readonly Dictionary<int, string> WinAnsiTable = Parse( Ascii + " 128 Euro 130 quotesinglbase florin quotedblbase ellipsis dagger daggerdbl circumflex perthousand Scaron guilsinglleft OE 142 Zcaron 145 quoteleft quoteright quotedblleft quotedblright bullet endash emdash tilde trademark scaron guilsinglright oe 158 zcaron Ydieresis space exclamdown cent sterling currency yen brokenbar section dieresis copyright ordfeminine guillemotleft logicalnot hyphen registered macron degree plusminus twosuperior threesuperior acute mu paragraph periodcentered cedilla onesuperior ordmasculine guillemotright onequarter onehalf threequarters questiondown Agrave Aacute Acircumflex Atilde Adieresis Aring AE Ccedilla Egrave Eacute Ecircumflex Edieresis Igrave Iacute Icircumflex Idieresis Eth Ntilde Ograve Oacute Ocircumflex Otilde Odieresis multiply Oslash Ugrave Uacute Ucircumflex Udieresis Yacute Thorn germandbls agrave aacute acircumflex atilde adieresis aring ae ccedilla egrave eacute ecircumflex edieresis igrave iacute icircumflex idieresis eth ntilde ograve oacute ocircumflex otilde odieresis divide oslash ugrave uacute ucircumflex udieresis yacute thorn ydieresis" );
    /// <summary>
    /// Starts from Ascii and then replaces codes: "39 quoteright" overwrites quotesingle at 39 and
    /// "96 quoteleft" overwrites grave at 96. Codes passed over by a jump, such as 127 to 160, get
    /// no entry.
    /// </summary>
    internal static readonly Dictionary<int, string> StandardTable = Parse( Ascii + " 39 quoteright 96 quoteleft 161 exclamdown cent sterling fraction yen florin section currency quotesingle quotedblleft guillemotleft guilsinglleft guilsinglright fi fl 177 endash dagger daggerdbl periodcentered 182 paragraph bullet quotesinglbase quotedblbase quotedblright guillemotright ellipsis perthousand 191 questiondown 193 grave acute circumflex tilde macron breve dotaccent dieresis 202 ring cedilla 205 hungarumlaut ogonek caron emdash 225 AE 227 ordfeminine 232 Lslash Oslash OE ordmasculine 241 ae 245 dotlessi 248 lslash oslash oe germandbls" );
    /// <summary>
    /// Uses "-" to step over codes that have no name: acute and dieresis land on 171 and 172, then
    /// "- AE" leaves 173 empty and puts AE at 174.
    /// </summary>
    internal static readonly Dictionary<int, string> MacRomanTable = Parse( Ascii + " 128 Adieresis Aring Ccedilla Eacute Ntilde Odieresis Udieresis aacute agrave acircumflex adieresis atilde aring ccedilla eacute egrave ecircumflex edieresis iacute igrave icircumflex idieresis ntilde oacute ograve ocircumflex odieresis otilde uacute ugrave ucircumflex udieresis dagger degree cent sterling section bullet paragraph germandbls registered copyright trademark acute dieresis - AE Oslash - plusminus - - yen mu - - - - - ordfeminine ordmasculine - ae oslash questiondown exclamdown logicalnot - florin - - guillemotleft guillemotright ellipsis space Agrave Atilde Otilde OE oe endash emdash quotedblleft quotedblright quoteleft quoteright divide - ydieresis Ydieresis fraction currency guilsinglleft guilsinglright fi fl daggerdbl periodcentered quotesinglbase quotedblbase perthousand Acircumflex Ecircumflex Aacute Edieresis Egrave Iacute Icircumflex Idieresis Igrave Oacute Ocircumflex - Ograve Uacute Ucircumflex Ugrave dotlessi circumflex tilde macron breve dotaccent ring cedilla hungarumlaut ogonek caron" );

    /// <summary>
    /// Static field initializers run in textual order, so WinAnsiTable is already built when
    /// BuildGlyphList reads it; moving this field above the tables would hand that call a null
    /// table.
    /// </summary>
    private static readonly Dictionary<string, string> GlyphList = BuildGlyphList();

    /// <summary>
    /// The named encodings below all pass null, since each is written as a name in the font
    /// dictionary.
    /// </summary>
    protected FontEncoding( IndirectObjectReference objectReference )
    {
      this.ObjectReference = objectReference;
    }

    internal IndirectObjectReference ObjectReference { get; }
    internal abstract string Name { get; }
    /// <summary>
    /// Null here, as in IdentityH, makes TryGetName and both TryGetUnicode overloads return false.
    /// </summary>
    protected virtual Dictionary<int, string> Table { get { return null; } }

    /// <summary>
    /// Gives false with a null name when there is no table or the code has no entry.
    /// </summary>
    internal virtual bool TryGetName( int srcCode, out string codeName )
    {
      codeName = null;
      return this.Table != null && this.Table.TryGetValue( srcCode, out codeName );
    }

    /// <summary>
    /// Two lookups: code to glyph name through Table, then name to text through GlyphList. For
    /// WinAnsi, 65 gives A and then "A". On any miss, unicode is the empty string, not null.
    /// </summary>
    internal virtual bool TryGetUnicode( int srcCode, out string unicode )
    {
      unicode = string.Empty;
      string name;
      return this.TryGetName( srcCode, out name ) && this.TryGetGlyphUnicode( name, out unicode );
    }

    /// <summary>
    /// Reverse lookup by a linear scan of Table, converting every name and comparing the whole
    /// string. Where one name sits at two codes, as space does at 32 and 160 in WinAnsiTable, the
    /// entry enumerated first is returned. With no table or no match the code is 0 and the result
    /// false.
    /// </summary>
    internal virtual bool TryGetUnicode( string unicodeString, out int srcCode )
    {
      if( this.Table != null )
      {
        foreach( var pair in this.Table )
        {
          string unicode;
          if( this.TryGetGlyphUnicode( pair.Value, out unicode ) && unicode == unicodeString )
          {
            srcCode = pair.Key;
            return true;
          }
        }
      }
      srcCode = 0;
      return false;
    }

    // A named encoding is written as a name in the font dictionary: no object of its own.
    internal virtual IList<ObjectToken> Write( Stream stream, ToUnicodeCMap toUnicodeCMap )
    {
      return new List<ObjectToken>();
    }

    /// <summary>
    /// Only names in GlyphList resolve, that is the WinAnsi names plus ExtraGlyphs, so Symbol names
    /// like alpha or ZapfDingbats names like a20 return false with an empty string.
    /// </summary>
    internal bool TryGetGlyphUnicode( string glyphName, out string unicode )
    {
      if( glyphName != null && GlyphList.TryGetValue( glyphName, out unicode ) )
        return true;
      unicode = string.Empty;
      return false;
    }

    /// <summary>
    /// Splits on single spaces. A token of two or more characters starting with a digit, or the
    /// token "0", sets the current code; "-" only advances it; any other token is stored at the
    /// current code, which then advances. So "32 space exclam" yields 32 space and 33 exclam, and a
    /// lone digit other than 0 would be stored as a name.
    /// </summary>
    private static Dictionary<int, string> Parse( string table )
    {
      var result = new Dictionary<int, string>();
      int code = 0;
      foreach( var item in table.Split( ' ' ) )
      {
        if( char.IsDigit( item[ 0 ] ) && item.Length > 1 || item == "0" )
          code = int.Parse( item );
        else if( item == "-" )
          code++;
        else
          result[ code++ ] = item;
      }
      return result;
    }

    /// <summary>
    /// Maps each WinAnsi glyph name to one character. Codes 128 to 159 take their character from
    /// WinHigh; all other codes are cast straight to a char, so eacute at 233 gives the character
    /// 233.
    /// </summary>
    private static Dictionary<string, string> BuildGlyphList()
    {
      var result = new Dictionary<string, string>();
      foreach( var pair in WinAnsiTable )
      {
        var c = ( pair.Key >= 128 && pair.Key < 160 ) ? WinHigh[ pair.Key - 128 ] : ( char )pair.Key;
        // A name found at two codes, such as space at 32 and 160 or hyphen at 45 and 173, keeps
        // the character of whichever code is enumerated first.
        if( !result.ContainsKey( pair.Value ) )
          result[ pair.Value ] = c.ToString();
      }
      // Read two tokens at a time: "fi FB01" stores the character 0xFB01 under fi. Plain
      // assignment here, unlike the check above, lets these values replace WinAnsi ones.
      var extra = ExtraGlyphs.Split( ' ' );
      for( int i = 0; i < extra.Length; i += 2 )
        result[ extra[ i ] ] = ( ( char )System.Convert.ToInt32( extra[ i + 1 ], 16 ) ).ToString();
      return result;
    }
  }

  internal class WinAnsiEncoding : FontEncoding
  {
    internal static readonly WinAnsiEncoding Instance = new WinAnsiEncoding();
    internal static Dictionary<int, string> CodeToNameTable { get { return WinAnsiTable; } }
    private WinAnsiEncoding() : base( null ) { }
    internal override string Name { get { return "WinAnsiEncoding"; } }
    protected override Dictionary<int, string> Table { get { return WinAnsiTable; } }
  }

  internal class StandardEncoding : FontEncoding
  {
    internal static readonly StandardEncoding Instance = new StandardEncoding();
    internal static Dictionary<int, string> CodeToNameTable { get { return StandardTable; } }
    private StandardEncoding() : base( null ) { }
    internal override string Name { get { return "StandardEncoding"; } }
    protected override Dictionary<int, string> Table { get { return StandardTable; } }
  }

  internal class MacRomanEncoding : FontEncoding
  {
    internal static readonly MacRomanEncoding Instance = new MacRomanEncoding();
    internal static Dictionary<int, string> CodeToNameTable { get { return MacRomanTable; } }
    private MacRomanEncoding() : base( null ) { }
    internal override string Name { get { return "MacRomanEncoding"; } }
    protected override Dictionary<int, string> Table { get { return MacRomanTable; } }
  }

  // The ZapfDingbats font's built-in encoding: the codes and glyph names of its bundled metrics
  // (a20, a35, ...), so the check-box marks can be measured.
  internal class ZapfDingbatsEncoding : FontEncoding
  {
    internal static readonly ZapfDingbatsEncoding Instance = new ZapfDingbatsEncoding();
    private Dictionary<int, string> m_table;
    private ZapfDingbatsEncoding() : base( null ) { }
    internal override string Name { get { return "ZapfDingbatsEncoding"; } }
    /// <summary>
    /// Loaded from Type1StandardFont's ZapfDingbats metrics on first access, then kept in m_table.
    /// </summary>
    protected override Dictionary<int, string> Table { get { return m_table ?? ( m_table = Type1StandardFont.GetBuiltInEncodingTable( "ZapfDingbats" ) ); } }
  }

  // The Symbol font's built-in encoding: the codes and glyph names of its bundled metrics
  // (Alpha, alpha, ...), which StandardEncoding's Latin names do not match.
  internal class SymbolEncoding : FontEncoding
  {
    internal static readonly SymbolEncoding Instance = new SymbolEncoding();
    private Dictionary<int, string> m_table;
    private SymbolEncoding() : base( null ) { }
    internal override string Name { get { return "SymbolEncoding"; } }
    /// <summary>
    /// Loaded from the Symbol metrics on first access and then kept, as in ZapfDingbatsEncoding.
    /// </summary>
    protected override Dictionary<int, string> Table { get { return m_table ?? ( m_table = Type1StandardFont.GetBuiltInEncodingTable( "Symbol" ) ); } }

    // Text maps to the font's codes one to one, as Type1StandardFont.GetByteFromCharacter does:
    // "a" is code 97, the glyph alpha.
    internal override bool TryGetUnicode( int srcCode, out string unicode )
    {
      // Looks only at whether the font has a glyph at the code, never at its name; a code with no
      // glyph gives the empty string and false.
      unicode = this.Table.ContainsKey( srcCode ) ? ( ( char )srcCode ).ToString() : string.Empty;
      return unicode.Length > 0;
    }
  }

  // Identity-H: two-byte codes equal to CIDs; text is resolved through ToUnicode, not names.
  internal class IdentityH : FontEncoding
  {
    /// <summary>
    /// Table stays null, so every name-based lookup inherited from FontEncoding returns false.
    /// </summary>
    internal static readonly IdentityH Instance = new IdentityH();
    private IdentityH() : base( null ) { }
    internal override string Name { get { return "Identity-H"; } }
  }
}
