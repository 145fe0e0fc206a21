/*
 * STAND-IN for the maker's Blendables licence check (Xceed.Wpf.Blendables.LicensingHelper), which is not
 * among the parts. It knows no key and validates nothing: VerifyLicense always refuses with a LicenseException.
 */
using System.ComponentModel;

namespace Xceed.Wpf.Blendables
{
  public class LicensingHelper
  {
    public void VerifyLicense()
    {
      throw new LicenseException( typeof( LicensingHelper ), this, "No valid licence for Xceed Blendables for WPF." );
    }
  }
}
