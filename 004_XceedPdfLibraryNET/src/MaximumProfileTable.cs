/*
 * Holds the fields of a TrueType font's 'maxp' table and writes them out. The copy constructor
 * keeps everything from another instance except NumGlyphs. Write always writes the version and the
 * glyph count, and adds the thirteen further limits only for a version 1.0 table; a version 0.5
 * table carries only the glyph count in the TrueType format. The start offset and byte length are
 * recorded on the TrueTypeTable base.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal class MaximumProfileTable : TrueTypeTable
  {
    /// <summary>
    /// Stores the values with no checks. For a version below the threshold in Write, the maximums
    /// are kept but never written.
    /// </summary>
    internal MaximumProfileTable(
      TrueTypeFontTableRecord maxpTableRecord,
      float version,
      ushort numGlyphs,
      ushort maxPoints,
      ushort maxContours,
      ushort maxCompositePoints,
      ushort maxCompositeContours,
      ushort maxZones,
      ushort maxTwilightPoints,
      ushort maxStorage,
      ushort maxFunctionDefs,
      ushort maxInstructionDefs,
      ushort maxStackElements,
      ushort maxSizeOfInstructions,
      ushort maxComponentElements,
      ushort maxComponentDepth )
      : base( maxpTableRecord )
    {
      this.Version = version;
      this.NumGlyphs = numGlyphs;
      this.MaxPoints = maxPoints;
      this.MaxContour = maxContours;
      this.MaxCompositePoints = maxCompositePoints;
      this.MaxCompositeContours = maxCompositeContours;
      this.MaxZones = maxZones;
      this.MaxTwilightPoints = maxTwilightPoints;
      this.MaxStorage = maxStorage;
      this.MaxFunctionDefs = maxFunctionDefs;
      this.MaxInstructionDefs = maxInstructionDefs;
      this.MaxStackElements = maxStackElements;
      this.MaxSizeOfInstructions = maxSizeOfInstructions;
      this.MaxComponentElements = maxComponentElements;
      this.MaxComponentDepth = maxComponentDepth;
    }

    /// <summary>
    /// maxpTable must not be null. NumGlyphs is the only field changed; the point, contour and
    /// other maximums are copied as they are.
    /// </summary>
    internal MaximumProfileTable(
      TrueTypeFontTableRecord maxpTableRecord,
      MaximumProfileTable maxpTable,
      ushort numGlyphs )
      : this( maxpTableRecord,
        maxpTable.Version,
        numGlyphs,
        maxpTable.MaxPoints,
        maxpTable.MaxContour,
        maxpTable.MaxCompositePoints,
        maxpTable.MaxCompositeContours,
        maxpTable.MaxZones,
        maxpTable.MaxTwilightPoints,
        maxpTable.MaxStorage,
        maxpTable.MaxFunctionDefs,
        maxpTable.MaxInstructionDefs,
        maxpTable.MaxStackElements,
        maxpTable.MaxSizeOfInstructions,
        maxpTable.MaxComponentElements,
        maxpTable.MaxComponentDepth )
    {
    }

    internal ushort MaxComponentElements
    {
      get;
    }

    internal ushort MaxComponentDepth
    {
      get;
    }

    internal ushort MaxCompositeContours
    {
      get;
    }

    internal ushort MaxCompositePoints
    {
      get;
    }

    internal ushort MaxContour
    {
      get;
    }

    internal ushort MaxFunctionDefs
    {
      get;
    }

    internal ushort MaxInstructionDefs
    {
      get;
    }

    internal ushort MaxPoints
    {
      get;
    }

    internal ushort MaxSizeOfInstructions
    {
      get;
    }

    internal ushort MaxStackElements
    {
      get;
    }

    internal ushort MaxStorage
    {
      get;
    }

    internal ushort MaxTwilightPoints
    {
      get;
    }

    internal ushort MaxZones
    {
      get;
    }

    internal ushort NumGlyphs
    {
      get;
    }

    internal float Version
    {
      get;
    }

    internal override void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      long startOffset = stream.Position;
      WriterHelper.WriteFixed1616( stream, this.Version );
      WriterHelper.WriteUShort16( stream, this.NumGlyphs );

      // Comparing against 0.9999 rather than 1.0 lets a float a hair under 1.0 still take the full
      // branch. Version 1.0 writes fourteen 16-bit values after the version, while 0.5 writes only
      // NumGlyphs.
      if( this.Version >= 0.9999f )
      {
        WriterHelper.WriteUShort16( stream, this.MaxPoints );
        WriterHelper.WriteUShort16( stream, this.MaxContour );
        WriterHelper.WriteUShort16( stream, this.MaxCompositePoints );
        WriterHelper.WriteUShort16( stream, this.MaxCompositeContours );
        WriterHelper.WriteUShort16( stream, this.MaxZones );
        WriterHelper.WriteUShort16( stream, this.MaxTwilightPoints );
        WriterHelper.WriteUShort16( stream, this.MaxStorage );
        WriterHelper.WriteUShort16( stream, this.MaxFunctionDefs );
        WriterHelper.WriteUShort16( stream, this.MaxInstructionDefs );
        WriterHelper.WriteUShort16( stream, this.MaxStackElements );
        WriterHelper.WriteUShort16( stream, this.MaxSizeOfInstructions );
        WriterHelper.WriteUShort16( stream, this.MaxComponentElements );
        WriterHelper.WriteUShort16( stream, this.MaxComponentDepth );
      }

      // The length covers only the fields actually written, so a version 0.5 table comes out 26
      // bytes shorter.
      this.OutputStartOffset = ( uint )startOffset;
      this.OutputLength = ( uint )( stream.Position - startOffset );
    }
  }
}
