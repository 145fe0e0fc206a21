/*
 * Runs the configuration wizard. Once started inside a navigation host, it shows the welcome page
 * and sends that page's return through the shared launcher completion path.
 */
using System.Windows;
using System.Windows.Navigation;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class ConfigurationLauncher : LauncherBase
  {
    public ConfigurationLauncher( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
    }

    protected override void Start()
    {
      base.Start();

      WelcomePage welcomePage = new WelcomePage( this.Owner, this.InstallerContext );
      welcomePage.Return += this.Page_Return;
      this.NavigationService.Navigate( welcomePage );
    }
  }
}
