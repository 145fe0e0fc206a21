/*
 * Finds an XObject by resource name within a context object; TryGetXObject returns its success as
 * a bool.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IXObjectProvider
  {
    XObject GetXObject( string mappingName, IndirectObjectReference context );
    bool TryGetXObject( string mappingName, IndirectObjectReference context, out XObject xObject );
  }
}
