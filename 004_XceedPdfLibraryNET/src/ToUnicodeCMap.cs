/*
 * Maps character codes to Unicode text for a font, and can write the mapping back out as a CMap
 * program stream. A map is built either by parsing an existing stream, whose bfchar, bfrange and
 * codespacerange sections fill the code dictionary and the list of code space ranges, or from a
 * set of used characters or a ready-made dictionary. A dirty flag, set by the building
 * constructors and by Add and cleared by Write, decides whether Write emits a new stream object.
 * Two maps are equal when their ObjectReference values compare equal, whatever their entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  class ToUnicodeCMap
  {
    /// <summary>
    /// Operator keywords that open and close the CMap sections. CreateMap matches token text
    /// against them, and Write emits them.
    /// </summary>
    const string BeginChar = "beginbfchar";
    const string EndChar = "endbfchar";
    const string BeginRangeChar = "beginbfrange";
    const string EndRangeChar = "endbfrange";
    const string BeginCodeSpaceRange = "begincodespacerange";
    const string EndCodeSpaceRange = "endcodespacerange";
    const string ProcSet = "ProcSet";
    const string CIDInit = "CIDInit";
    const string FindResource = "findresource";
    const string DefineResource = "defineresource";
    const string Begin = "begin";
    const string Dict = "dict";
    const string BeginCMap = "begincmap";
    const string EndCMap = "endcmap";
    const string CIDSystemInfo = "CIDSystemInfo";
    const string Def = "def";
    const string CMapName = "CMapName";
    const string CMapType = "CMapType";
    const string CurrentDict = "currentdict";
    const string CMap = "CMap";
    const string Pop = "pop";
    const string End = "end";

    /// <summary>
    /// Filled only by the parsing constructor; the other constructors leave it empty. Write does
    /// not read this list and instead emits one range derived from m_sourceCodeByteLength.
    /// </summary>
    internal List<CodeSpaceRange> CodeSpaceRanges { get; }

    /// <summary>
    /// Maps each source code, held as an integer, to its Unicode string. A value may hold more than
    /// one char or be empty.
    /// </summary>
    Dictionary<int, string> m_map;
    internal Dictionary<int, string> Map
    {
      [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames" )]
      get
      {
        return m_map;
      }
    }

    IndirectObjectReference m_indirectObectReference;
    internal IndirectObjectReference ObjectReference
    {
      get
      {
        return m_indirectObectReference;
      }
    }

    /// <summary>
    /// Number of bytes each code takes when written. The building constructors set it to 1 or 2. A
    /// parsed map uses the largest ByteLength among its code space ranges, or 2 when there are
    /// none.
    /// </summary>
    readonly int m_sourceCodeByteLength;

    /// <summary>
    /// Parsed maps start clean, so Write skips them unless they change or a full rewrite is
    /// requested.
    /// </summary>
    bool m_isDirty;

    internal ToUnicodeCMap( IndirectObjectReference indirectObjectReference, byte[] inputBytes )
    {
      if( indirectObjectReference == null )
        throw new ArgumentNullException( "indirectObjectReference" );

      this.CodeSpaceRanges = new List<CodeSpaceRange>();

      // CreateMap must run first because it fills CodeSpaceRanges, which GetSourceCodeByteLength
      // reads. In the other order the length would always come out as 2.
      m_map = this.CreateMap( inputBytes );
      m_sourceCodeByteLength = GetSourceCodeByteLength();
      m_indirectObectReference = indirectObjectReference;
    }

    /// <summary>
    /// Builds the map from the used characters, each code becoming a one-character string. The map
    /// did not come from a stream, so it starts dirty.
    /// </summary>
    internal ToUnicodeCMap( IndirectObjectReference indirectObjectReference, BiMap<char, ushort> usedCharacters, int sourceCodeByteLength = 2 )
    {
      if( indirectObjectReference == null )
        throw new ArgumentNullException( "indirectObjectReference" );

      if( ( sourceCodeByteLength != 1 ) && ( sourceCodeByteLength != 2 ) )
        throw new ArgumentOutOfRangeException( "sourceCodeByteLength" );

      this.CodeSpaceRanges = new List<CodeSpaceRange>();

      m_map = this.CreateMap( usedCharacters );
      m_indirectObectReference = indirectObjectReference;
      m_sourceCodeByteLength = sourceCodeByteLength;
      m_isDirty = true;
    }

    internal ToUnicodeCMap( IndirectObjectReference indirectObjectReference, IDictionary<int, string> map, int sourceCodeByteLength )
    {
      if( indirectObjectReference == null )
        throw new ArgumentNullException( "indirectObjectReference" );

      if( map == null )
        throw new ArgumentNullException( "map" );

      if( ( sourceCodeByteLength != 1 ) && ( sourceCodeByteLength != 2 ) )
        throw new ArgumentOutOfRangeException( "sourceCodeByteLength" );

      this.CodeSpaceRanges = new List<CodeSpaceRange>();

      // Copies the entries, so later calls to Add leave the caller's dictionary as it was.
      m_map = new Dictionary<int, string>( map );
      m_indirectObectReference = indirectObjectReference;
      m_sourceCodeByteLength = sourceCodeByteLength;
      m_isDirty = true;
    }

    public static bool operator ==( ToUnicodeCMap toUnicode1, ToUnicodeCMap toUnicode2 )
    {
      return ToUnicodeCMap.Equals( toUnicode1, toUnicode2 );
    }

    public static bool operator !=( ToUnicodeCMap toUnicode1, ToUnicodeCMap toUnicode2 )
    {
      return !( toUnicode1 == toUnicode2 );
    }

    public static bool Equals( ToUnicodeCMap toUnicode1, ToUnicodeCMap toUnicode2 )
    {
      if( ReferenceEquals( toUnicode1, toUnicode2 ) )
        return true;

      // The casts to object keep these null checks from calling the overloaded == operator, which
      // would recurse back into this method.
      if( ( ( object )toUnicode1 == null ) || ( ( object )toUnicode2 == null ) )
        return false;

      // Only the object references are compared; two maps with the same entries but different
      // references are unequal.
      return ( toUnicode1.ObjectReference == toUnicode2.ObjectReference );
    }

    public override bool Equals( object obj )
    {
      ToUnicodeCMap toUnicode = obj as ToUnicodeCMap;

      return ( ( toUnicode != null ) && ToUnicodeCMap.Equals( this, toUnicode ) );
    }

    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;

        // Built only from ObjectReference, the member that Equals compares. A null reference would
        // give 17 * 31 + 0 = 527.
        hash = ( hash * 31 ) + ( this.ObjectReference?.GetHashCode() ?? 0 );

        return hash;
      }
    }

    public bool Equals( ToUnicodeCMap other )
    {
      return ToUnicodeCMap.Equals( this, other );
    }

    internal bool TryGetUnicode( int srcCode, out string unicodeString )
    {
      return m_map.TryGetValue( srcCode, out unicodeString );
    }

    /// <summary>
    /// Reverse lookup by a linear scan, so its cost grows with the size of the map. When several
    /// codes map to the same string, the one the dictionary enumerates first is returned. srcCode
    /// is 0 when nothing matches, and 0 is also a valid code, so check the return value.
    /// </summary>
    internal bool TryGetUnicodeString( string unicodeString, out int srcCode )
    {
      srcCode = 0;

      foreach( KeyValuePair<int, string> unicodeIndex in m_map )
      {
        if( unicodeIndex.Value == unicodeString )
        {
          srcCode = unicodeIndex.Key;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// When the string is already mapped, returns its existing code without marking the map dirty.
    /// Otherwise the new code is one more than the largest key (for example,
    /// 0x41 gives 0x42), and the map becomes dirty. On an empty map, Max throws
    /// InvalidOperationException.
    /// </summary>
    internal int Add( string unicodeString )
    {
      int code;
      if( !this.TryGetUnicodeString( unicodeString, out code ) )
      {
        code = m_map.Keys.Max() + 1;
        m_map.Add( code, unicodeString );
        m_isDirty = true;
      }

      return code;
    }

    /// <summary>
    /// When the map is clean and no full rewrite is requested, writes nothing and returns an empty
    /// list. Otherwise it rebuilds the whole CMap program in memory from the current entries,
    /// stores it as one stream object under this map's ObjectReference, and returns that object in
    /// the list.
    /// </summary>
    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      List<ObjectToken> writtenObjects = new List<ObjectToken>();

      if( ( m_isDirty ) || ( saveOptions.FullRewrite() ) )
      {
        using( MemoryStream memoryStream = new MemoryStream() )
        {
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.CIDInit );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.ProcSet );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.FindResource );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Begin );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteNumber( memoryStream, 12 );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Dict );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Begin );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.BeginCMap );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.CIDSystemInfo );
          WriterHelper.WriteNewLine( memoryStream );

          // The CIDSystemInfo dictionary and the CMap name are written as fixed values whatever
          // the map holds.
          Dictionary<NameToken, IToken> dictionary = new Dictionary<NameToken, IToken>
          {
            { NameToken.Registry, new StringToken("Adobe") },
            { NameToken.Ordering, new StringToken("UCS") },
            { NameToken.Supplement, new NumberToken(0)},
          };
          WriterHelper.WriteDictionary( memoryStream, dictionary );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Def );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.CMapName );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, "/Adobe-Identity-UCS" );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Def );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.CMapType );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteNumber( memoryStream, 2 );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Def );
          WriterHelper.WriteNewLine( memoryStream );

          // A single code space range is written: <00> <FF> for 1-byte codes, or <0000> <FFFF> for
          // 2-byte codes.
          WriterHelper.WriteNumber( memoryStream, 1 );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.BeginCodeSpaceRange );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteHexadecimal( memoryStream, WriterHelper.ToHexAsciiBytes( GetMinSourceCodeBytes() ) );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteHexadecimal( memoryStream, WriterHelper.ToHexAsciiBytes( GetMaxSourceCodeBytes() ) );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.EndCodeSpaceRange );
          WriterHelper.WriteNewLine( memoryStream );

          // Every entry goes into one bfchar block whose count is the full map size; bfrange
          // sections are never written.
          WriterHelper.WriteNumber( memoryStream, m_map.Count );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.BeginChar );
          WriterHelper.WriteNewLine( memoryStream );

          // Entries are written sorted by code. Each line pairs the code, sized to
          // m_sourceCodeByteLength bytes, with the UTF-16 big-endian bytes of its text. For
          // example, code 0x41 mapped to "A" with 2-byte codes gives <0041> <0041>. A code that
          // does not fit the byte length throws InvalidDataException from GetSourceCodeBytes.
          foreach( KeyValuePair<int, string> map in m_map.OrderBy( x => x.Key ) )
          {
            WriterHelper.WriteHexadecimal( memoryStream, WriterHelper.ToHexAsciiBytes( this.GetSourceCodeBytes( map.Key ) ) );
            WriterHelper.WriteSpace( memoryStream );
            byte[] unicodeBytes = Encoding.BigEndianUnicode.GetBytes( map.Value );
            WriterHelper.WriteHexadecimal( memoryStream, WriterHelper.ToHexAsciiBytes( unicodeBytes ) );
            WriterHelper.WriteNewLine( memoryStream );
          }

          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.EndChar );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.EndCMap );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.CMapName );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.CurrentDict );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, "/" + ToUnicodeCMap.CMap );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.DefineResource );
          WriterHelper.WriteSpace( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.Pop );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.End );
          WriterHelper.WriteNewLine( memoryStream );
          WriterHelper.WriteText( memoryStream, ToUnicodeCMap.End );
          WriterHelper.WriteNewLine( memoryStream );

          byte[] bytes = memoryStream.ToArray();
          ObjectToken unicodeStreamObject = WriterHelper.WriteObjectStreamToken( stream, m_indirectObectReference, bytes, saveOptions.WriteContext );
          writtenObjects.Add( unicodeStreamObject );

          // This line is reached only after the object is written, so if an earlier step throws,
          // the map stays dirty.
          m_isDirty = false;
        }
      }

      return writtenObjects;
    }

    /// <summary>
    /// A single byte is widened to one char, so 0x41 gives "A". Longer inputs are decoded as UTF-16
    /// big-endian, so &lt;00410042&gt; gives "AB".
    /// </summary>
    private static string ConvertBytesToString( byte[] bytes )
    {
      if( bytes.Length == 1 )
        return ( ( char )bytes[ 0 ] ).ToString();

      return Encoding.BigEndianUnicode.GetString( bytes );
    }

    /// <summary>
    /// Walks the tokens of the CMap program and reacts only to the three section-opening operators;
    /// everything else, such as the header and name definitions, is skipped. Each section is read
    /// in pairs or triples of tokens until its closing operator or the end of input. A later entry
    /// for the same code overwrites an earlier one, and a token of the wrong type inside a section
    /// throws InvalidDataException.
    /// </summary>
    private Dictionary<int, string> CreateMap( byte[] inputBytes )
    {
      if( inputBytes == null )
        throw new ArgumentNullException( "inputBytes" );

      Dictionary<int, string> map = new Dictionary<int, string>();

      DocumentScanner documentScanner = new DocumentScanner( inputBytes );

      while( documentScanner.MoveNext( true ) )
      {
        OperatorToken operatorToken = documentScanner.CurrentToken as OperatorToken;
        if( operatorToken == null )
          continue;

        if( operatorToken.Data == ToUnicodeCMap.BeginChar )
        {
          while( documentScanner.MoveNext( true ) )
          {
            OperatorToken endBfChar = documentScanner.CurrentToken as OperatorToken;
            if( ( endBfChar != null ) && ( endBfChar.Data == ToUnicodeCMap.EndChar ) )
              break;

            HexadecimalToken headerSourceCodeToken = documentScanner.CurrentToken as HexadecimalToken;
            if( headerSourceCodeToken == null )
              throw new InvalidDataException( "A beginbfchar must contains Hexadecimal tokens." );
            // The code's integer value comes from Font.ConvertBytesToInt over the token's bytes.
            int headerSourceCodeInt = Font.ConvertBytesToInt( headerSourceCodeToken.DataBytes );

            documentScanner.MoveNext( true );
            HexadecimalToken unicodeToken = documentScanner.CurrentToken as HexadecimalToken;
            if( unicodeToken == null )
              throw new InvalidDataException( "A beginbfchar must contains Hexadecimal tokens." );

            // An empty destination hex string maps the code to an empty string.
            map[ headerSourceCodeInt ] = unicodeToken.Data.Length > 0 ? ToUnicodeCMap.ConvertBytesToString( unicodeToken.DataBytes ) : string.Empty;
          }
        }
        else if( operatorToken.Data == ToUnicodeCMap.BeginRangeChar )
        {
          while( documentScanner.MoveNext( true ) )
          {
            OperatorToken bfRange = documentScanner.CurrentToken as OperatorToken;
            if( ( bfRange != null ) && ( bfRange.Data == ToUnicodeCMap.EndRangeChar ) )
              break;

            HexadecimalToken startCodeToken = documentScanner.CurrentToken as HexadecimalToken;
            if( startCodeToken == null )
              throw new InvalidDataException( "An HexadecimalToken is expected for startCode of beginbfrange" );
            int startCodeInt = Font.ConvertBytesToInt( startCodeToken.DataBytes );

            if( !documentScanner.MoveNext( true ) )
              throw new InvalidDataException( "The second token of beginbfrange should be an HexadecimalToken." );
            HexadecimalToken endCodeToken = documentScanner.CurrentToken as HexadecimalToken;
            if( endCodeToken == null )
              throw new InvalidDataException( "An HexadecimalToken is expected for endCode of beginbfrange" );
            int endCodeInt = Font.ConvertBytesToInt( endCodeToken.DataBytes );

            if( !documentScanner.MoveNext( true ) )
              throw new InvalidDataException( "The third token of beginbfrange can't be read." );

            HexadecimalToken unicodeStartRangeToken = documentScanner.CurrentToken as HexadecimalToken;
            if( unicodeStartRangeToken != null )
            {
              // Only the first char of the destination is used as the start of the range. A single
              // byte is taken as it is, and longer destinations are decoded as UTF-16 big-endian.
              char unicodeStartRange = unicodeStartRangeToken.DataBytes.Length == 1 ? unicodeStartRangeToken.Data[ 0 ] : Encoding.BigEndianUnicode.GetString( unicodeStartRangeToken.DataBytes )[ 0 ];

              if( startCodeInt == endCodeInt )
              {
                map[ startCodeInt ] = unicodeStartRange.ToString();
              }
              else
              {
                // Codes advance together with the character: <20> <22> <0041> maps 0x20, 0x21 and
                // 0x22 to "A", "B" and "C". The long arithmetic avoids int overflow, and the count
                // is capped so the char never goes past U+FFFF. For example, a start of U+FFFE
                // with five codes maps only the first two.
                long rangeLength = ( long )endCodeInt - startCodeInt + 1;
                long availableCharacters = ( long )char.MaxValue - unicodeStartRange + 1;
                long entryCount = Math.Min( rangeLength, availableCharacters );
                for( int unicodeIndex = 0; unicodeIndex < entryCount; ++unicodeIndex )
                {
                  map[ startCodeInt + unicodeIndex ] = ( ( char )( unicodeStartRange + unicodeIndex ) ).ToString();
                }
              }
            }
            else
            {
              ArrayToken unicodeRangeArrayToken = documentScanner.CurrentToken as ArrayToken;
              if( unicodeRangeArrayToken != null )
              {
                // The array form gives one destination per code, so its length must equal the code
                // count; for example, <01> <03> needs exactly three elements.
                if( unicodeRangeArrayToken.Length != ( endCodeInt - startCodeInt + 1 ) )
                  throw new InvalidDataException( "ArrayToken Length is " + unicodeRangeArrayToken.Length.ToString() + " while it should be " + ( endCodeInt - startCodeInt + 1 ).ToString() );

                int unicodeIndex = 0;
                for( int i = startCodeInt; i <= endCodeInt; ++i )
                {
                  // A name element must be at most one character long. A hex element is decoded
                  // like a bfchar destination. An element of any other type leaves its code
                  // unmapped.
                  NameToken unicodeRangeTextToken = unicodeRangeArrayToken.Data[ unicodeIndex ] as NameToken;
                  if( unicodeRangeTextToken != null )
                  {
                    if( unicodeRangeTextToken.Data.Length > 1 )
                      throw new InvalidDataException( unicodeRangeTextToken.Data + " contains more than 1 character." );

                    map[ i ] = unicodeRangeTextToken.Data;
                  }
                  else
                  {
                    HexadecimalToken unicodeRangeHexadecimalToken = unicodeRangeArrayToken.Data[ unicodeIndex ] as HexadecimalToken;
                    if( unicodeRangeHexadecimalToken != null )
                      map[ i ] = unicodeRangeHexadecimalToken.Data.Length > 0 ? ToUnicodeCMap.ConvertBytesToString( unicodeRangeHexadecimalToken.DataBytes ) : string.Empty;
                  }

                  ++unicodeIndex;
                }
              }
              else
              {
                throw new InvalidDataException( "The third token of beginbfrange should be an HexadecimalToken or an ArrayToken." );
              }
            }
          }
        }
        else if( operatorToken.Data == ToUnicodeCMap.BeginCodeSpaceRange )
        {
          while( documentScanner.MoveNext( true ) )
          {
            OperatorToken codeSpaceRange = documentScanner.CurrentToken as OperatorToken;
            if( ( codeSpaceRange != null ) && ( codeSpaceRange.Data == ToUnicodeCMap.EndCodeSpaceRange ) )
              break;

            HexadecimalToken startToken = documentScanner.CurrentToken as HexadecimalToken;
            if( startToken == null )
              throw new InvalidDataException( "Start for CodeSpaceRange must be an Hexadecimal Token." );

            // Each range is a start and an end hex string, and their bytes are kept as given in a
            // CodeSpaceRange.
            documentScanner.MoveNext( true );
            HexadecimalToken endToken = documentScanner.CurrentToken as HexadecimalToken;
            if( endToken == null )
              throw new InvalidDataException( "End for CodeSpaceRange must be an Hexadecimal Token." );

            this.CodeSpaceRanges.Add( new CodeSpaceRange( startToken.DataBytes, endToken.DataBytes ) );
          }
        }
      }

      return map;
    }

    /// <summary>
    /// Each pair from ValuesToKeys becomes one entry, with the ushort as the code and the char as a
    /// one-character string; for example, (3, 'A') gives map[3] = "A". Dictionary.Add throws if a
    /// code repeats.
    /// </summary>
    private Dictionary<int, string> CreateMap( BiMap<char, ushort> usedCharacters )
    {
      if( usedCharacters == null )
        throw new ArgumentNullException( "usedCharacters" );

      Dictionary<int, string> map = new Dictionary<int, string>( usedCharacters.Count );

      foreach( KeyValuePair<ushort, char> usedCharacter in usedCharacters.ValuesToKeys )
      {
        map.Add( usedCharacter.Key, usedCharacter.Value.ToString() );
      }

      return map;
    }

    /// <summary>
    /// Lowest code of the written code space range. Only lengths 1 and 2 have cases; a parsed map
    /// whose ranges report another length falls back to the 2-byte form.
    /// </summary>
    private byte[] GetMinSourceCodeBytes()
    {
      switch( m_sourceCodeByteLength )
      {
        case 1:
          return new byte[ 1 ] { 0x00 };

        case 2:
          return new byte[ 2 ] { 0x00, 0x00 };
      }

      return new byte[ 2 ] { 0x00, 0x00 };
    }

    /// <summary>
    /// Highest code of the written code space range, with the same 2-byte fallback as
    /// GetMinSourceCodeBytes.
    /// </summary>
    private byte[] GetMaxSourceCodeBytes()
    {
      switch( m_sourceCodeByteLength )
      {
        case 1:
          return new byte[ 1 ] { 0xFF };

        case 2:
          return new byte[ 2 ] { 0xFF, 0xFF };
      }

      return new byte[ 2 ] { 0xFF, 0xFF };
    }

    /// <summary>
    /// Splits a code into big-endian bytes of the current length. For example, 0x1234 with 2-byte
    /// codes gives {0x12, 0x34}, and 0x41 with 1-byte codes gives {0x41}. Codes outside the byte
    /// range throw InvalidDataException. The fallback for other lengths keeps only the low 16 bits
    /// without a check, so 0x12345 gives {0x23, 0x45}.
    /// </summary>
    private byte[] GetSourceCodeBytes( int sourceCode )
    {
      switch( m_sourceCodeByteLength )
      {
        case 1:
          if( ( sourceCode < 0 ) || ( sourceCode > 0xFF ) )
            throw new InvalidDataException( "A 1-byte ToUnicode source code must be between 0 and 255." );
          return new byte[ 1 ] { ( byte )( sourceCode & 0xFF ) };

        case 2:
          if( ( sourceCode < 0 ) || ( sourceCode > 0xFFFF ) )
            throw new InvalidDataException( "A 2-byte ToUnicode source code must be between 0 and 65535." );
          return new byte[ 2 ] { ( byte )( ( sourceCode >> 8 ) & 0xFF ), ( byte )( sourceCode & 0xFF ) };
      }

      return new byte[ 2 ] { ( byte )( ( sourceCode >> 8 ) & 0xFF ), ( byte )( sourceCode & 0xFF ) };
    }

    /// <summary>
    /// Takes the largest ByteLength among the parsed code space ranges, or 2 when the stream
    /// declared none.
    /// </summary>
    private int GetSourceCodeByteLength()
    {
      if( this.CodeSpaceRanges.Count == 0 )
        return 2;

      return this.CodeSpaceRanges.Max( range => range.ByteLength );
    }
  }
}
