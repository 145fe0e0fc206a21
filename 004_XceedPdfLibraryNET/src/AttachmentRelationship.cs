/*
 * Relationship of an embedded file to the document, mirroring the PDF AFRelationship names.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum AttachmentRelationship
  {
    Unspecified,
    Source,
    Data,
    Alternative,
    Supplement
  }
}
