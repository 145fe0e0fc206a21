/*
 * Adds creation of a detached PKCS#7 signature over the given bytes; being detached, the signature
 * does not embed those bytes.
 */
namespace Xceed.PdfLibrary.NET
{
  // An interface meant to differentiate from client-implemented ones.
  internal interface IInternalSigningCredential : ISigningCredential
  {
    byte[] CreateDetachedPkcs7( byte[] toSign );
  }
}
