/*
 * An abstract hook that returns a substitute Font for a document's font.
 */
namespace Xceed.PdfLibrary.NET
{
    public abstract class FontSubstitutionProvider
    {
        public abstract Font GetSubstituteFont( PdfDocument document, Font originalFont );
    }
}
