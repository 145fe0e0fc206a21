/*
 * Keeps a process-wide list of license objects and the last key that was accepted. Setting
 * LicenseKey first builds a license from the key, then stores the key and passes it on to two
 * other Licenser classes. Activities call VerifyLicense before doing work; if no license exists
 * outside design time, it builds one from an empty key. CreateLicense replaces any entry with the
 * same product and major.minor version under a lock. IsTrial reads the resulting list.
 */
using System;
using System.Collections;
using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;

namespace Xceed.Wf.Zip
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }

      set
      {
        if( value == null )
        {
          throw new ArgumentNullException( "LicenseKey" );
        }

        // CreateLicense runs before the field is assigned, so if it throws, the stored key and the
        // other two licensers keep their previous values.
        CreateLicense( value );
        _licenseKey = value;

        Xceed.Wf.Licenser.LicenseKey = _licenseKey;
        Xceed.Zip.Licenser.LicenseKey = _licenseKey;
      }
    }

    internal static void VerifyLicense()
    {
      // The fallback applies only while the list is empty, so it never replaces a license built
      // from a key that was set earlier.
      if( LicenseList.Count == 0 && System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime )
      {
        CreateLicense( string.Empty );
      }
    }

    internal static void VerifyLicense( FeatureID featureId )
    {
      VerifyLicense();

      if( LicenseList.Count == 0 )
      {
        return;
      }

      string message = null;

      if( message != null )
      {
        XceedLicense license = LicenseList[ LicenseList.Count - 1 ] as XceedLicense;
        license.DisplayFeatureRequireUpgrade( license.VersionMajor, license.VersionMinor, license.Product, message );
        ThrowException.ThrowLicenseException( null, null, "You are using a v" + license.VersionMajor + "." + license.VersionMinor + " registered license key but are accessing the " + message + "." );
      }
    }

    internal static bool IsTrial
    {
      get
      {
        // With an empty list the loop never runs and the property reports true; a single non-trial
        // entry is enough to make it false.
        foreach( ZipWorkflowLicense license in LicenseList )
        {
          if( !license.IsTrial )
          {
            return false;
          }
        }

        return true;
      }
    }

    private static void CreateLicense( string licenseKey )
    {
      XceedLicense license = ZipWorkflowLicense.CreateLicense( licenseKey, typeof( Licenser ) );
      // ArrayList has no locking of its own, so searching for and replacing an entry happen
      // together under SyncRoot.
      lock( LicenseList.SyncRoot )
      {
        foreach( ZipWorkflowLicense l in LicenseList )
        {
          // Only one entry is kept for each product and major.minor version; a new license for the
          // same version takes the old one's place.
          if( ( l.Product == license.Product ) && ( l.VersionMajor == license.VersionMajor ) && ( l.VersionMinor == license.VersionMinor ) )
          {
            LicenseList.Remove( l );
            // Removing an item invalidates the foreach enumerator, so the loop must stop right
            // after the removal.
            break;
          }
        }

        LicenseList.Add( license );
      }
    }

    private static ArrayList LicenseList = new ArrayList();
    private static string _licenseKey = string.Empty;
  }
}
