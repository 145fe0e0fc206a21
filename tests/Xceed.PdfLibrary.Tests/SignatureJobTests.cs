/*
 * Tests digital signing of PDF form fields with a throwaway self-signed RSA credential built by
 * CreateSelfSignedCredential. SignValidateTamperAndClear signs a field, validates it, changes one
 * byte inside the signed range to break the signature, then clears the signature. The other tests
 * check what Sign refuses, and that a certified no-change signature cannot be cleared and reports
 * later edits. RunTool writes bytes to a temporary PDF, runs an external tool on it and returns
 * the combined output, or null when the tool cannot be started; other test classes reuse it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xceed.PdfLibrary.NET;
using Xunit;

public class SignatureJobTests
{
  [Fact]
  public void SignValidateTamperAndClear()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      doc.Pages[ 0 ].AddText( "Signed text", new Point( 50, 50 ) );
      var field = new SignatureFormField( new Rectangle( 50, 100, 200, 60 ) );
      doc.Pages[ 0 ].FormFields.Add( field );
      doc.Save();
      doc.Sign( field, CreateSelfSignedCredential( "CN=Test Signer" ), new SignatureOptions { Reason = "Approval" } );
    }
    // After disposal the stream holds the signed file, since saving and signing both wrote to the
    // stream the document was created on.
    byte[] signedBytes = stream.ToArray();

    using( var loaded = PdfDocument.Load( new MemoryStream( signedBytes ) ) )
    {
      SignatureValidationResult result = loaded.ValidateSignatures().Single();
      Assert.True( result.IsCryptographicallyValid );
      // The digest over the signed byte ranges is checked against the one in the CMS data,
      // separately from the CMS signature check itself.
      Assert.True( result.ByteRangeDigestMatchesCms );
      Assert.Equal( "CN=Test Signer", result.SignerCertificate.Subject );
      // A self-signed certificate builds no trusted chain.
      Assert.False( result.CertificateTrusted );
      Assert.Equal( SignatureValidationStatus.Untrusted, result.Status );
      Assert.Equal( "Approval", result.Field.SignatureInfo.Reason );
    }
    string pdfsig = RunTool( "pdfsig", signedBytes );
    if( pdfsig != null )
      Assert.Contains( "Signature is Valid", pdfsig );

    // One byte changed inside the signed range.
    byte[] changedBytes = (byte[])signedBytes.Clone();
    // IndexOf returns the first occurrence of the Reason text; if the text were not found, -1
    // would make the write below throw IndexOutOfRangeException.
    int index = IndexOf( changedBytes, "Approval" );
    changedBytes[ index ] = (byte)'X';
    using( var changed = PdfDocument.Load( new MemoryStream( changedBytes ) ) )
    {
      SignatureValidationResult result = changed.ValidateSignatures().Single();
      Assert.False( result.IsCryptographicallyValid );
      // The changed byte breaks the digest, so the status is InvalidSignature, which is ranked
      // ahead of the untrusted certificate.
      Assert.Equal( SignatureValidationStatus.InvalidSignature, result.Status );
    }

    var clearedStream = new MemoryStream();
    // Clearing starts again from the unchanged signed bytes.
    using( var doc = PdfDocument.Load( new MemoryStream( signedBytes ) ) )
    {
      var field = doc.FormFields.OfType<SignatureFormField>().Single();
      doc.ClearSignature( field );
      doc.SaveAs( clearedStream );
    }
    using( var cleared = PdfDocument.Load( new MemoryStream( clearedStream.ToArray() ) ) )
    {
      SignatureValidationResult result = cleared.ValidateSignatures().Single();
      // The cleared field remains in the document and ValidateSignatures still returns it, now as
      // unsigned.
      Assert.False( result.Field.IsSigned );
      Assert.Equal( SignatureValidationStatus.Unsigned, result.Status );
    }
    // qpdf --check confirms that the cleared file still has sound structure and streams.
    string qpdf = RunTool( "qpdf", clearedStream.ToArray(), "--check" );
    if( qpdf != null )
      Assert.Contains( "No syntax or stream encoding errors", qpdf );
  }

  [Fact]
  public void SignRefusesOwnCredentialForeignFieldAndSignedField()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      var field = new SignatureFormField( new Rectangle( 50, 100, 200, 60 ) );
      doc.Pages[ 0 ].FormFields.Add( field );
      var credential = CreateSelfSignedCredential( "CN=Rule Signer" );

      // Three refusals follow in turn: a credential type defined by the caller, a field that was
      // never added to this document's pages, and a second signing of a field that already holds a
      // signature.
      Assert.Throws<InvalidDataException>( () => doc.Sign( field, new OwnCredential( credential.SigningCertificate ) ) );
      Assert.Throws<ArgumentException>( () => doc.Sign( new SignatureFormField( new Rectangle( 0, 0, 10, 10 ) ), credential ) );
      doc.Sign( field, credential );
      Assert.Throws<InvalidOperationException>( () => doc.Sign( field, credential ) );
    }
  }

  [Fact]
  public void CertifiedSignatureIsNotClearedAndRefusesLaterChanges()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      var field = new SignatureFormField( new Rectangle( 50, 100, 200, 60 ) );
      doc.Pages[ 0 ].FormFields.Add( field );
      doc.Sign( field, CreateSelfSignedCredential( "CN=Rule Signer" ),
        new SignatureOptions { IsCertified = true, DocumentPermissions = DocumentSignaturePermissions.NoChange } );
      // A certifying signature cannot be cleared, even in the document that has just made it.
      Assert.Throws<InvalidOperationException>( () => doc.ClearSignature( field ) );
    }

    var changedStream = new MemoryStream();
    using( var doc = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      Assert.True( doc.FormFields.OfType<SignatureFormField>().Single().SignatureInfo.IsCertified );
      // The edit and the save both succeed; the breach shows only when the signatures are
      // validated.
      doc.Pages[ 0 ].AddText( "Added after signing", new Point( 50, 300 ) );
      doc.SaveAs( changedStream );
    }
    using( var changed = PdfDocument.Load( new MemoryStream( changedStream.ToArray() ) ) )
    {
      // The change made after certification is reported as InvalidDocumentModified, not as a
      // broken signature.
      Assert.Equal( SignatureValidationStatus.InvalidDocumentModified, changed.ValidateSignatures().Single().Status );
    }
  }

  // A credential of the caller's own, which the document cannot sign with.
  private sealed class OwnCredential : ISigningCredential
  {
    public OwnCredential( X509Certificate2 certificate )
    {
      this.SigningCertificate = certificate;
    }

    public X509Certificate2 SigningCertificate { get; }

    public System.Security.Cryptography.Oid DigestAlgorithmOid { get; } = new System.Security.Cryptography.Oid( "2.16.840.1.101.3.4.2.1" );
  }

  // The certificate and its key go through a PFX file, the form PfxSigningCredential reads.
  private static PfxSigningCredential CreateSelfSignedCredential( string subject )
  {
    var keyGenerator = new RsaKeyPairGenerator();
    // Each call makes a new 2048-bit RSA key from a fresh SecureRandom.
    keyGenerator.Init( new KeyGenerationParameters( new SecureRandom(), 2048 ) );
    AsymmetricCipherKeyPair keys = keyGenerator.GenerateKeyPair();

    // Issuer and subject are the same name and the certificate is signed with its own private key,
    // which makes it self-signed.
    var name = new X509Name( subject );
    var certificateGenerator = new X509V3CertificateGenerator();
    // Ticks give a serial number that differs between calls made at different moments.
    certificateGenerator.SetSerialNumber( BigInteger.ValueOf( DateTime.UtcNow.Ticks ) );
    certificateGenerator.SetIssuerDN( name );
    certificateGenerator.SetSubjectDN( name );
    // The validity window runs from one day before to one day after creation, so the certificate
    // is current while the test runs.
    certificateGenerator.SetNotBefore( DateTime.UtcNow.AddDays( -1 ) );
    certificateGenerator.SetNotAfter( DateTime.UtcNow.AddDays( 1 ) );
    certificateGenerator.SetPublicKey( keys.Public );
    Org.BouncyCastle.X509.X509Certificate certificate = certificateGenerator.Generate( new Asn1SignatureFactory( "SHA256WITHRSA", keys.Private ) );

    // Mono imports PKCS#12 protected with 3DES only.
    Pkcs12Store store = new Pkcs12StoreBuilder()
      .SetKeyAlgorithm( PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc )
      .SetCertAlgorithm( PkcsObjectIdentifiers.PbeWithShaAnd3KeyTripleDesCbc )
      .Build();
    // The private key and its one-certificate chain are stored under a single alias.
    store.SetKeyEntry( "signer", new AsymmetricKeyEntry( keys.Private ), new[] { new X509CertificateEntry( certificate ) } );

    // A new GUID in the name keeps concurrent calls from sharing a file.
    string path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".pfx" );
    try
    {
      using( var file = File.Create( path ) )
      {
        store.Save( file, "secret".ToCharArray(), new SecureRandom() );
      }
      // The finally block deletes the file as soon as the credential is constructed, and the tests
      // then sign with the credential without the file.
      return new PfxSigningCredential( path, "secret" );
    }
    finally
    {
      File.Delete( path );
    }
  }

  /// <summary>
  /// Returns the offset of the first occurrence of text's ASCII bytes, or -1 when there is none.
  /// For example, bytes of "xApproval" and text "Approval" give 1. At each start it counts all
  /// matching bytes, so a position matches only when the count equals the pattern length.
  /// </summary>
  private static int IndexOf( byte[] bytes, string text )
  {
    byte[] pattern = System.Text.Encoding.ASCII.GetBytes( text );
    // The bound keeps i + j inside the array. An empty pattern matches at 0, since a count of 0
    // equals its length.
    for( int i = 0; i <= bytes.Length - pattern.Length; i++ )
    {
      if( pattern.Where( ( b, j ) => bytes[ i + j ] == b ).Count() == pattern.Length )
        return i;
    }
    return -1;
  }

  // Runs a Debian PDF tool on the bytes and returns its output, or null when the tool is missing.
  internal static string RunTool( string tool, byte[] pdf, string arguments = "", string argumentsAfterFile = "" )
  {
    string path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".pdf" );
    File.WriteAllBytes( path, pdf );
    try
    {
      // The path is quoted so that a temp path with spaces stays one argument, with the extra
      // arguments placed before and after it. For example, arguments "" and "-" give: "<path>" -.
      var startInfo = new ProcessStartInfo( tool, arguments + " \"" + path + "\" " + argumentsAfterFile )
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using( Process process = Process.Start( startInfo ) )
      {
        // Standard output is read to the end, then standard error, and the two are joined so that
        // the assertions search both.
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }
    catch( System.ComponentModel.Win32Exception )
    {
      // Process.Start throws Win32Exception when the tool cannot be started, and callers treat the
      // null that results as a reason to skip their check.
      return null;
    }
    finally
    {
      // The temp file is deleted whether or not the tool ran.
      File.Delete( path );
    }
  }
}
