/*
 * Three levels of change allowed after signing, ranging from none to form filling plus
 * annotations.
 */
namespace Xceed.PdfLibrary.NET
{
  // Determine what can be done with a document after signing.
  public enum DocumentSignaturePermissions
  {
    NoChange,
    AllowFillFormFields,
    AllowsFillFormFieldsAndAnnotations
  }
}
