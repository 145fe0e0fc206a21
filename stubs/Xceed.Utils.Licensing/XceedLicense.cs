/*
 * STAND-IN for the maker's licence service (Xceed.Utils.Licensing), which cannot be had here.
 * It knows no key and validates nothing: every licence it is asked to initialize is refused,
 * through the product's own Throw* overrides (no key: ThrowNoKeyInCodeAndRegistry; any key:
 * ThrowKeyInvalid). It never reports a licence as valid, registered or from the registry.
 */
using System;
using System.ComponentModel;

namespace Xceed.Utils.Licensing
{
  public enum LicenseErrorCode
  {
    NoKey,
    InvalidKey,
    InvalidProductVersion,
    TrialExpired
  }

  public enum LicenseProduct
  {
    Unknown,
    XceedPDFLibraryNET,
    XceedZipNET,
    XceedFtpNET,
    XceedTarNET,
    XceedWorkflowActivities
  }

  public class XceedLicenseManager
  {
  }

  public abstract class XceedLicense
  {
    public class VersionNumber
    {
      public VersionNumber( string version )
      {
        this.Version = version;
      }

      public string Version { get; private set; }
    }

    public class ProductVersion
    {
      public ProductVersion( LicenseProduct product, VersionNumber minimum, VersionNumber maximum )
      {
        this.Product = product;
        this.Minimum = minimum;
        this.Maximum = maximum;
      }

      public LicenseProduct Product { get; private set; }
      public VersionNumber Minimum { get; private set; }
      public VersionNumber Maximum { get; private set; }
    }

    public string LicenseKey { get; private set; }
    public bool IsFromRegistry { get { return false; } }
    public bool IsTrial { get { return true; } }
    public LicenseProduct Product { get; private set; }
    public int VersionMajor { get; private set; }
    public int VersionMinor { get; private set; }

    // Refuses every key: the product's own messages are thrown by its overrides.
    protected void Initialize( string licenseKey, Type licenserType )
    {
      this.LicenseKey = null;

      if( string.IsNullOrEmpty( licenseKey ) )
        this.ThrowNoKeyInCodeAndRegistry();
      else
        this.ThrowKeyInvalid();

      throw new LicenseException( licenserType, null, LicenseErrorCode.InvalidKey.ToString() );
    }

    public void DisplayFeatureRequireUpgrade( int versionMajor, int versionMinor, LicenseProduct product, string feature )
    {
    }

    protected void DefaultThrowTrialKeyExpired( XceedLicenseManager licenseManager, string productUrl, string licensingTopicUrl )
    {
      throw new LicenseException( this.LicenseeType, null,
        "The trial period has expired. See " + productUrl + " and " + licensingTopicUrl );
    }

    protected abstract void ThrowNoKeyInCodeAndRegistry();
    protected abstract void ThrowKeyInvalid();
    protected abstract void ThrowKeyInvalidProductVersion();
    protected abstract void ThrowTrialKeyExpired( XceedLicenseManager licenseManager );
    protected abstract ProductVersion[] AllowedVersions { get; }
    protected abstract Type LicenseeType { get; }
  }
}
