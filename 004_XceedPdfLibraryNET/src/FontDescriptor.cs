/*
 * Builds a PDF font descriptor in one of two ways: from a TrueType file on disk, whose tables are
 * parsed and whose metrics fill the descriptor, or from an existing PDF font dictionary, whose
 * entries are copied and whose embedded font stream is kept. Write then emits a font file object
 * followed by the descriptor dictionary that points to it. For disk fonts that object is a subset
 * built from the used characters, and for dictionary fonts it is the kept stream. Glyph queries
 * such as advance widths, glyph counts and the OS/2 fsType go through TrueType tables. For
 * dictionary-loaded descriptors these tables are decoded from the embedded stream on first use and
 * cached in fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal class FontDescriptor
  {
    /// <summary>
    /// Tables parsed from the font file given to the path constructor; stays null for descriptors
    /// read from a PDF dictionary. Its being non-null is what makes Write build a subset font and
    /// CanWriteTrueTypeFontFile return true.
    /// </summary>
    readonly IDictionary<string, TrueTypeTable> m_trueTypeTables;
    /// <summary>
    /// Metrics built from m_trueTypeTables; null for dictionary-loaded descriptors, which is why
    /// GetAdvanceWidthFromGlyph returns 0 and GetUnitsPerEm falls back to 1000 for them.
    /// </summary>
    readonly TrueTypeMetrics m_metrics;
    /// <summary>
    /// Font program stream found in the PDF dictionary, already resolved from an indirect
    /// reference; Write copies it unchanged when no TrueType tables are held.
    /// </summary>
    readonly StreamToken m_embeddedFontFile;
    /// <summary>
    /// Key under which the font file was found and under which Write links it: FontFile2 for disk
    /// fonts, the key that matched for dictionary fonts, or null when no key matched.
    /// </summary>
    readonly NameToken m_embeddedFontFileKey;
    /// <summary>
    /// Filled lazily by TryGetTrueTypeTables from the decoded embedded stream; stays null until a
    /// glyph or table query needs it.
    /// </summary>
    IDictionary<string, TrueTypeTable> m_embeddedTrueTables;
    /// <summary>
    /// Built lazily by TryGetTrueTypeMetrics from the embedded tables, so later width queries reuse
    /// the same instance.
    /// </summary>
    TrueTypeMetrics m_embeddedTrueTypeMetrics;
    /// <summary>
    /// Reads the whole file into memory. A non-null object reference keeps an existing object
    /// number; otherwise Write allocates one. The font must have a name and cmap, name, OS/2 and
    /// post tables, or an InvalidDataException is thrown before any metric is read.
    /// </summary>
    internal FontDescriptor( string fontPath, IndirectObjectReference objectReference )
    {
      // New means load and extract the information... and prepare to write in file.
      // Info is true type...
      if( objectReference != null )
        ObjectReference = objectReference;
      m_embeddedFontFileKey = NameToken.FontFile2;
      TrueTypeFontBytes trueTypeFontBytes = new TrueTypeFontBytes(File.ReadAllBytes(fontPath));
      FontName = TrueTypeFontScanner.GetFontName( trueTypeFontBytes );
      if( string.IsNullOrEmpty( FontName ) )
        throw new InvalidDataException( "Font has no name." );
      m_trueTypeTables = TrueTypeFontScanner.GetTables( trueTypeFontBytes );
      TrueTypeTable table;
      // The table out value is discarded; these checks only require the four tables to exist.
      if( !m_trueTypeTables.TryGetValue( "cmap", out table ) )
        throw new InvalidDataException( "The cmap table was not found ont TrueTypeFont." );
      if( !m_trueTypeTables.TryGetValue( "name", out table ) )
        throw new InvalidDataException( "The name table was not found ont TrueTypeFont." );
      if( !m_trueTypeTables.TryGetValue( "OS/2", out table ) )
        throw new InvalidDataException( "The OS/2 table was not found ont TrueTypeFont." );
      if( !m_trueTypeTables.TryGetValue( "post", out table ) )
        throw new InvalidDataException( "The post table was not found ont TrueTypeFont." );

      // Metrics are derived only after the checks above, since they read those tables.
      m_metrics = new TrueTypeMetrics( m_trueTypeTables );

      // Fill the descriptor.
      Ascent = m_metrics.Ascent;
      Descent = m_metrics.Descent;
      // Disk fonts are always flagged Symbolic whatever their glyphs; IsItalic can still detect
      // italics through the name, and IsBold through weight or name.
      Flags = FontDescriptorFlags.Symbolic;
      // The box runs from (XMin, YMin) to (XMax, YMax) of the font metrics and is written back by
      // Write as a four-number FontBBox array.
      FontBox = new PdfRectangle( new Point( m_metrics.XMin, m_metrics.YMin ), new Point( m_metrics.XMax, m_metrics.YMax ) );
      ItalicAngle = m_metrics.ItalicAngle;
      CapHeight = m_metrics.CapHeight;
      StemV = m_metrics.StemV;
      XHeight = m_metrics.XHeight;
      FontWeight = m_metrics.FontWeight;
      AvgWidth = m_metrics.AvgWidth;
    }

    /// <summary>
    /// Copies descriptor entries from a parsed PDF dictionary. Each entry is read only when present
    /// and of the expected token type. Anything missing or mistyped leaves the property at its
    /// default, 0 or null for FontBox, so incomplete descriptors load without an error. No TrueType
    /// tables are parsed here.
    /// </summary>
    internal FontDescriptor( IndirectObjectReference reference, IDictionary<NameToken, IToken> fontDictionary, IObjectFinder objectFinder, string fontName )
    {
      // Load and look and extract the information...
      ObjectReference = reference;

      // The FontName is mandatory for any font (but it's not required in composite fonts of type zero)
      IToken token;
      // A FontName entry that is not a name token falls back to the caller's fontName, just as a
      // missing entry does.
      if( fontDictionary.TryGetValue( NameToken.FontName, out token ) )
      {
        var nameToken = token as NameToken;
        if( nameToken != null )
        {
          FontName = nameToken.Data;
        }
        else
        {
          FontName = fontName;
        }
      }
      else
      {
        FontName = fontName;
      }

      // Required properties... but no need for IsValid since they have default value.
      IToken ascentToken;
      if( fontDictionary.TryGetValue( NameToken.Ascent, out ascentToken ) )
      {
        var asBaseToken = ascentToken as NumberToken;
        if( asBaseToken != null )
        {
          Ascent = asBaseToken.Data;
        }
      }
      // Required properties
      IToken descentToken;
      if( fontDictionary.TryGetValue( NameToken.Descent, out descentToken ) )
      {
        var asBaseToken = descentToken as NumberToken;
        if( asBaseToken != null )
        {
          Descent = asBaseToken.Data;
        }
      }

      // Required properties
      IToken flagsToken;
      if( fontDictionary.TryGetValue( NameToken.Flags, out flagsToken ) )
      {
        var asBaseToken = flagsToken as NumberToken;
        if( asBaseToken != null )
        {
          // The number is truncated to int before being reinterpreted as flag bits, e.g. 32.0
          // becomes the flag value 32.
          Flags = (FontDescriptorFlags)( (int)asBaseToken.Data );
        }
      }
      // After this, FontBox because the BottomLeft and TopRight are required
      IToken fontBoxToken;
      if( fontDictionary.TryGetValue( NameToken.FontBBox, out fontBoxToken ) )
      {
        var asArrayToken = fontBoxToken as ArrayToken;
        // Only a four-element array whose elements are all numbers is accepted, read as x-min,
        // y-min, x-max, y-max; any other shape leaves FontBox unset.
        if( asArrayToken != null && asArrayToken.Length == 4 )
        {
          if( asArrayToken.Data.All( x => x is NumberToken ) )
          {
            FontBox = new PdfRectangle( new Point( ( (NumberToken)asArrayToken.Data[ 0 ] ).Data, ( (NumberToken)asArrayToken.Data[ 1 ] ).Data ), new Point( ( (NumberToken)asArrayToken.Data[ 2 ] ).Data, ( (NumberToken)asArrayToken.Data[ 3 ] ).Data ) );
          }
        }
      }

      // The rest are NOT required
      IToken italicAngleToken;
      if( fontDictionary.TryGetValue( NameToken.ItalicAngle, out italicAngleToken ) )
      {
        var asNumberToken = italicAngleToken as NumberToken;
        if( asNumberToken != null )
        {
          ItalicAngle = asNumberToken.Data;
        }
      }
      // Not required
      IToken capHeightToken;
      if( fontDictionary.TryGetValue( NameToken.CapHeight, out capHeightToken ) )
      {
        var asNumberToken = capHeightToken as NumberToken;
        if( asNumberToken != null )
        {
          CapHeight = asNumberToken.Data;
        }
      }
      // Not required
      IToken stemVToken;
      if( fontDictionary.TryGetValue( NameToken.StemV, out stemVToken ) )
      {
        var asNumberToken = stemVToken as NumberToken;
        if( asNumberToken != null )
        {
          StemV = asNumberToken.Data;
        }
      }
      // Not required
      IToken xHeightToken;
      if( fontDictionary.TryGetValue( NameToken.XHeight, out xHeightToken ) )
      {
        var asNumberToken = xHeightToken as NumberToken;
        if( asNumberToken != null )
        {
          XHeight = asNumberToken.Data;
        }
      }
      // Not required
      IToken avgWidthToken;
      if( fontDictionary.TryGetValue( NameToken.AvgWidth, out avgWidthToken ) )
      {
        var asNumberToken = avgWidthToken as NumberToken;
        if( asNumberToken != null )
        {
          AvgWidth = asNumberToken.Data;
        }
      }
      // Not required
      IToken maxWidthToken;
      if( fontDictionary.TryGetValue( NameToken.MaxWidth, out maxWidthToken ) )
      {
        var asNumberToken = maxWidthToken as NumberToken;
        if( asNumberToken != null )
        {
          MaxWidth = asNumberToken.Data;
        }
      }

      // Not required
      IToken fontWeightToken;
      if( fontDictionary.TryGetValue( NameToken.FontWeight, out fontWeightToken ) )
      {
        var asNumberToken = fontWeightToken as NumberToken;
        if( asNumberToken != null )
        {
          // The cast to ushort drops any fractional part, e.g. 700.0 becomes 700.
          FontWeight = (ushort)asNumberToken.Data;
        }
      }

      // Reads the FontFile attributes, FontFile2 last to be the most prioritized candidate (TrueType > Type1 > MMType1).
      StreamToken embeddedFontFile;
      NameToken embeddedFontFileKey;
      // Keys are tried in the order FontFile, FontFile2, FontFile3, and the first one that
      // resolves to a stream wins, so FontFile takes precedence when several are present. If none
      // match, both fields stay null.
      if( !TrySetEmbeddedFontFile( fontDictionary, objectFinder, NameToken.FontFile, out embeddedFontFile, out embeddedFontFileKey ) )
      {
        if( !TrySetEmbeddedFontFile( fontDictionary, objectFinder, NameToken.FontFile2, out embeddedFontFile, out embeddedFontFileKey ) )
          TrySetEmbeddedFontFile( fontDictionary, objectFinder, NameToken.FontFile3, out embeddedFontFile, out embeddedFontFileKey );
      }
      m_embeddedFontFile = embeddedFontFile;
      m_embeddedFontFileKey = embeddedFontFileKey;
    }

    #region Public Properties
    internal double Ascent
    {
      get;
    }

    internal double AvgWidth
    {
      get;
    }

    internal double CapHeight
    {
      get;
    }

    internal double Descent
    {
      get;
    }

    internal FontDescriptorFlags Flags
    {
      get;
    }

    internal PdfRectangle FontBox
    {
      get;
    }

    internal string FontName
    {
      get;
    }

    internal ushort FontWeight
    {
      get;
    }

    /// <summary>
    /// Bold if any of three signals holds. The first is a weight of at least 600: 700 gives true,
    /// while 400 alone gives false. The second is the case-sensitive substring Bold in FontName,
    /// and the third is the ForceBold flag.
    /// </summary>
    internal bool IsBold
    {
      get
      {
        bool isBold = this.FontWeight >= 600;
        isBold = ( isBold || this.FontName.Contains( "Bold" ) || ( this.Flags & FontDescriptorFlags.ForceBold ) == FontDescriptorFlags.ForceBold );
        return isBold;
      }
    }

    /// <summary>
    /// Italic if the Italic flag is set or FontName contains Oblique or Italic (case-sensitive), so
    /// a name like Arial-ItalicMT counts even with flags of 0.
    /// </summary>
    internal bool IsItalic
    {
      get
      {
        bool isItalic = ( this.Flags & FontDescriptorFlags.Italic ) == FontDescriptorFlags.Italic;
        isItalic = ( isItalic || this.FontName.Contains( "Oblique" ) || this.FontName.Contains( "Italic" ) );
        return isItalic;
      }
    }

    internal double ItalicAngle
    {
      get;
    }

    internal double MaxWidth
    {
      get;
    }

    /// <summary>
    /// Null for descriptors built from a PDF dictionary; embedded metrics are reachable only
    /// through the private TryGetTrueTypeMetrics.
    /// </summary>
    internal TrueTypeMetrics Metrics
    {
      get
      {
        return m_metrics;
      }
    }

    internal IndirectObjectReference ObjectReference
    {
      get;
    }

    internal double StemV
    {
      get;
    }

    internal double XHeight
    {
      get;
    }
    #endregion

    #region Public Static Methods
    public static bool operator ==( FontDescriptor fontDesc1, FontDescriptor fontDesc2 )
    {
      return Equals( fontDesc1, fontDesc2 );
    }

    public static bool operator !=( FontDescriptor fontDesc1, FontDescriptor fontDesc2 )
    {
      return !( fontDesc1 == fontDesc2 );
    }

    /// <summary>
    /// Equality looks only at Ascent, Descent and ObjectReference (compared with ==). Descriptors
    /// sharing these three but differing in name or flags therefore compare equal. GetHashCode
    /// mixes the same three values, so equal descriptors hash alike.
    /// </summary>
    public static bool Equals( FontDescriptor fontDesc1, FontDescriptor fontDesc2 )
    {
      // Ref equals.
      if( ReferenceEquals( fontDesc1, fontDesc2 ) )
        return true;

      if( ReferenceEquals( fontDesc1, null ) || ReferenceEquals( fontDesc2, null ) )
        return false;

      return ( fontDesc1.Ascent == fontDesc2.Ascent && fontDesc1.Descent == fontDesc2.Descent && fontDesc1.ObjectReference == fontDesc2.ObjectReference );
    }

    public override bool Equals( object obj )
    {
      var other = obj as FontDescriptor;
      return !ReferenceEquals( other, null ) && Equals( this, other );
    }

    public override int GetHashCode()
    {
      // Standard 17/31 combination of the three compared values; a null ObjectReference
      // contributes 0.
      return ( ( 17 * 31 + Ascent.GetHashCode() ) * 31 + Descent.GetHashCode() ) * 31 + ( ObjectReference?.GetHashCode() ?? 0 );
    }

    public bool Equals( FontDescriptor other )
    {
      return Equals( this, other );
    }
    #endregion

    /// <summary>
    /// Writes the font file object first, then the descriptor that references it, and returns the
    /// objects written in that order. Nothing is written when this descriptor's reference is
    /// already among existingObjectTokens. For disk fonts nothing at all is written, not even the
    /// descriptor, when there are no used characters or the subset builder returns null.
    /// </summary>
    internal IList<ObjectToken> Write<T>( Stream stream, PdfDocument document, IList<ObjectToken> existingObjectTokens, BiMap<char, T> usedCharacters, SaveOptions saveOptions ) where T : struct, IConvertible
    {
      var newObjectTokens = new List<ObjectToken>();
      if( ObjectReference != null && WriterHelper.IsObjectReferencePartOfList( ObjectReference, existingObjectTokens ) )
        return newObjectTokens;

      ObjectToken fontFileObjectToken = null;

      // First write the TrueTypeFontFile if applicable.
      if( m_trueTypeTables != null )
      {
        if( usedCharacters == null || usedCharacters.Count == 0 )
          return newObjectTokens;

        // The subset is generated from usedCharacters, and its object takes a new indirect
        // reference on each call.
        var tTFBuilder = new TrueTypeSubsetFontFileBuilder( m_trueTypeTables );
        var fontFileData = tTFBuilder.GenerateFontData( usedCharacters );

        if( fontFileData == null )
          return newObjectTokens;

        fontFileObjectToken = WriterHelper.WriteObjectStreamToken( stream, document.GetNewIndirectObjectReference(), fontFileData, saveOptions.WriteContext );
        newObjectTokens.Add( fontFileObjectToken );
      }
      else if( m_embeddedFontFile != null )
      {
        // Dictionary-loaded fonts have their kept stream written as is into a new object; it is
        // not subset.
        fontFileObjectToken = WriterHelper.WriteObjectToken( stream, document.GetNewIndirectObjectReference(), m_embeddedFontFile, saveOptions.WriteContext );
        newObjectTokens.Add( fontFileObjectToken );
      }

      // Then, we write the FontDescriptor.
      // Mandatory
      var fontDescriptorDictionary = new Dictionary<NameToken, IToken>
      {
          { NameToken.Type, NameToken.FontDescriptor },
          { NameToken.FontName, new NameToken( this.FontName ) },
          { NameToken.Flags, new NumberToken( (int)this.Flags ) },
      };

      fontDescriptorDictionary.Add( NameToken.FontBBox, GetBBox( this.FontBox.BottomLeft.X, this.FontBox.BottomLeft.Y, this.FontBox.TopRight.X, this.FontBox.TopRight.Y ) );
      fontDescriptorDictionary.Add( NameToken.ItalicAngle, new NumberToken( this.ItalicAngle ) );
      fontDescriptorDictionary.Add( NameToken.Ascent, new NumberToken( this.Ascent ) );
      fontDescriptorDictionary.Add( NameToken.Descent, new NumberToken( this.Descent ) );
      fontDescriptorDictionary.Add( NameToken.CapHeight, new NumberToken( this.CapHeight ) );
      fontDescriptorDictionary.Add( NameToken.StemV, new NumberToken( this.StemV ) );
      fontDescriptorDictionary.Add( NameToken.XHeight, new NumberToken( this.XHeight ) );

      // Add the TrueType FontFile (if written).
      if( fontFileObjectToken != null )
      {
        // Links the font file under the key it was read from, or under FontFile2 when no key was
        // recorded.
        fontDescriptorDictionary[ m_embeddedFontFileKey ?? NameToken.FontFile2 ] = new IndirectObjectReferenceToken( fontFileObjectToken.IndirectObjectReference );
      }

      //Not required
      if( this.XHeight != 0 )
      {
        // Optional entries from here on are set only when nonzero, so a zero AvgWidth, MaxWidth or
        // FontWeight is left out of the dictionary rather than written as 0.
        fontDescriptorDictionary[ NameToken.XHeight ] = new NumberToken( this.XHeight );
      }

      //Not required
      if( this.AvgWidth != 0 )
      {
        fontDescriptorDictionary[ NameToken.AvgWidth ] = new NumberToken( this.AvgWidth );
      }

      //Not required
      if( this.MaxWidth != 0 )
      {
        fontDescriptorDictionary[ NameToken.MaxWidth ] = new NumberToken( this.MaxWidth );
      }

      //Not required
      if( this.FontWeight != 0 )
      {
        fontDescriptorDictionary[ NameToken.FontWeight ] = new NumberToken( this.FontWeight );
      }

      // We need to write the FontDescriptor object.
      var fontDescriptorObjRef = ( this.ObjectReference != null ) ? this.ObjectReference : document.GetNewIndirectObjectReference();
      // Reuses the descriptor's own object reference when it has one, so objects already pointing
      // at it keep resolving; otherwise a new reference is allocated on each call.
      ObjectToken fontDescriptorObjectToken = WriterHelper.WriteObjectToken( stream, fontDescriptorObjRef, new DictionaryToken( fontDescriptorDictionary ), saveOptions.WriteContext );
      newObjectTokens.Add( fontDescriptorObjectToken );

      return newObjectTokens;
    }

    /// <summary>
    /// Maps the character to a glyph index through the disk font's metrics, then looks up that
    /// glyph's advance width. Returns 0 for dictionary-loaded descriptors, which have no such
    /// metrics.
    /// </summary>
    internal double GetAdvanceWidthFromGlyph( char c )
    {
      if( m_metrics == null )
        return 0;

      int cmapIndex = m_metrics.GetGlyphIndex( c );
      var width = m_metrics.GetAdvanceWidthFromGlyphIndex( cmapIndex );

      return width;
    }

    internal int GetUnitsPerEm()
    {
      return m_metrics?.UnitsPerEm ?? 1000; // 1000 is default value if metrics are unavailable.
    }

    /// <summary>
    /// True when Write would emit some font file: a subset for disk fonts or the kept stream for
    /// dictionary fonts.
    /// </summary>
    internal bool CanWriteEmbeddedFontFile
    {
      get
      {
        return this.CanWriteTrueTypeFontFile || m_embeddedFontFile != null;
      }
    }
    internal bool CanWriteTrueTypeFontFile
    {
      get
      {
        return m_trueTypeTables != null;
      }
    }

    /// <summary>
    /// True only when a stream was kept and it was found under exactly this key.
    /// </summary>
    internal bool HasEmbeddedFontFileKey( NameToken fontFileKey )
    {
      if( fontFileKey == null )
        throw new ArgumentNullException( nameof( fontFileKey ) );

      return m_embeddedFontFile != null && m_embeddedFontFileKey != null && m_embeddedFontFileKey.Equals( fontFileKey );
    }

    /// <summary>
    /// Matches the Subtype entry of a kept FontFile3 stream against any of the given names, using
    /// exact case-sensitive comparison. Returns false when there is no FontFile3 stream or its
    /// Subtype is missing or not a name.
    /// </summary>
    internal bool HasFontFile3Subtype( params string[] subtypes )
    {
      if( subtypes == null )
        throw new ArgumentNullException( nameof( subtypes ) );

      // No FontFile3? Not the right subtype, regardless of the FontFile3's subtype.
      if( !HasEmbeddedFontFileKey( NameToken.FontFile3 ) )
        return false;

      IToken subtypeToken;
      if( !m_embeddedFontFile.StreamDictionary.TryGetValue( NameToken.Subtype, out subtypeToken ) || !( subtypeToken is NameToken ) )
        return false;

      var subtypeNameToken = (NameToken)subtypeToken;

      return subtypes.Any( subtype => subtypeNameToken.Data == subtype );
    }

    /// <summary>
    /// Reads fsType, the OS/2 embedding-permission field, from the disk font or from the decoded
    /// embedded font. Returns false, with fsType 0, when no tables can be obtained or OS/2 is
    /// missing.
    /// </summary>
    internal bool TryGetFsType( out int fsType )
    {
      fsType = 0;

      IDictionary<string, TrueTypeTable> tables;
      if( !TryGetTrueTypeTables( out tables ) )
        return false;

      TrueTypeTable table;
      if( !tables.TryGetValue( "OS/2", out table ) || !( table is OS2Table ) )
        return false;

      var os2Table = (OS2Table)table;
      fsType = os2Table.FsType;

      return true;
    }

    /// <summary>
    /// Returns false when the glyph count cannot be read. Otherwise exists is true only for ids 1
    /// through NumGlyphs - 1, so glyph 0 counts as absent; with 250 glyphs, ids 1 to 249 exist and
    /// 250 does not.
    /// </summary>
    internal bool TryValidateGlyphIdExists( int glyphId, out bool exists )
    {
      exists = false;

      int glyphCount;
      if( !TryGetGlyphCount( out glyphCount ) )
        return false;

      exists = ( glyphId > 0 && glyphId < glyphCount );

      return true;
    }

    /// <summary>
    /// Unlike GetAdvanceWidthFromGlyph, this also works for dictionary fonts by falling back to
    /// metrics built from the embedded stream. An id of 0 or below returns false with width 0.
    /// </summary>
    internal bool TryGetAdvanceWidthFromGlyphId( int glyphId, out double width )
    {
      width = 0;

      TrueTypeMetrics metrics;
      if( !TryGetTrueTypeMetrics( out metrics ) || ( glyphId <= 0 ) )
        return false;

      width = metrics.GetAdvanceWidthFromGlyphIndex( glyphId );

      return true;
    }

    /// <summary>
    /// Returns false only when no TrueType tables can be obtained. A true result with a null
    /// missingTable means every name in m_requiredTrueTypeTableNames is present; otherwise
    /// missingTable is the first absent name in list order.
    /// </summary>
    internal bool TryGetMissingTrueTypeRequiredTable( out string missingTable )
    {
      missingTable = null;

      IDictionary<string, TrueTypeTable> tables;
      if( !TryGetTrueTypeTables( out tables ) )
        return false;

      foreach( var tableName in m_requiredTrueTypeTableNames )
      {
        if( !tables.ContainsKey( tableName ) )
        {
          missingTable = tableName;
          break;
        }
      }

      return true;
    }

    #region Private Methods
    /// <summary>
    /// Builds the FontBBox array in the order xMin, yMin, xMax, yMax.
    /// </summary>
    private static ArrayToken GetBBox( double xMin, double yMin, double xMax, double yMax )
    {
      var bBoxTokens = new List<IToken>()
      {
        new NumberToken(xMin),
        new NumberToken(yMin),
        new NumberToken(xMax),
        new NumberToken(yMax)
      };

      return new ArrayToken( bBoxTokens );
    }

    /// <summary>
    /// Looks up one font file key and follows an indirect reference through objectFinder. It
    /// succeeds only if the final token is a stream, and then both outputs are set. Both outputs
    /// are null on failure, so the caller's next try starts clean.
    /// </summary>
    private bool TrySetEmbeddedFontFile( IDictionary<NameToken, IToken> fontDictionary, IObjectFinder objectFinder, NameToken fontFileKey, out StreamToken embeddedFontFile, out NameToken embeddedFontFileKey )
    {
      if( fontDictionary == null )
        throw new ArgumentNullException( nameof( fontDictionary ) );
      if( objectFinder == null )
        throw new ArgumentNullException( nameof( objectFinder ) );

      embeddedFontFile = null;
      embeddedFontFileKey = null;

      IToken token;
      if( !fontDictionary.TryGetValue( fontFileKey, out token ) )
        return false;

      var asIndirectObjectRefToken = token as IndirectObjectReferenceToken;
      if( asIndirectObjectRefToken != null )
        token = objectFinder.GetIndirectObject( asIndirectObjectRefToken.Data ).Data;

      var asStreamToken = token as StreamToken;
      if( asStreamToken != null )
      {
        embeddedFontFile = asStreamToken;
        embeddedFontFileKey = fontFileKey;

        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Prefers the disk metrics, then the cached embedded metrics. Embedded metrics are built and
    /// cached from the decoded tables only on the first call that needs them.
    /// </summary>
    private bool TryGetTrueTypeMetrics( out TrueTypeMetrics metrics )
    {
      metrics = m_metrics;

      if( metrics != null )
        return true;

      metrics = m_embeddedTrueTypeMetrics;

      if( metrics != null )
        return true;

      IDictionary<string, TrueTypeTable> embeddedTables;
      if( !TryGetTrueTypeTables( out embeddedTables ) )
        return false;

      m_embeddedTrueTypeMetrics = new TrueTypeMetrics( embeddedTables );
      metrics = m_embeddedTrueTypeMetrics;

      return true;
    }

    /// <summary>
    /// Uses the same order of preference for tables. Embedded data is decoded and parsed only for a
    /// FontFile2 stream or a FontFile3 stream with Subtype OpenType; any other kept stream yields
    /// false.
    /// </summary>
    private bool TryGetTrueTypeTables( out IDictionary<string, TrueTypeTable> tables )
    {
      tables = m_trueTypeTables;

      if( tables != null )
        return true;

      tables = m_embeddedTrueTables;

      if( tables != null )
        return true;

      if( m_embeddedFontFile == null )
        return false;

      if( !HasEmbeddedFontFileKey( NameToken.FontFile2 ) && !HasFontFile3Subtype( "OpenType" ) )
        return false;

      var embeddedFontFileData = m_embeddedFontFile.Decode();

      m_embeddedTrueTables = TrueTypeFontScanner.GetTables( new TrueTypeFontBytes( embeddedFontFileData ) );
      tables = m_embeddedTrueTables;

      return ( tables != null );
    }

    /// <summary>
    /// The glyph count comes from NumGlyphs of the maxp table; returns false when that table is
    /// missing or of another type.
    /// </summary>
    private bool TryGetGlyphCount( out int glyphCount )
    {
      glyphCount = 0;

      IDictionary<string, TrueTypeTable> tables;
      if( !TryGetTrueTypeTables( out tables ) )
        return false;

      TrueTypeTable table;
      if( !tables.TryGetValue( "maxp", out table ) || !( table is MaximumProfileTable ) )
        return false;

      var mpTable = (MaximumProfileTable)table;

      glyphCount = mpTable.NumGlyphs;

      return true;
    }

    /// <summary>
    /// Checked in order by TryGetMissingTrueTypeRequiredTable, so the first missing entry here is
    /// the one reported; glyf and loca are checked like the others.
    /// </summary>
    static readonly string[] m_requiredTrueTypeTableNames = new[]
    {
      // Source: https://docs.microsoft.com/en-us/typography/opentype/spec/recom
      "cmap",
      "head",
      "hhea",
      "hmtx",
      "maxp",
      "name",
      "OS/2",
      "post",

      // The tables below are optional, but tend to be present anyway.
      "glyf",
      "loca",
    };
    #endregion
  }
}
