/*
 * Pairs the signing certificate with a digest algorithm, which is given as an Oid rather than as
 * the DigestAlgorithm enum.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.PdfLibrary.NET
{
  // Determine what is used to sign a PdfDocument. The signing certificate must be
  // private key encryption capable.
  public interface ISigningCredential
  {
    X509Certificate2 SigningCertificate { get; }
    Oid DigestAlgorithmOid { get; }
  }
}
