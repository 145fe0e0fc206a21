/*
 * Pairs a parsed JPEG header with the compressed bytes that ImageImporter embeds unchanged; only
 * the data is checked for null.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class JpegImageDescriptor
  {
    internal JpegImageDescriptor( JpegImageHeader header, byte[] data )
    {
      if( data == null )
        throw new ArgumentNullException( "data" );

      Header = header;
      Data = data;
    }

    internal byte[] Data
    {
      get;
    }

    internal JpegImageHeader Header
    {
      get;
    }
  }
}
