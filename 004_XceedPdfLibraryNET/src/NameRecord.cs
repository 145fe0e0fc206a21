/*
 * Describes one entry of a TrueType 'name' table: the platform, encoding and language a string is
 * for, which name it is, and where its bytes lie. In the TrueType format, Length and Offset locate
 * the string within the table's string storage.
 */
namespace Xceed.PdfLibrary.NET
{
  internal readonly struct NameRecord
  {
    /// <summary>
    /// platformId is cast to PlatformId without checking that it is a defined member, so unknown
    /// platforms pass through as raw numbers.
    /// </summary>
    internal NameRecord( ushort platformId, ushort encodingId, ushort languageId, ushort nameId, ushort length, ushort offset )
    {
      this.PlatformId = ( PlatformId )platformId;
      this.EncodingId = encodingId;
      this.LanguageId = languageId;
      this.NameId = nameId;
      this.Length = length;
      this.Offset = offset;
    }

    internal ushort EncodingId
    {
      get;
    }

    internal ushort LanguageId
    {
      get;
    }

    internal ushort Length
    {
      get;
    }

    internal ushort NameId
    {
      get;
    }

    internal ushort Offset
    {
      get;
    }

    internal PlatformId PlatformId
    {
      get;
    }
  }
}
