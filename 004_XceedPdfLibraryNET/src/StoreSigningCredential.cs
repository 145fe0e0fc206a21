/*
 * Finds a certificate in a Windows certificate store by thumbprint and uses it to produce a
 * detached PKCS#7 signature over bytes supplied later. The constructor resolves the digest OID,
 * looks up the certificate and rejects one without a private key, so a constructed instance holds
 * a certificate that reported a private key. Thumbprints are compared after removing spaces and
 * directional marks and converting to upper case. CreateDetachedPkcs7 adds a signing-time
 * attribute and returns the encoded CMS bytes.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Loads a certificate by thumbprint from the Windows certificate store
  /// and produces a detached PKCS#7 signature.
  /// </summary>
  public class StoreSigningCredential : IInternalSigningCredential, ISigningCredential
  {
    public StoreSigningCredential( StoreLocation storeLocation, StoreName storeName, string thumbprint, DigestAlgorithm digest = DigestAlgorithm.Sha256 )
    {
      if( string.IsNullOrEmpty( thumbprint ) )
        throw new ArgumentNullException( "thumbprint" );

      m_digest = PfxSigningCredential.ToOid( digest );
      m_cert = FindByThumbprint( storeLocation, storeName, thumbprint );

      if( !m_cert.HasPrivateKey )
        throw new InvalidOperationException( "Certificate found but has no private key." );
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
      return CreateDetachedPkcs7( toSign, m_cert, m_digest );
    }

    // Shared with PfxSigningCredential, which signs the same way with the certificate it loads.
    internal static byte[] CreateDetachedPkcs7( byte[] toSign, X509Certificate2 cert, Oid digest )
    {
      if( toSign == null )
        throw new ArgumentNullException( "toSign" );

      var content = new ContentInfo( toSign );

      // Passing true makes the signature detached: the signed bytes are not embedded in the
      // encoded output.
      var cms = new SignedCms( content, true );

      // Identifies the signer by issuer and serial number, and embeds only the signing
      // certificate, not its chain.
      var signer = new CmsSigner( SubjectIdentifierType.IssuerAndSerialNumber, cert )
      {
        IncludeOption = X509IncludeOption.EndCertOnly,
        DigestAlgorithm = digest
      };

      // PDF normally includes signing time
      signer.SignedAttributes.Add( new Pkcs9SigningTime( DateTime.UtcNow ) );

      cms.ComputeSignature( signer );
      return cms.Encode();
    }

    private static X509Certificate2 FindByThumbprint( StoreLocation loc, StoreName name, string thumbprint )
    {
      if( string.IsNullOrEmpty( thumbprint ) )
        throw new ArgumentNullException( "thumbprint" );

      // Normalizing both sides makes "ab cd" match a stored thumbprint "ABCD".
      string needle = NormalizeThumbprint( thumbprint );

      var store = new X509Store( name, loc );

      try
      {
        store.Open( OpenFlags.OpenExistingOnly );

        // Takes the first certificate whose normalized thumbprint matches; a certificate with an
        // empty thumbprint normalizes to null and is skipped.
        var enumerator = store.Certificates.GetEnumerator();

        while( enumerator.MoveNext() )
        {
          var c = enumerator.Current;

          string current = NormalizeThumbprint( c.Thumbprint );

          // Returns a new certificate object built from the match. The finally block closes the
          // store on this path too.
          if( current != null && string.Equals( current, needle, StringComparison.Ordinal ) )
            return new X509Certificate2( c );
        }
      }
      finally
      {
        store.Close();
      }

      // Reached when no certificate in the store matches.
      throw new InvalidOperationException( "Certificate not found for thumbprint: " + thumbprint );
    }

    private static string NormalizeThumbprint( string s )
    {
      if( string.IsNullOrEmpty( s ) )
        return null;

      // Strips spaces and the U+200E/U+200F left-to-right and right-to-left marks, then
      // upper-cases with the invariant culture.
      return s.Replace( " ", "" ).Replace( "\u200E", "" ).Replace( "\u200F", "" ).ToUpperInvariant();
    }

    private readonly X509Certificate2 m_cert;
    private readonly Oid m_digest;
  }
}
