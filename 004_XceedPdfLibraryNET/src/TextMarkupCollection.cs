/*
 * Document-wide text markup collection; for each page it uses that page's TextMarkups collection,
 * returned by GetPageCollection.
 */
namespace Xceed.PdfLibrary.NET
{
    public class TextMarkupCollection : MarkupAnnotationCollection<TextMarkup> 
    {
        internal TextMarkupCollection(PdfDocument document)
            : base(document) { }

        internal override PageMarkupAnnotationCollection<TextMarkup> GetPageCollection(Page page)
        {
            return page.TextMarkups;
        }
    }
}
