/*
 * Licence object of these workflow activities: the shared WorkflowLicense (033) naming this part's Licenser.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Wf.Tar
{
  internal enum FeatureID
  {
    None
  }

  internal class TarWorkflowLicense : WorkflowLicense
  {
    /// <summary>
    /// Returns null when the initialized licence has a null or empty LicenseKey; otherwise it
    /// returns the Tar licence.
    /// </summary>
    internal static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      var license = new TarWorkflowLicense();
      license.Initialize( licenseKey, licenserType );

      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    /// <summary>
    /// Private, so instances come only from CreateLicense.
    /// </summary>
    TarWorkflowLicense()
    {
    }

    protected override Type LicenseeType
    {
      get
      {
        // The Tar part's Licenser, whose full name appears in the licence exception messages.
        return typeof( Licenser );
      }
    }
  }
}
