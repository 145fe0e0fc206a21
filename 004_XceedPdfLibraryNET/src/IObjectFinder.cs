/*
 * Resolves indirect object references to their objects, and checks whether a referenced object
 * exists.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IObjectFinder
  {
    ObjectToken GetIndirectObject( IndirectObjectReference objectReference );
    bool IsIndirectObjectExists( IndirectObjectReference objectReference );
  }
}
