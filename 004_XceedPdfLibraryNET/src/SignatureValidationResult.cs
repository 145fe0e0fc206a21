/*
 * Holds the outcome of checking one signature field: whether the byte-range digest matches the CMS
 * data, whether the certificate is trusted, overall cryptographic validity, the signer certificate
 * and a status. Only Field is set at construction; the others keep their defaults until library
 * code fills them.
 */
namespace Xceed.PdfLibrary.NET {
  #region Using Directives

  using System.Security.Cryptography.X509Certificates;

  #endregion

  public sealed class SignatureValidationResult {
    #region Constructors: Internal

    internal SignatureValidationResult(SignatureFormField formField) {
      this.Field = formField;
    }

    #endregion

    #region Public Members

    public bool ByteRangeDigestMatchesCms {
      get;
      internal set;
    }

    public bool CertificateTrusted {
      get;
      internal set;
    }

    public SignatureFormField Field {
      get;
    }

    public bool IsCryptographicallyValid {
      get;
      internal set;
    }

    public X509Certificate2 SignerCertificate {
      get;
      internal set;
    }

    public SignatureValidationStatus Status {
      get;
      internal set;
    }

    #endregion
  }
}
