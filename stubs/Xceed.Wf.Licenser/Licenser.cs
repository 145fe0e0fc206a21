/*
 * STAND-IN for the maker's workflow licence service (Xceed.Wf.Licenser): it refuses every key.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wf
{
  public static class Licenser
  {
    public static string LicenseKey
    {
      get { return string.Empty; }
      set { throw new LicenseException( typeof( Licenser ), null, "The license key is invalid." ); }
    }
  }
}
