/*
 * Holds the process-wide licence in static fields and lets library code check it before use.
 * Setting LicenseKey builds a licence object from the key. VerifyLicense builds one from an empty
 * key if none exists yet, and Unlock makes VerifyLicense return at once. PdfLibraryLicense plugs
 * into the XceedLicense base class: it supplies the licensee type, the accepted version and the
 * message for each kind of failure, and leaves key handling to the base class's Initialize. A key
 * can be assigned only while the held licence is null or not from the registry.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.PdfLibrary.NET
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      // Null throws, while an empty string is passed on to CreateLicense. The licence is replaced
      // before the key is stored, so if CreateLicense throws, both fields keep their previous
      // values.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // Once the held licence reports that it came from the registry, setting a key is refused
        // with a licence exception.
        if( _license != null && _license.IsFromRegistry )
        {
          ThrowException.ThrowLicenseException( null, null,
            typeof( Licenser ).FullName + ".LicenseKey must be set to a valid license key in your code before the product is used.  Please refer to the Licensing topic in the documentation for specific instructions on how to avoid this exception." );
        }

        _license = PdfLibraryLicense.CreateLicense( value, typeof( Licenser ) );
        _licenseKey = value;
      }
    }
    /// <summary>
    /// Starts empty, so reading LicenseKey before it is set returns "" rather than null.
    /// </summary>
    private static string _licenseKey = string.Empty;

    private static XceedLicense _license = null;
    /// <summary>
    /// Set only by Unlock and never cleared here.
    /// </summary>
    private static bool m_fullyUnlock;

    internal static void Unlock()
    {
      m_fullyUnlock = true;
    }

    /// <summary>
    /// Returns at once after Unlock. Otherwise it creates a licence from an empty key only when
    /// none is held, so once a licence exists, later calls do nothing.
    /// </summary>
    internal static void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;

      if( _license == null )
        _license = PdfLibraryLicense.CreateLicense( string.Empty, typeof( Licenser ) );
    }

    /// <summary>
    /// Null until a licence is created, and still null when CreateLicense returned null.
    /// </summary>
    internal static XceedLicense License
    {
      get
      {
        return _license;
      }
    }
  }

  internal class PdfLibraryLicense : XceedLicense
  {
    /// <summary>
    /// Returns null instead of the licence when its LicenseKey is null or empty after Initialize,
    /// so callers must treat null as "no licence".
    /// </summary>
    internal static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      var license = new PdfLibraryLicense();
      license.Initialize( licenseKey, licenserType );

      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    /// <summary>
    /// Private, so CreateLicense is the only way to get an instance.
    /// </summary>
    PdfLibraryLicense()
    {
    }

    protected override void ThrowNoKeyInCodeAndRegistry()
    {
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

    protected override void ThrowKeyInvalidProductVersion()
    {
      ThrowException.ThrowLicenseException( LicenseeType, null,
                                            "License key version too old, it does not qualify to unlock this version of Xceed PDF Library for .NET. Please upgrade your license to benefit from the latest bug fixes and/or features." );
    }

    protected override void ThrowTrialKeyExpired( XceedLicenseManager licenseManager )
    {
      DefaultThrowTrialKeyExpired( licenseManager, "https://vendor.example/products/pdf-library/",
        "https://vendor.example/documentation/pdf-library/Licensing.html" );
    }

    /// <summary>
    /// Lists one product version and passes the same VersionNumber for both of its version
    /// arguments.
    /// </summary>
    protected override XceedLicense.ProductVersion[] AllowedVersions
    {
      get
      {
        var xpVersion = new XceedLicense.VersionNumber( "3.2" );
        var version = new XceedLicense.ProductVersion( LicenseProduct.XceedPDFLibraryNET, xpVersion, xpVersion );

        return new[] { version };
      }
    }

    /// <summary>
    /// ThrowNoKeyInCodeAndRegistry and ThrowKeyInvalid build their messages from this type's full
    /// name, so users are told which property to set.
    /// </summary>
    protected override Type LicenseeType
    {
      get
      {
        return typeof( Licenser );
      }
    }
  }
}
