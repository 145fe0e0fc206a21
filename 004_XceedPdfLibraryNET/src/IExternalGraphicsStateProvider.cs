/*
 * Looks up an ExtGState by resource name within a context and, in the other direction, gives the
 * name under which a state is mapped.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IExternalGraphicsStateProvider
  {
    ExternalGraphicsState GetExternalGraphicsState( string mappingName, IndirectObjectReference context );
    string MapExternalGraphicsState( ExternalGraphicsState externalGraphicsState, IndirectObjectReference context );
  }
}
