/*
 * Represents one of the fourteen standard Type 1 fonts, whose glyph widths, ascent and descent
 * come from gzip-compressed AFM metric resources embedded in the assembly, not from the PDF.
 * Metrics are parsed on the first request for a font name and kept in a static dictionary guarded
 * by a lock, so every instance of the same font shares one parsed table. A width lookup goes from
 * character code through the font's encoding to a glyph name, then into the name-to-width table
 * built from those metrics. On save, a font already present in the document is rewritten together
 * with the objects it references; otherwise a minimal Font dictionary naming the base font and
 * encoding is emitted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.IO.Compression;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Font backed entirely by built-in metrics; it never supplies a ToUnicode CMap.
  /// </summary>
  class Type1StandardFont : Font
  {
    /// <summary>
    /// Builds a new font for the given standard type. The name lookup and the metric load both
    /// happen here, so an unmapped type or an unreadable resource surfaces as an exception during
    /// construction.
    /// </summary>
    internal Type1StandardFont( StandardFontType standardFontType )
    {
      Name = FontStandardNameMapping[ standardFontType ];
      Widths = GetWidthsFromMetrics( Name );

			// ZapfDingbats and Symbol each get their own encoding; every other
			// standard font uses WinAnsiEncoding, whose name is also what Write puts in the
			// Encoding entry.
			if( standardFontType == StandardFontType.ZapfDingbats )
				Encoding = ZapfDingbatsEncoding.Instance;
			else if( standardFontType == StandardFontType.Symbol )
				Encoding = SymbolEncoding.Instance;
			else
				Encoding = WinAnsiEncoding.Instance;
    }

    /// <summary>
    /// Builds the font from a dictionary read out of an existing PDF. Widths still come only from
    /// the bundled metrics for BaseFont, so only the fourteen standard names can load.
    /// </summary>
    internal Type1StandardFont( IObjectFinder objectFinder,
                                IDictionary<NameToken, IToken> fontDictionary,
                                IndirectObjectReference reference )
      : base( objectFinder, fontDictionary, reference )
    {
      if( fontDictionary == null )
        throw new ArgumentNullException( nameof( fontDictionary ) );

      IToken firstCharNameTokenObject;
      // Dictionaries that carry their own Widths array are refused, because widths here come only
      // from the bundled metrics.
      if( fontDictionary.TryGetValue( NameToken.Widths, out firstCharNameTokenObject ) )
        throw new NotSupportedException( "Type1StandardFont with Widths is not supported." );

      // BaseFont must be present and must be a name; its text is the key into the metric
      // resources, for example Helvetica-Bold.
      if( !fontDictionary.TryGetValue( NameToken.BaseFont, out IToken baseFontToken )
        || !( baseFontToken is NameToken baseFontNameToken ) )
        throw new InvalidDataException( "Type1Font can't find BaseFont." );

      // A base font name outside the standard set makes the metric load throw
      // NotSupportedException.
      Widths = GetWidthsFromMetrics( baseFontNameToken.Data );

      // StandardEncoding is only the fallback when Encoding is still null after the base
      // constructor; Symbol, saved without an Encoding entry, falls back to its own.
      if( Encoding == null )
        Encoding = baseFontNameToken.Data == "Symbol" ? (FontEncoding)SymbolEncoding.Instance : StandardEncoding.Instance;
    }

    internal override string SubType => SubTypeName;

    /// <summary>
    /// Glyph name to advance width, in the thousandths-of-em units of the AFM data; set once in
    /// each constructor.
    /// </summary>
    IDictionary<string, double> Widths
    {
      get;
    }

    /// <summary>
    /// Always null: mapping for this font goes through the encoding and glyph names, not through a
    /// CMap.
    /// </summary>
    internal override ToUnicodeCMap GetToUnicodeCMap( IDictionary<NameToken, IToken> fontDictionary, IObjectFinder objectFinder )
    {
      return null;
    }

    /// <summary>
    /// Resolves a width in two steps: the encoding turns the code into a glyph name, then that name
    /// is looked up in Widths. With WinAnsiEncoding, code 65 gives the name A, whose width is the
    /// WX value from the metric line for A. A missing encoding, an unencoded code or an unknown
    /// name each throw InvalidDataException.
    /// </summary>
    internal override double GetCharacterWidth( int characterCode )
    {
      if( Encoding == null )
        throw new InvalidDataException( "encoding was not found for Type1Font." );

      if( !Encoding.TryGetName( characterCode, out string characterName ) )
        throw new InvalidDataException( "character " + characterCode + " is not included in the encoding." );

      // .notdef is measured as space, so an unmapped slot still advances by a real width instead
      // of failing the name lookup.
      if( characterName == ".notdef" )
        characterName = "space";

      if( !Widths.TryGetValue( characterName, out double characterWidth ) )
        throw new InvalidDataException( "width of character " + characterName + " can't be found in the widths value of this Type1Font." );

      return characterWidth;
    }

    /// <summary>
    /// Ascent and descent come from the Ascender and Descender header lines of the cached metrics;
    /// they are 0 when those lines are absent or cannot be parsed.
    /// </summary>
    internal override double GetAscent()
    {
      return GetFontMetrics( Name ).Ascent;
    }

    internal override double GetDescent()
    {
      return GetFontMetrics( Name ).Descent;
    }

    /// <summary>
    /// The font's encoding gives the code of the glyph named for the character: 'é' is 233 in
    /// WinAnsiEncoding. A character the encoding does not name, such as 'a' for Symbol's alpha,
    /// falls back to the metric entry whose built-in code equals its numeric value. Returns 0 when
    /// neither matches.
    /// </summary>
    internal override byte GetByteFromCharacter( char character )
    {
      if( Encoding != null && Encoding.TryGetUnicode( character.ToString(), out int code ) )
        return (byte)code;

      var kvp = GetFontMetrics( Name ).Characters.FirstOrDefault( keyValuePair => keyValuePair.Value.Code == character );
      if( kvp.Equals( default( KeyValuePair<string, FontStandardMetricsCharacter> ) ) )
        return 0;

      return (byte)kvp.Value.Code;
    }

    /// <summary>
    /// Writes the base objects first, then either re-serialises the font object already in the
    /// document or writes a new Font dictionary under ObjectReference. The returned list holds
    /// every token written by this call.
    /// </summary>
    internal override IList<ObjectToken> Write( Stream stream, PdfDocument document, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
    {
      var objectTokens = base.Write( stream, document, existingObjectTokens, saveOptions );
      if( ( ObjectReference != null ) && ( document.ObjectFinder.IsIndirectObjectExists( ObjectReference ) ) )
      {
        // The object was already written earlier in this save, and writing it again would emit it
        // twice.
        if( WriterHelper.IsObjectReferencePartOfList( ObjectReference, existingObjectTokens ) )
          return objectTokens;

        var existingObjectToken = document.ObjectFinder.GetIndirectObject( ObjectReference );
        if( existingObjectToken == null )
          throw new InvalidDataException( "Can't find font object " + ObjectReference );

        // Objects referenced from the existing font dictionary are written first. Both the earlier
        // tokens and this call's tokens are passed in, so none of them is emitted again.
        foreach( var objectToken in WriterHelper.WriteIndirectObjectReferences( stream, document, existingObjectToken.Data, existingObjectTokens.Concat( objectTokens ).ToList(), saveOptions ) )
          objectTokens.Add( objectToken );

        // The cleaned copy of the dictionary, not the raw data, is what gets written.
        var cleanTokenData = WriterHelper.CleanTokenForSave( document, existingObjectToken.Data, saveOptions );

        objectTokens.Add( WriterHelper.WriteObjectToken( stream, ObjectReference, cleanTokenData, saveOptions.WriteContext ) );
      }
      else
      {
        // Minimal standard-font dictionary with no widths, descriptor or font program, since PDF
        // readers supply these for the standard fonts by name.
        var dict = new Dictionary<NameToken, IToken>
        {
          { NameToken.Type, NameToken.Font },
          { NameToken.Subtype, NameToken.Type1 },
          { NameToken.BaseFont, new NameToken( Name ) },
          { NameToken.Encoding, new NameToken( Encoding.Name ) },
        };
        // Symbol's own encoding has no PDF name: without an Encoding entry, readers use it.
        if( Encoding is SymbolEncoding )
          dict.Remove( NameToken.Encoding );
        var fontObjectToken = WriterHelper.WriteObjectToken( stream, ObjectReference, new DictionaryToken( dict ), saveOptions.WriteContext );
        objectTokens.Add( fontObjectToken );
      }

      return objectTokens;
    }

    /// <summary>
    /// Flattens the metrics into a glyph-name-to-width table sized to the character count. A null
    /// or empty name throws before any resource is touched.
    /// </summary>
    static Dictionary<string, double> GetWidthsFromMetrics( string fontName )
    {
      if( string.IsNullOrEmpty( fontName ) )
        throw new ArgumentNullException( nameof( fontName ) );

      FontStandardMetrics fontStandardMetrics = GetFontMetrics( fontName );
      Dictionary<string, double> widths = new Dictionary<string, double>( fontStandardMetrics.Characters.Count );

      foreach( var kvp in fontStandardMetrics.Characters )
        widths[ kvp.Value.Name ] = kvp.Value.Width;

      return widths;
    }

    /// <summary>
    /// Code to glyph name from the font's metrics, for fonts whose built-in encoding is their own
    /// (entries with code -1 are not encoded).
    /// </summary>
    internal static Dictionary<int, string> GetBuiltInEncodingTable( string fontName )
    {
      var table = new Dictionary<int, string>();
      foreach( var kvp in GetFontMetrics( fontName ).Characters )
      {
        if( kvp.Value.Code >= 0 )
          table[ kvp.Value.Code ] = kvp.Value.Name;
      }

      return table;
    }

    /// <summary>
    /// Lazy, thread-safe cache. The lock on the static dictionary's SyncRoot makes check, load and
    /// add one atomic step, so concurrent callers asking for the same name parse the resource once.
    /// A null from the loader means the character section never ended, and it becomes
    /// InvalidDataException.
    /// </summary>
    static FontStandardMetrics GetFontMetrics( string fontStandardMetricsName )
    {
      lock( ( (ICollection)FontStandardMetrics ).SyncRoot )
      {
        FontStandardMetrics fontMetrics;
        if( !FontStandardMetrics.TryGetValue( fontStandardMetricsName, out fontMetrics ) )
        {
          fontMetrics = LoadFontStandardMetrics( fontStandardMetricsName ) ??
            throw new InvalidDataException( "Can't load FontStandardMetrics for " + fontStandardMetricsName );
          FontStandardMetrics.Add( fontStandardMetricsName, fontMetrics );
        }

        return fontMetrics;
      }
    }

    /// <summary>
    /// Only names listed in FontStandardMetricsNames can be loaded; any other name throws
    /// NotSupportedException.
    /// </summary>
    static FontStandardMetrics LoadFontStandardMetrics( string fontStandardMetricsName )
    {
			if( !FontStandardMetricsNames.TryGetValue( fontStandardMetricsName, out var resourceName ) )
        throw new NotSupportedException( "Type1Font " + fontStandardMetricsName + " is not supported as a Standard Font for metrics." );

			return DecompressResource(resourceName);				
    }

    /// <summary>
    /// Reads the compressed AFM resource line by line. Before StartCharMetrics only the Ascender
    /// and Descender lines are used; after it, each line becomes one character entry until
    /// EndCharMetrics, where the entry count must match the announced count. Returns null if the
    /// stream ends before EndCharMetrics.
    /// </summary>
    static FontStandardMetrics DecompressResource( string resourceName )
    {
      using( GZipStream gzipStream = new GZipStream( Assembly.GetExecutingAssembly().GetManifestResourceStream( resourceName ), CompressionMode.Decompress ) )
      {
        using( StreamReader streamReader = new StreamReader( gzipStream ) )
        {
          FontStandardMetrics fontMetrics = new FontStandardMetrics();
          // Zero means the header is still being read; the non-zero count from StartCharMetrics is
          // what switches the loop to parsing character lines.
          int expectedCouldNumberOfCharacterMetrics = 0;
          while( !streamReader.EndOfStream )
          {
            string currentLine = streamReader.ReadLine();

            if( 0 != expectedCouldNumberOfCharacterMetrics )
            {
              if( currentLine.StartsWith( "EndCharMetrics" ) )
              {
                // Any mismatch with the announced count throws, whether there are too few entries
                // or too many.
                if( fontMetrics.Characters.Count != expectedCouldNumberOfCharacterMetrics )
                  throw new InvalidDataException( "FontStandardMetrics contains less Characters than expected." );
                return fontMetrics;
              }

              // From: https://adobe-type-tools.github.io/font-tech-notes/pdfs/5004.AFM_Spec.pdf
              // The standard metrics associated with each character in a nominal font are the
              // unique character code, character name, horizontal dimension of the character width (WX),
              // and bounding box (B).The syntax of a character metrics (CharMetrics) entry is as follows
              // (where all x, y notations are integers in floating point notation):
              // C 68; WX 722; N H; B 71 0 651 718 ;
              // The metrics value represented by WX is a numeric width value in the general range of 0 to 1000 units.
              // The B value, or bounding box, uses the coordinate (0,0) as a reference point; its four comma - separated values are x, y, X, and Y, respectively.
              // The x, y values define the lower left corner of the box and the X, Y values define the upper right corner of the box.
              // Thus, in the word wristwatch, the letters a and c have nonempty bounding boxes, but there is no bounding box associated with the space character.
              var charMetricsParts = currentLine.TrimEnd( ';' ).Split( ';' );
              // Trace for the sample line above: trimming the final ';' and splitting gives four
              // parts, which become C68, WX722, NH and 'B 71 0 651 718' after space handling, so
              // the entry has Code 68, Width 722 and Name H. Parts beyond the fourth, such as
              // ligature entries, are ignored.
              if( charMetricsParts.Length < 4 )
                throw new InvalidDataException( "A character in asm FontStandardMetrics should contains at least 4 parts : code - Width - Name - Box" );

              charMetricsParts[ 0 ] = charMetricsParts[ 0 ].Replace( " ","" );
              if( !charMetricsParts[ 0 ].StartsWith( "C" ) )
                throw new InvalidDataException( "A character in asm FontStandardMetrics's first part should start with C." );

              charMetricsParts[ 1 ] = charMetricsParts[ 1 ].Replace( " ","" );
              if( !charMetricsParts[ 1 ].StartsWith( "WX" ) )
                throw new InvalidDataException( "A character in asm FontStandardMetrics's second part should start with WX." );

              charMetricsParts[ 2 ] = charMetricsParts[ 2 ].Replace( " ","" );
              if( !charMetricsParts[ 2 ].StartsWith( "N" ) )
                throw new InvalidDataException( "A character in asm FontStandardMetrics's third part should start with N." );

              // Only the outer spaces are trimmed here, because the inner spaces separate the four
              // box numbers.
              charMetricsParts[ 3 ] = charMetricsParts[ 3 ].Trim( ' ' );
              if( !charMetricsParts[ 3 ].StartsWith( "B" ) )
                throw new InvalidDataException( "A character in asm FontStandardMetrics's fourth part should start with B." );

              FontStandardMetricsCharacter character = new FontStandardMetricsCharacter();
              // Substring drops the prefix letters: one character for C and N, two for WX, and two
              // for 'B ' in the box part.
              character.Code = int.Parse( charMetricsParts[ 0 ].Substring( 1 ).Trim() );
              character.Width = double.Parse( charMetricsParts[ 1 ].Substring( 2 ).Trim(), CultureInfo.InvariantCulture );
              character.Name = charMetricsParts[ 2 ].Substring( 1 ).Trim();
              string[] boundingBox = charMetricsParts[ 3 ].Substring( 2 ).Split( ' ' );
              if( boundingBox.Length != 4 )
                throw new InvalidDataException( "A character in asm FontStandardMetrics's bounding box should contain 4 values." );
              double x = double.Parse( boundingBox[ 0 ], CultureInfo.InvariantCulture );
              double y = double.Parse( boundingBox[ 1 ], CultureInfo.InvariantCulture );
              double upperX = double.Parse( boundingBox[ 2 ], CultureInfo.InvariantCulture );
              double upperY = double.Parse( boundingBox[ 3 ], CultureInfo.InvariantCulture );
              // Converted to left, top, width and height: the sample box 71 0 651 718 gives (71,
              // 718, 580, 718).
              character.BoundingBox = new Rectangle( x, upperY, upperX - x, upperY - y );
              // Add throws on a repeated glyph name, so each name maps to exactly one entry.
              fontMetrics.Characters.Add( character.Name, character );
            }
            else
            {
              // 'StartCharMetrics' is 16 characters long, so Substring(16) leaves only the count;
              // 'StartCharMetrics 315' gives 315. The Ascender and Descender lines are matched
              // ignoring case.
              if( currentLine.StartsWith( "StartCharMetrics" ) )
                expectedCouldNumberOfCharacterMetrics = int.Parse( currentLine.Substring( 16 ).Trim() );
              else if( currentLine.StartsWith( "Ascender", StringComparison.OrdinalIgnoreCase ) )
								fontMetrics.Ascent = GetAscentDescentValue(currentLine);
              else if( currentLine.StartsWith( "Descender", StringComparison.OrdinalIgnoreCase ) )
								fontMetrics.Descent = GetAscentDescentValue(currentLine);
            }
          }
        }
      }
      return null;
    }

	/// <summary>
	/// Takes the second whitespace-separated token as an invariant-culture number, so 'Ascender
	/// 718' gives 718. Null, empty, too-short or non-numeric lines give 0.
	/// </summary>
	private static double GetAscentDescentValue( string currentLine )
	{
		if(string.IsNullOrEmpty(currentLine))
			return 0;
			
		var parts = currentLine.Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );
		if(parts.Length >= 2 && double.TryParse( parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
			return number;
		
		return 0;
	}

    /// <summary>
    /// Maps each standard font type to the PostScript name used both as BaseFont and as the metrics
    /// key; TimesBoldOblique maps to Times-BoldItalic.
    /// </summary>
    internal static readonly Dictionary<StandardFontType, string> FontStandardNameMapping = new Dictionary<StandardFontType, string>
    {
			// Standard Documentation https://www.adobe.com/content/dam/acom/en/devnet/font/pdfs/5005.Core14_AdditionalInfo.pdf
			
      { StandardFontType.Courier, "Courier" },
      { StandardFontType.CourierBold, "Courier-Bold" },
      { StandardFontType.CourierBoldOblique, "Courier-BoldOblique" },
      { StandardFontType.CourierOblique, "Courier-Oblique" },
      { StandardFontType.Helvetica, "Helvetica" },
      { StandardFontType.HelveticaBold, "Helvetica-Bold" },
      { StandardFontType.HelveticaBoldOblique, "Helvetica-BoldOblique" },
      { StandardFontType.HelveticaOblique, "Helvetica-Oblique" },
      { StandardFontType.Symbol, "Symbol" },
      { StandardFontType.TimesBold, "Times-Bold" },
      { StandardFontType.TimesBoldOblique, "Times-BoldItalic" },
      { StandardFontType.TimesItalic, "Times-Italic" },
      { StandardFontType.TimesRoman, "Times-Roman" },
      { StandardFontType.ZapfDingbats, "ZapfDingbats" },
    };

    /// <summary>
    /// The keys reuse FontStandardNameMapping, which must stay declared above this field because
    /// static initializers run in textual order. The values are manifest resource names of the gzip
    /// AFM files.
    /// </summary>
    static readonly Dictionary<string, string> FontStandardMetricsNames = new Dictionary<string, string>
    {
      { FontStandardNameMapping[ StandardFontType.Courier ], "Xceed.PdfLibrary.NET.Resources.Courier.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.CourierBold ], "Xceed.PdfLibrary.NET.Resources.Courier-Bold.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.CourierBoldOblique ], "Xceed.PdfLibrary.NET.Resources.Courier-BoldOblique.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.CourierOblique ], "Xceed.PdfLibrary.NET.Resources.Courier-Oblique.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.Helvetica ], "Xceed.PdfLibrary.NET.Resources.Helvetica.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.HelveticaBold ], "Xceed.PdfLibrary.NET.Resources.Helvetica-Bold.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.HelveticaBoldOblique ], "Xceed.PdfLibrary.NET.Resources.Helvetica-BoldOblique.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.HelveticaOblique ], "Xceed.PdfLibrary.NET.Resources.Helvetica-Oblique.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.Symbol ], "Xceed.PdfLibrary.NET.Resources.Symbol.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.TimesBold ], "Xceed.PdfLibrary.NET.Resources.Times-Bold.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.TimesBoldOblique ], "Xceed.PdfLibrary.NET.Resources.Times-BoldItalic.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.TimesItalic ], "Xceed.PdfLibrary.NET.Resources.Times-Italic.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.TimesRoman ], "Xceed.PdfLibrary.NET.Resources.Times-Roman.afm.gz" },
      { FontStandardNameMapping[ StandardFontType.ZapfDingbats ], "Xceed.PdfLibrary.NET.Resources.ZapfDingbats.afm.gz"},
    };

    /// <summary>
    /// Shared parse cache for all instances, keyed by font name; it is only touched under its
    /// SyncRoot lock in GetFontMetrics.
    /// </summary>
    static readonly Dictionary<string, FontStandardMetrics> FontStandardMetrics = new Dictionary<string, FontStandardMetrics>();
    internal const StandardFontType DefaultFont = StandardFontType.TimesRoman;
    internal const double DefaultFontSize = 11;
    internal const string SubTypeName = "Type1Standard"; 
  }
}
