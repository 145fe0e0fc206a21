/*
 * Pairs a parsed JPEG 2000 header with the encoded bytes that ImageImporter embeds unchanged; only
 * the data is checked for null.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class Jpeg2000ImageDescriptor
  {
    internal Jpeg2000ImageDescriptor( Jpeg2000ImageHeader header, byte[] data )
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

    internal Jpeg2000ImageHeader Header
    {
      get;
    }
  }
}
