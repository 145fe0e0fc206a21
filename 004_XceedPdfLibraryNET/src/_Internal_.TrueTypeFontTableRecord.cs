/*
 * Describes one entry of a TrueType font's table directory: a table tag with its checksum, offset
 * and length. The constants name the common table tags, among them "OS/2", whose slash is part of
 * the four-character tag. Write emits the entry as the tag bytes followed by the three 32-bit
 * values.
 */
using System;
using System.IO;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  internal class TrueTypeFontTableRecord
  {
    internal const string Name = "name";
    internal const string Head = "head";
    internal const string Hhea = "hhea";
    internal const string Maxp = "maxp";
    internal const string Cmap = "cmap";
    internal const string Hmtx = "hmtx";
    internal const string Loca = "loca";
    internal const string Glyf = "glyf";
    internal const string OS2 = "OS/2";
    internal const string Post = "post";

    internal TrueTypeFontTableRecord( string tag, uint checkSum, uint offset, uint length )
    {
      // A null or empty tag fails here with InvalidOperationException rather than an argument
      // exception.
      if( string.IsNullOrEmpty( tag ) )
        throw ( new InvalidOperationException( "TrueTypeFontTableRecord Tag must not be empty." ) );

      this.Tag = tag;
      this.CheckSum = checkSum;
      this.Offset = offset;
      this.Length = length;
    }

    internal uint CheckSum
    {
      get;
    }

    internal uint Length
    {
      get;
    }

    internal uint Offset
    {
      get;
    }

    internal string Tag
    {
      get;
    }

    internal void Write( Stream stream )
    {
      // store tag(4 bytes), checksum (4 bytes), offset (4 bytes) and table length (4 bytes).
      WriterHelper.WriteBytes( stream, System.Text.Encoding.UTF8.GetBytes( Tag ) );
      // The order tag, checksum, offset, length is the layout of a table directory entry, so it
      // must not be rearranged.
      WriterHelper.WriteUInt32( stream, CheckSum );
      WriterHelper.WriteUInt32( stream, this.Offset );
      WriterHelper.WriteUInt32( stream, Length );
    }
  }
}
