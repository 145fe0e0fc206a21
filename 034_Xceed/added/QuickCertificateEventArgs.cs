// Event args raised by AbstractFtpQuickActivity's certificate callbacks (missing from the part;
// written from the callers: constructor arguments and the values read back).
using System;
using Xceed.Ftp;

namespace Xceed.Wf.Ftp
{
  /// <summary>
  /// Carries one server-certificate check. The certificate and its verification status are fixed
  /// when the args are built, while the action and flags have public setters, so a handler can
  /// change them before the raiser reads them back.
  /// </summary>
  public class QuickCertificateReceivedEventArgs : EventArgs
  {
    public QuickCertificateReceivedEventArgs( Certificate serverCertificate, VerificationAction verificationAction,
                                              VerificationFlags verificationFlags, VerificationStatus verificationStatus )
    {
      this.ServerCertificate = serverCertificate;
      this.VerificationAction = verificationAction;
      this.VerificationFlags = verificationFlags;
      this.VerificationStatus = verificationStatus;
    }

    public Certificate ServerCertificate { get; private set; }
    public VerificationAction VerificationAction { get; set; }
    public VerificationFlags VerificationFlags { get; set; }
    public VerificationStatus VerificationStatus { get; private set; }
  }

  public class QuickCertificateRequiredEventArgs : EventArgs
  {
    /// <summary>
    /// A handler may replace Certificate, which is why its setter is public.
    /// </summary>
    public QuickCertificateRequiredEventArgs( Certificate certificate )
    {
      this.Certificate = certificate;
    }

    public Certificate Certificate { get; set; }
  }
}

namespace Xceed.Wf.Ftp.ResourceStrings
{
  /// <summary>
  /// An empty class whose only effect is that this namespace exists in the assembly.
  /// </summary>
  internal class NamespacePlaceholder { }
}
