/*
 * Starts the running phase: it navigates to the progression page, hooks that page's Return to
 * Page_Return, then prepares the installer actions and starts them asynchronously.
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

    protected override void Start()
    {
      base.Start();

      InstallationProgressionPage progressionPage = new InstallationProgressionPage( this.Owner, this.InstallerContext );
      // The hook is attached before navigating, so any return from the page, including a confirmed
      // cancel, reaches Page_Return.
      progressionPage.Return += this.Page_Return;
      this.NavigationService.Navigate( progressionPage );

      this.InstallerContext.PrepareInstallerActions();
      // We want to synchronously get to the progression page to give some visual feedback.
      this.InstallerContext.ExecuteAsync();
    }
  }
}
