/*
 * Licence object shared by the workflow activities (FTP, Tar, Zip), written like PdfLibraryLicense: it plugs
 * into the XceedLicense base class, which decides on the key (the stand-in refuses every key). Each part's
 * licence class names its own Licenser.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wf
{
  /// <summary>
  /// Each Throw override raises a licence exception that names LicenseeType, so every derived part
  /// reports its own Licenser type. The derived class supplies only that type; this class supplies
  /// the messages and the allowed version.
  /// </summary>
  public abstract class WorkflowLicense : XceedLicense
  {
    protected override void ThrowNoKeyInCodeAndRegistry()
    {
      // The message starts with LicenseeType.FullName, so for the Tar part it names that
      // namespace's Licenser followed by ".LicenseKey property must be set".
      ThrowException.ThrowLicenseException( LicenseeType, null,
                                            LicenseeType.FullName + ".LicenseKey property must be set to a valid license key in the code of your application before using this product. Please refer to the Licensing topic in the documentation for more information on this exception." );
    }

    protected override void ThrowKeyInvalid()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
                                            "The license key used to license this Xceed product is invalid. " +
                                            LicenseeType.FullName +
                                            ".LicenseKey must be set to a valid license key before using this product. Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
    }

    /// <summary>
    /// Unlike the two messages above, this one does not name the licensee type.
    /// </summary>
    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
                                            "License key version too old, it does not qualify to unlock this version of the Xceed Workflow Activities. Please upgrade your license to benefit from the latest bug fixes and/or features." );
    }

    /// <summary>
    /// Delegates to the base default, passing the product page and the licensing documentation page
    /// for the expiry message.
    /// </summary>
    protected override void ThrowTrialKeyExpired( XceedLicenseManager licenseManager )
    {
      DefaultThrowTrialKeyExpired( licenseManager, "https://vendor.example/products/workflow-activities/",
        "https://vendor.example/documentation/workflow-activities/Licensing.html" );
    }

    /// <summary>
    /// A new one-element array is built on each read.
    /// </summary>
    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        var wfVersion = new XceedLicense.VersionNumber( "1.2" );
        // The same 1.2 VersionNumber is given as both version arguments of the single
        // ProductVersion.
        var version = new XceedLicense.ProductVersion( LicenseProduct.XceedWorkflowActivities, wfVersion, wfVersion );

        return new[] { version };
      }
    }

  }
}
