/*
 * Licence object of these workflow activities: the shared WorkflowLicense (033) naming this part's Licenser.
 */
using System;
using Xceed.Utils.Licensing;

namespace Xceed.Wf.Zip
{
  internal enum FeatureID
  {
    None
  }

  internal class ZipWorkflowLicense : WorkflowLicense
  {
    /// <summary>
    /// Builds and initializes the Zip licence. It gives null when its LicenseKey ends up null or
    /// empty, so callers see no licence rather than an empty one.
    /// </summary>
    internal static XceedLicense CreateLicense( string licenseKey, Type licenserType )
    {
      var license = new ZipWorkflowLicense();
      license.Initialize( licenseKey, licenserType );

      if( ( license.LicenseKey == null ) || ( license.LicenseKey.Length == 0 ) )
        return null;

      return license;
    }

    /// <summary>
    /// Private constructor: only CreateLicense creates one.
    /// </summary>
    ZipWorkflowLicense()
    {
    }

    protected override Type LicenseeType
    {
      get
      {
        // The Zip part's Licenser, named by the inherited exception messages.
        return typeof( Licenser );
      }
    }
  }
}
