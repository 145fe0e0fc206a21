/*
 * Finds a marked-content property list by resource name within a context object, returning its
 * success as a bool.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IMarkedContentPropertiesProvider
  {
    bool TryGetMarkedContentProperties( string mappingName, IndirectObjectReference context, out MarkedContentPropertiesDictionary properties );
  }
}
