/*
 * What a wizard page or launcher returns: whether the user cancelled, with the installer context.
 */
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class WizardContext
  {
    public WizardContext( bool cancelled, InstallerContext installerContext )
    {
      this.Cancelled = cancelled;
      this.InstallerContext = installerContext;
    }

    public bool Cancelled { get; private set; }

    public InstallerContext InstallerContext { get; private set; }
  }
}
