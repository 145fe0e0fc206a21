/*
 * Maps font character codes to glyph names by copying a base encoding's table and overlaying the
 * Differences entries on it, then resolves names to Unicode through the glyph list and fallback
 * naming rules. Lookups go from code to name, from name to Unicode, and by linear search from name
 * back to code. When written, it emits an Encoding dictionary whose Differences array is built
 * from the stored differences and then filled out from the font's ToUnicode map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>Represents an Encoding with Differences</summary>
  /// <exception cref="ArgumentNullException">One of the parameter is null.</exception>
  internal class DifferencesEncoding : FontEncoding
  {
    internal DifferencesEncoding( IndirectObjectReference encodingIndirectObjectReference, FontEncoding baseEncoding, Dictionary<ushort, string> differences )
      : base( encodingIndirectObjectReference )
    {
      if( encodingIndirectObjectReference == null )
        throw new ArgumentNullException( "encodingIndirectObjectReference" );

      if( baseEncoding == null )
        throw new ArgumentNullException( "baseEncoding" );

      if( differences == null )
        throw new ArgumentNullException( "differences" );

      this.BaseEncoding = baseEncoding;
      this.Differences = differences;

      // Only WinAnsi, Standard and MacRoman bases are supported; any other base encoding throws
      // NotSupportedException.
      Dictionary<int, string> codeToName;

      if( baseEncoding is WinAnsiEncoding )
        codeToName = new Dictionary<int, string>( WinAnsiEncoding.CodeToNameTable );
      else if( baseEncoding is StandardEncoding )
        codeToName = new Dictionary<int, string>( StandardEncoding.CodeToNameTable );
      else if( baseEncoding is MacRomanEncoding )
        codeToName = new Dictionary<int, string>( MacRomanEncoding.CodeToNameTable );
      else
        throw new NotSupportedException( "baseEncoding" + baseEncoding + " is currently not supported." );

      // Differences override base entries with the same code and add codes the base lacks; e.g. a
      // base entry 65 "A" with a difference 65 "Alpha" leaves 65 mapped to "Alpha".
      foreach( var keyValuePair in this.Differences )
      {
        if( codeToName.ContainsKey( keyValuePair.Key ) )
          codeToName[ keyValuePair.Key ] = keyValuePair.Value;
        else
          codeToName.Add( keyValuePair.Key, keyValuePair.Value );
      }

      this.CodeToName = codeToName;
    }

    internal override string Name
    {
      get
      {
        // Null: this encoding is described by the dictionary that Write emits rather than by a
        // name.
        return null;
      }
    }

    private FontEncoding BaseEncoding {get;}
    private Dictionary<int, string> CodeToName {get;}
    private Dictionary<ushort, string> Differences {get;}

    internal override bool TryGetName( int srcCode, out string codeName )
    {
      return this.CodeToName.TryGetValue( srcCode, out codeName );
    }

    internal override bool TryGetUnicode( int srcCode, out string unicode )
    {
      // A code with no glyph name gives an empty string and false.
      unicode = string.Empty;

      string codeName;
      if( !this.TryGetName( srcCode, out codeName ) )
        return false;

      if( this.TryGetUnicodeFromString( codeName, out unicode ) )
        return true;

      // A known name that cannot be resolved still yields the code itself as a character, e.g. 65
      // gives "A", but the method reports false.
      unicode = new string( ( char )srcCode, 1 );
      return false;
    }

    internal override bool TryGetUnicode( string unicodeString, out int srcCode )
    {
      // A linear search comparing the argument with the glyph names, returning the first match in
      // dictionary order; it gives 0 and false when nothing matches.
      foreach( var keyValuePair in this.CodeToName )
      {
        if( keyValuePair.Value == unicodeString )
        {
          srcCode = keyValuePair.Key;
          return true;
        }
      }

      srcCode = 0;
      return false;
    }

    internal override IList<ObjectToken> Write( Stream stream, ToUnicodeCMap toUnicodeCMap )
    {
      var tokensList = new List<ObjectToken>();

      // The array starts at this first key and writes a new code wherever the stored keys skip,
      // so each stored name lands on its own code; e.g. differences {32: "space", 33: "exclam"} with a map of
      // four entries give [32 /space /exclam] followed by the map's names for codes 34 and 35.
      var firstDifferenceIndex = this.Differences.Keys.First();

      var numberTokenList = new List<IToken>( toUnicodeCMap.Map.Count + 1 ) { new NumberToken( firstDifferenceIndex ) };
      int nextCode = firstDifferenceIndex;
      foreach( var difference in this.Differences )
      {
        if( difference.Key != nextCode )
          numberTokenList.Add( new NumberToken( difference.Key ) );
        numberTokenList.Add( new NameToken( difference.Value ) );
        nextCode = difference.Key + 1;
      }

      if( ( this.Differences.Count < toUnicodeCMap.Map.Count ) && ( nextCode != firstDifferenceIndex + this.Differences.Count ) )
        numberTokenList.Add( new NumberToken( ( ushort )( firstDifferenceIndex + this.Differences.Count ) ) );

      // Positions past the stored differences, up to the map's count, take their names from
      // toUnicodeCMap.Map at the matching code.
      for( int i = this.Differences.Count; i < toUnicodeCMap.Map.Count; i++ )
        numberTokenList.Add( new NameToken( toUnicodeCMap.Map[ firstDifferenceIndex + i ] ) );

      var entries = new Dictionary<NameToken, IToken>
      {
        { NameToken.Type, NameToken.Encoding },
        { NameToken.BaseEncoding, new NameToken( this.BaseEncoding.Name ) },
        { NameToken.Differences, new ArrayToken( numberTokenList ) },
      };

      var dictionaryToken = new DictionaryToken( entries );

      var objectToken = WriterHelper.WriteObjectToken( stream, this.ObjectReference, dictionaryToken );
      tokensList.Add( objectToken );

      return tokensList;
    }

    /// <summary>
    /// (From The PDF 32000-1:2008 Reference)
    /// If the glyph name looks like uniXXXX, where X are hex digits, 
    /// then output the character whose hex code is XXXX according to the Unicode standard. 
    /// Programs must check this only if the name is not found in the Adobe Glyph List. 
    /// Also, the sequence XXXX can contain only the characters 0–9 and uppercase A–F, 
    /// and must represent a value less than D800 or greater than DFFF. 
    /// 
    /// If the glyph name looks like uXXXX, where X are hex digits, 
    /// then output the character whose hex code is XXXX according to the Unicode standard. 
    /// Programs must check this only if the name is not found in the Adobe Glyph List. 
    /// Also, the sequence XXXX can contain only the characters 0–9 and uppercase A–F.
    /// </summary>
    private bool TryGetUnicodeFromString( string codeName, out string unicode )
    {
      // The glyph list is checked first; the fallbacks below apply only to names it does not know.
      if( this.TryGetGlyphUnicode( codeName, out unicode ) )
        return true;

      // The suffix from the first dot on is dropped, and the whole chain of rules runs again on
      // the prefix.
      if( codeName.Contains( "." ) )
        return this.TryGetUnicodeFromString( codeName.Substring( 0, codeName.IndexOf( "." ) ), out unicode ); // ex: "integral.sh" -> "integral"

      // From the reference document:
      // If the glyph name looks like uXXXX, where X are hex digits, then output the character whose hex code is XXXX according to the Unicode standard.
      // Programs must check this only if the name is not found in AGL. Also, the sequence XXXX can contain only the characters 0–9 and uppercase A–F.
      if( codeName.StartsWith( "u", StringComparison.Ordinal ) && ( codeName.Length >= 5 ) && ( codeName.Length <= 7 ) )
      {
        var hexDigits = codeName.StartsWith( "uni", StringComparison.Ordinal ) ? codeName.Substring( 3 ) : codeName.Substring( 1 );
        int unicodeScalarValue;
        if( !int.TryParse( hexDigits, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out unicodeScalarValue ) )
          return false;

        if( ( ( unicodeScalarValue >= 0xD800 ) && ( unicodeScalarValue <= 0xDFFF ) ) || ( unicodeScalarValue > 0x10FFFF ) )
          return false;

        unicode = char.ConvertFromUtf32( unicodeScalarValue );
        return true;
      }

      // Some names are built this way: U_acute, k_acute, n_acute, while the glyph list only holds Uacute, kacute, nacute.
      if( codeName.Contains( "_" ) )
      {
        // Joins the parts, e.g. "U_acute" becomes "Uacute", and tries the glyph list once more; no
        // other rule is retried.
        var splittedUnderscore = codeName.Split( new char[] { '_' } );
        var sb = new StringBuilder();
        foreach( var underscoreCode in splittedUnderscore )
          sb.Append( underscoreCode );

        var underscoretrippedName = sb.ToString();
        if( this.TryGetGlyphUnicode( underscoretrippedName, out unicode ) )
          return true;
      }

      return false;
    }
  }
}
