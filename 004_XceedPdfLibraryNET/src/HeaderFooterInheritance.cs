/*
 * Whether a page uses the document's header and footer definition, its own definition, or none.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum HeaderFooterInheritance
  {
    InheritDocumentDefinition,
    PageSpecificDefinition,
    None
  }
}
