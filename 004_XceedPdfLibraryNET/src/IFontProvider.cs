/*
 * Maps between font resource names and Font objects within a context object, in both directions;
 * the Try methods return their success as a bool, and MapFont returns a name for a font.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IFontProvider
  {
    Font GetFont( string mappingName, IndirectObjectReference context );
    bool TryGetFont( string mappingName, IndirectObjectReference context, out Font font );
    string GetFontMappingName( Font font, IndirectObjectReference context );
    bool TryGetFontMappingName( Font font, IndirectObjectReference context, out string mappingName );
    string MapFont( Font font, IndirectObjectReference context );
  }
}
