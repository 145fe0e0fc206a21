/*
 * Turns the parsed tables of one TrueType font into the numbers a PDF font descriptor and its
 * width array need. The constructor looks up the name, head, post, hhea, OS/2, cmap and hmtx
 * tables by tag. It fails at once if any of them is missing or has the wrong type, then caches the
 * default cmap subtable and the 1000-per-em scale. The properties read single fields from these
 * cached tables and, for lengths, multiply by Scale and round. A glyph lookup goes from a
 * character through the cached cmap subtable to a glyph index, and from that index into the hmtx
 * metrics.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Captures the most-relevant TrueType metrics required to populate a PDF FontDescriptor.
  /// </summary>
  internal sealed class TrueTypeMetrics
  {
    /// <summary>
    /// Kept after construction because GetHorizontalAdvancedWidths looks up the 'hmtx' entry again
    /// by tag instead of using the cached table field.
    /// </summary>
    private readonly IDictionary<string, TrueTypeTable> m_tables;

    private readonly CMapTable m_cmapTable;
    private readonly HeaderTable m_headerTable;
    private readonly PostScriptTable m_postScriptTable;
    private readonly HorizontalHeaderTable m_horizontalHeaderTable;
    private readonly OS2Table m_os2Table;
    private readonly HorizontalMetricsTable m_horizontalMetricsTable;

    /// <summary>
    /// Chosen once in the constructor and never null afterwards, so GetGlyphIndex can call it
    /// without a check.
    /// </summary>
    private readonly CMapSubTable m_defaultCMapSubTable;

    /// <summary>
    /// Initializes a new instance of the <see cref="TrueTypeMetrics"/> instance.
    /// </summary>
    /// <param name="tables">The tables of the TrueType font.</param>
    /// <exception cref="ArgumentNullException">Thrown if <paramref name="tables"/> is null.</exception>
    /// <exception cref="ArgumentException">Thrown if <paramref name="tables"/> is empty.</exception>
    internal TrueTypeMetrics(IDictionary<string, TrueTypeTable> tables)
    {
      if ( tables == null )
        throw new ArgumentNullException( "tables" );

      // An empty dictionary is rejected here, so the caller gets an ArgumentException instead of
      // the first missing-table failure below.
      if ( tables.Count == 0 )
        throw new ArgumentException( "tables must not be empty.", "tables" );

      m_tables = tables;

      // The name table is looked up first, so when several tables are missing the error names the
      // NameTable. Each lookup throws InvalidDataException when the tag is absent or holds a table
      // of another type.
      this.Name = this.GetRequiredTable<NameTable>( "name", "NameTable" ).PostScriptName;

      m_headerTable = this.GetRequiredTable<HeaderTable>( "head", "HeaderTable" );
      m_postScriptTable = this.GetRequiredTable<PostScriptTable>( "post", "PostScriptTable" );
      m_horizontalHeaderTable = this.GetRequiredTable<HorizontalHeaderTable>( "hhea", "HorizontalHeaderTable" );
      m_os2Table = this.GetRequiredTable<OS2Table>( "OS/2", "OS2Table" );
      m_cmapTable = this.GetRequiredTable<CMapTable>( "cmap", "CMapTable" );
      m_horizontalMetricsTable = this.GetRequiredTable<HorizontalMetricsTable>( "hmtx", "HorizontalMetricsTable" );

      m_defaultCMapSubTable = m_cmapTable.GetDefaultSubTable();

      // A font whose cmap has no usable default subtable is rejected, because character-to-glyph
      // lookups depend on it.
      if ( m_defaultCMapSubTable == null )
        throw new InvalidDataException( "CMapTable.GetDefaultSubTable() returned null." );

      this.UnitsPerEm = m_headerTable.UnitsPerEm;

      // UnitsPerEm is the divisor of Scale, so zero or a negative value is refused before the
      // division below.
      if ( this.UnitsPerEm <= 0 )
        throw new InvalidDataException( "Invalid UnitsPerEm in HeaderTable." );

      // Converts font units to the 1000-unit PDF glyph space. For example, with UnitsPerEm 2048
      // the scale is about 0.48828, so an hhea ascent of 1854 becomes 905.27 and Ascent reports
      // 905.
      this.Scale = 1000.0 / this.UnitsPerEm;
    }

    /// <summary>
    /// Displacement from the baseline of the highest ascender, scaled to the common PDF metrics space (1000 units).
    /// </summary>
    internal double Ascent
    {
      get
      {
        return Math.Round( m_horizontalHeaderTable.Ascent * this.Scale );
      }
    }

    /// <summary>
    /// Average width of glyphs, scaled to the PDF metrics space (1000 units).
    /// </summary>
    internal double AvgWidth
    {
      get
      {
        return Math.Round( m_os2Table.XAvgCharWidth * this.Scale );
      }
    }

    /// <summary>
    /// Displacement from the baseline to the top of uppercase ASCII glyphs, scaled to the PDF metrics
    /// space (1000 units). When the OS/2 Table is version 2 or higher and its sCapHeight value
    /// is available, this value is used. Otherwise, the value reported in the OS/2 Table corresponding
    /// to the typographic ascender is used.
    /// </summary>
    internal double CapHeight
    {
      get
      {
        // For example, an sCapHeight of 1467 at 2048 units per em gives 716.3, which is returned
        // as 716.
        return Math.Round( ( m_os2Table is OS2_V2Table ? ( ( OS2_V2Table ) m_os2Table ).SCapHeight : m_os2Table.STypoAscender ) * this.Scale );
      }
    }

    /// <summary>
    /// Font weight class. This value corresponds to the usWeightClass field in the OS/2 Table.
    /// </summary>
    internal ushort FontWeight
    {
      get
      {
        return m_os2Table.UsWeightClass;
      }
    }

    /// <summary>
    /// Displacement from the baseline of the lowest descender, scaled to the common PDF metrics space (1000 units).
    /// </summary>
    internal double Descent
    {
      get
      {
        // The sign from hhea is kept, so a descender below the baseline gives a negative value.
        return Math.Round( m_horizontalHeaderTable.Descent * this.Scale );
      }
    }

    /// <summary>
    /// Italic slope angle in degrees, measured clockwise from vertical. This value corresponds to the
    /// italicAngle field in the 'post' table, i.e., 0 for for upright fonts and negative for fonts that
    /// have the top of their letters slanted toward the right..
    /// </summary>
    internal double ItalicAngle
    {
      get
      {
        return m_postScriptTable.ItalicAngle;
      }
    }

    /// <summary>
    /// Name of the font.
    /// </summary>
    internal string Name { get; }

    /// <summary>
    /// A constant used to scale metrics from TrueType units to PDF metrics units.
    /// </summary>
    internal double Scale { get; }

    /// <summary>
    /// Thickness of dominant vertical stems, scaled to the PDF metrics space (1000 units). The
    /// default assumption that it is equal to uercase I-bar stems (usWeightClass corresponds to
    /// normal stems).
    /// </summary>
    internal double StemV
    {
      get
      {
        // Maps the weight class linearly, so 100 gives 50 and 900 gives 200. For 400 the result is
        // 50 + 300/800*150 = 106.25, rounded to 106. For 700 it is 162.5, which Math.Round's
        // default to-even rounding makes 162.
        return Math.Round( 50 + ( m_os2Table.UsWeightClass - 100.0 ) / 800 * 150 );
      }
    }

    /// <summary>
    /// Number of units per em square (em is the size of a typical capital letter)
    /// </summary>
    internal int UnitsPerEm { get; }

    /// <summary>
    /// Displacement from the baseline to the top of lowercase glyphs, scaled to the PDF metrics
    /// space (1000 units). If the OS/2 Table is not version 2 or higher, 0 is returned.
    /// </summary>
    internal double XHeight
    {
      get
      {
        return Math.Round( ( m_os2Table is OS2_V2Table ? ( ( OS2_V2Table ) m_os2Table ).SxHeight : 0d ) * this.Scale );
      }
    }

    /// <summary>
    /// Minimum x for any character, scaled to the PDF metrics space (1000 units).
    /// </summary>
    internal double XMin
    {
      get
      {
        return Math.Round( m_headerTable.XMin * this.Scale );
      }
    }

    /// <summary>
    /// Minimum y for any character, scaled to the PDF metrics space (1000 units).
    /// </summary>
    internal double YMin
    {
      get
      {
        return Math.Round( m_headerTable.YMin * this.Scale );
      }
    }

    /// <summary>
    /// Maximum x for any character, scaled to the PDF metrics space (1000 units).
    /// </summary>
    internal double XMax
    {
      get
      {
        return Math.Round( m_headerTable.XMax * this.Scale );
      }
    }

    /// <summary>
    /// Maximum y for any character, scaled to the PDF metrics space (1000 units).
    /// </summary>
    internal double YMax
    {
      get
      {
        return Math.Round( m_headerTable.YMax * this.Scale );
      }
    }

    /// <summary>
    /// Returns an index into the 'glyf' table that corresponds to the glyph representing the given character.
    /// </summary>
    /// <param name="c">The character for which to retrieve the glyph index.</param>
    /// <returns>
    /// An index into the 'glyf' table that corresponds to the glyph representing the given character.
    /// </returns>
    internal int GetGlyphIndex( char c )
    {
      // Uses the default subtable cached by the constructor. What is returned for a character the
      // font lacks is decided by that subtable.
      return m_defaultCMapSubTable.GetGlyphIndex( c );
    }

    /// <summary>
    /// Returns the advance width of the glyph at the given glyph index, scaled to the PDF metrics space (1000 units).
    /// </summary>
    /// <param name="glyphIndex">Index of the glyph for which to retrieve the advance width.</param>
    /// <returns>The advance width of the glyph at the given glyph index.</returns>
    internal double GetAdvanceWidthFromGlyphIndex( int glyphIndex )
    {
      // A negative index is the caller's error and gets ArgumentOutOfRangeException. An index at
      // or past the end of HorizontalMetrics is reported as InvalidDataException, naming both the
      // index and the array length.
      if ( glyphIndex < 0 )
        throw new ArgumentOutOfRangeException( "glyphIndex" );

      if ( glyphIndex >= m_horizontalMetricsTable.HorizontalMetrics.Length )
      {
        throw new InvalidDataException( string.Format(
            "Glyph index {0} is out of range for Hmtx.HorizontalMetrics (len={1}).",
            glyphIndex,
            m_horizontalMetricsTable.HorizontalMetrics.Length ) );
      }

      // For example, an advance width of 1139 at 2048 units per em gives 556.15, which is returned
      // as 556.
      return Math.Round( m_horizontalMetricsTable.HorizontalMetrics[ glyphIndex ].AdvanceWidth * this.Scale );
    }

    /// <summary>
    /// Returns an array containing the advance widths of all glyphs provided by the TrueType Font.
    /// The advance widths are returned as-is, i.e., they're expressed in font design units.
    /// </summary>
    /// <returns>An array containing the advance widths of all glyphs provided by the TrueType Font.</returns>
    internal ushort[] GetHorizontalAdvancedWidths()
    {
      TrueTypeTable requiredSubTable;

      HorizontalMetricsTable hmtxTable;
      // A missing or mistyped entry throws InvalidOperationException here, unlike the
      // InvalidDataException the constructor uses for missing tables.
      if ( !m_tables.TryGetValue( "hmtx", out requiredSubTable )
          || ( hmtxTable = requiredSubTable as HorizontalMetricsTable ) == null )
        throw new InvalidOperationException( "Can't find hhea SubTable for TrueTypeFont." );

      HorizontalMetric[] horizontalMetrics = hmtxTable.HorizontalMetrics;
      ushort[] retValue = new ushort[ horizontalMetrics.Length ];

      // Copies one width per HorizontalMetrics entry with no scaling, so the result has that
      // array's length and is indexed by glyph index.
      for ( int i = 0; i < horizontalMetrics.Length; i++ )
      {
        retValue[ i ] = horizontalMetrics[ i ].AdvanceWidth;
      }

      return retValue;
    }

    /// <summary>
    /// Both checks must pass: the tag must be present and its table must be of type T. Otherwise
    /// InvalidDataException is thrown with the friendly name, so the final cast cannot fail.
    /// </summary>
    private T GetRequiredTable<T>( string tag, string friendlyName ) where T : TrueTypeTable
    {
      TrueTypeTable requiredSubTable;
      if ( !m_tables.TryGetValue( tag, out requiredSubTable )
          || ( requiredSubTable as T ) == null )
      {
        throw new InvalidDataException( friendlyName + " can't be found." );
      }

      return ( T ) requiredSubTable;
    }
  }
}
