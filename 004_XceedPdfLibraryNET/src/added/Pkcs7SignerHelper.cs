/*
 * Cuts the two signed byte ranges out of a saved file, joins them and has the credential sign the
 * result. The first range always starts at 0 and ends where the second range's gap begins.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal static class Pkcs7SignerHelper
  {
    internal static byte[] ComputeDetachedPkcs7( byte[] payload, int byteRange1Start, int byteRange2Start, int byteRange2Len, IInternalSigningCredential credential )
    {
      if( payload == null )
        throw new ArgumentNullException( "payload" );
      if( credential == null )
        throw new ArgumentNullException( "credential" );

      // byteRange1Start is the length of the first range, since that range starts at 0.
      byte[] toSign = new byte[ byteRange1Start + byteRange2Len ];
      Buffer.BlockCopy( payload, 0, toSign, 0, byteRange1Start );
      Buffer.BlockCopy( payload, byteRange2Start, toSign, byteRange1Start, byteRange2Len );

      return credential.CreateDetachedPkcs7( toSign );
    }
  }
}
