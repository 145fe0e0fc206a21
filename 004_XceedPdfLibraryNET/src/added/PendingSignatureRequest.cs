/*
 * What PdfDocument.Sign records for the save that follows: the field to sign, the credential that
 * computes the PKCS#7 signature and the caller's options (null means defaults). SaveCore clears
 * the request once the signature is patched in.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PendingSignatureRequest
  {
    internal PendingSignatureRequest( SignatureFormField field, IInternalSigningCredential credential, SignatureOptions options )
    {
      if( field == null )
        throw new ArgumentNullException( "field" );
      if( credential == null )
        throw new ArgumentNullException( "credential" );

      this.Field = field;
      this.Credential = credential;
      this.Options = options;
    }

    internal SignatureFormField Field { get; }

    internal IInternalSigningCredential Credential { get; }

    internal SignatureOptions Options { get; }
  }
}
