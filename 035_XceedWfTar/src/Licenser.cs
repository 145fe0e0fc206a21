/*
 * Keeps the licenses for the Tar workflow activities in one static list that the checks below
 * read. Setting LicenseKey builds a license from the key, stores it in the list and passes the
 * same key on to the general workflow licenser and the Tar licenser. VerifyLicense creates a
 * default license from an empty key on first use, except at design time. IsTrial reads the list,
 * and an empty list counts as trial.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;

using Xceed.Tar;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;

namespace Xceed.Wf.Tar
{
  public static class Licenser
  {
    /// <summary>
    /// CreateLicense keeps at most one entry per product and major/minor version pair, and it
    /// changes the list only while holding SyncRoot.
    /// </summary>
    private static ArrayList LicenseList = new ArrayList();
    private static string _licenseKey = string.Empty;

    static public string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // The license is built before the key is stored, so if CreateLicense throws, the previous
        // key stays in place.
        CreateLicense( value );
        _licenseKey = value;
        Xceed.Wf.Licenser.LicenseKey = _licenseKey;
        Xceed.Tar.Licenser.LicenseKey = _licenseKey;
      }
    }

    /// <summary>
    /// Does nothing at design time or once any license exists, so the empty-key default is only
    /// added while the list is empty.
    /// </summary>
    internal static void VerifyLicense()
    {
      // if License was not defined yet (first time)
      if( ( LicenseList.Count == 0 )
        && ( LicenseManager.UsageMode != LicenseUsageMode.Designtime ) )
        CreateLicense( string.Empty );
    }

    internal static void VerifyLicense( FeatureID featureId )
    {
      // This runs first so that the list holds at least the default license before the count is
      // tested.
      VerifyLicense();

      if( LicenseList.Count == 0 )
        return;

      // if version not OK
      string featureString = null;

      if( featureString != null )
      {
        XceedLicense license = LicenseList[ LicenseList.Count - 1 ] as XceedLicense;

        license.DisplayFeatureRequireUpgrade( license.VersionMajor, license.VersionMinor, license.Product, featureString );

        ThrowException.ThrowLicenseException( null,
          null,
          "You are using a v" + license.VersionMajor + "." + license.VersionMinor
          + " registered license key but are accessing the " + featureString + "." );
      }
    }

    static internal bool IsTrial
    {
      get
      {
        // One non-trial license is enough to make the answer false.
        foreach( TarWorkflowLicense l in LicenseList )
        {
          if( !l.IsTrial )
            return false;
        }

        // Default license equals trial.
        return true;
      }
    }

    private static void CreateLicense( string licenseKey )
    {
      XceedLicense license = TarWorkflowLicense.CreateLicense( licenseKey, typeof( Licenser ) );

      lock( LicenseList.SyncRoot )
      {
        // Replace any license with same product code with the new license
        foreach( TarWorkflowLicense l in LicenseList )
        {
          if( ( l.Product == license.Product )
            && ( l.VersionMajor == license.VersionMajor )
            && ( l.VersionMinor == license.VersionMinor ) )
          {
            LicenseList.Remove( l );
            // The loop must stop right after Remove, because going on with the foreach after the
            // list has changed would throw.
            break;
          }
        }

        LicenseList.Add( license );
      }
    }
  }
}
