/*
 * Loads a certificate with its private key from a PFX (PKCS#12) file and uses it to produce a
 * detached PKCS#7 signature, the same way StoreSigningCredential does. Also maps the
 * DigestAlgorithm enum to its OID and an OID back to a hash algorithm; an unknown value throws
 * NotSupportedException.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Loads a certificate from a PFX file and produces a detached PKCS#7 signature.
  /// </summary>
  public class PfxSigningCredential : IInternalSigningCredential, ISigningCredential
  {
    internal const string Sha256Oid = "2.16.840.1.101.3.4.2.1";
    internal const string Sha384Oid = "2.16.840.1.101.3.4.2.2";
    internal const string Sha512Oid = "2.16.840.1.101.3.4.2.3";

    public PfxSigningCredential( string pfxPath, string password, DigestAlgorithm digest = DigestAlgorithm.Sha256 )
    {
      if( string.IsNullOrEmpty( pfxPath ) )
        throw new ArgumentNullException( "pfxPath" );

      m_digest = ToOid( digest );
      m_cert = new X509Certificate2( pfxPath, password, X509KeyStorageFlags.Exportable );

      if( !m_cert.HasPrivateKey )
        throw new InvalidOperationException( "Certificate has no private key." );
    }

    public X509Certificate2 SigningCertificate
    {
      get { return m_cert; }
    }

    public Oid DigestAlgorithmOid
    {
      get { return m_digest; }
    }

    byte[] IInternalSigningCredential.CreateDetachedPkcs7( byte[] toSign )
    {
      return StoreSigningCredential.CreateDetachedPkcs7( toSign, m_cert, m_digest );
    }

    internal static Oid ToOid( DigestAlgorithm digest )
    {
      switch( digest )
      {
        case DigestAlgorithm.Sha256:
          return new Oid( Sha256Oid );
        case DigestAlgorithm.Sha384:
          return new Oid( Sha384Oid );
        case DigestAlgorithm.Sha512:
          return new Oid( Sha512Oid );
        default:
          throw new NotSupportedException( "Unsupported digest algorithm." );
      }
    }

    internal static HashAlgorithm CreateHashFromOid( string oid )
    {
      switch( oid )
      {
        case Sha256Oid:
          return SHA256.Create();
        case Sha384Oid:
          return SHA384.Create();
        case Sha512Oid:
          return SHA512.Create();
        case "1.3.14.3.2.26":
          return SHA1.Create();
        default:
          throw new NotSupportedException( "Unsupported digest algorithm OID: " + oid );
      }
    }

    private readonly X509Certificate2 m_cert;
    private readonly Oid m_digest;
  }
}
