/*
 * Launcher that skips configuration and goes straight to installation progress. After base.Start,
 * it shows the progression page and sends that page's return through the shared completion
 * handler.
 */
using System.Windows;
using System.Windows.Navigation;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public partial class ProgressionLauncher : LauncherBase
  {
    public ProgressionLauncher( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
    }

    #region Base class overrides

    protected override void Start()
    {
      base.Start();

      InstallationProgressionPage progressionPage = new InstallationProgressionPage( this.Owner, this.InstallerContext );
      progressionPage.Return += this.Page_Return;
      this.NavigationService.Navigate( progressionPage );
    }

    #endregion
  }
}
