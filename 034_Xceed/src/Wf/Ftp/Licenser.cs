using System;
using System.Collections;
using System.ComponentModel;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  /// <summary>
  /// Process-wide license registry for the workflow activities. All state is static, so one key
  /// applies to every activity in the AppDomain.
  /// </summary>
  public static class Licenser
  {
    #region static readonly fields

    /// <summary>
    /// Holds at most one license per product and major/minor version. CreateLicense replaces a
    /// matching entry instead of adding a second one.
    /// </summary>
    static private ArrayList LicenseList = new ArrayList();

    #endregion

    #region static fields

    static private string _licenseKey = string.Empty;
    #endregion // static fields

    #region static properties

    public static string LicenseKey
    {
      get
      {
        return _licenseKey;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "LicenseKey" );

        // The key is validated before anything is stored. A rejected key throws and leaves
        // _licenseKey and both library licensers unchanged.
        CreateLicense( value );

        _licenseKey = value;
        // The same key goes to the workflow and FTP library licensers so that all three accept it.
        Xceed.Wf.Licenser.LicenseKey = _licenseKey;
        Xceed.Ftp.Licenser.LicenseKey = _licenseKey;
      }
    }


    #endregion // static properties

    #region static methods

    static internal void VerifyLicense()
    {
      // Runs only when nothing is registered yet and the code is not in the designer. If creation
      // fails, it throws out of Execute before any connection is made.
      if( LicenseList.Count == 0 && LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        CreateLicense( string.Empty );
      }
    }

    static internal void VerifyLicense( FeatureID featureId )
    {
      VerifyLicense();
    }


    static internal bool IsTrial
    {
      get
      {
        foreach( FtpWorkflowLicense license in LicenseList )
        {
          // If the license is a "retail" license, 
          // the WorkflowLicense isn't a trial.
          if( !license.IsTrial )
          {
            return false;
          }
        }

        // Also reached with an empty list, so no license at all counts as trial.
        return true;
      }
    }



    #endregion // static methods

    #region private static methods

    static private void CreateLicense( string licenseKey )
    {
      // This will throw a LicenseException if there is a problem.
      // [Note]Do not catch the license exception here, just let it propagate out
      // of the Licenser.
      XceedLicense license = FtpWorkflowLicense.CreateLicense( licenseKey, typeof( Licenser ) );


      // First, verify there are no licenses with the same Product ID
      // that might exist from a property change of the LicenseKey.
      lock( LicenseList.SyncRoot )
      {
        foreach( FtpWorkflowLicense item in LicenseList )
        {
          // A licence already exists for this version that has
          // a different key (name, key, checksum).
          // Remove this one and replace it with the new one.
          if( item.Product == license.Product && item.VersionMajor == license.VersionMajor && item.VersionMinor == license.VersionMinor )
          {
            // Removing an item invalidates the enumerator, so the loop must stop right after the
            // first match.
            LicenseList.Remove( item );
            break;
          }
        }

        // Then, add the license.
        LicenseList.Add( license );
      }
    }


    #endregion // private static methods

  }
}
