/*
 * Chooses and shows the wizard's closing page from how execution ended: a cancellation exception,
 * any other top-level error, errors recorded on individual actions, or none. Start navigates to
 * that page and hooks its Return to the base class's Page_Return.
 */
using System.Windows;
using System.Windows.Navigation;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class FinalizationLauncher : LauncherBase
  {
    public FinalizationLauncher( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
    }

    protected override void Start()
    {
      base.Start();

      PageFunction<WizardContext> completionPage = this.CreateCompletionPage();
      completionPage.Return += this.Page_Return;

      this.NavigationService.Navigate( completionPage );
    }

    private PageFunction<WizardContext> CreateCompletionPage()
    {
      InstallerContext installerContext = this.InstallerContext;

      // Order matters: a top-level ExecutionError wins over HasExecutionErrors, so a run with both
      // shows the cancelled or failed page, never the completed-with-errors page.
      if( installerContext.ExecutionError != null )
      {
        if( installerContext.ExecutionError is UserCancelledException )
        {
          return new InstallationCancelledPage( this.Owner, installerContext );
        }
        else
        {
          return new InstallationFailedPage( this.Owner, installerContext );
        }
      }
      else if( installerContext.HasExecutionErrors )
      {
        return new InstallationCompletedWithErrorsPage( this.Owner, installerContext );
      }
      else
      {
        return new InstallationCompletedPage( this.Owner, installerContext );
      }
    }
  }
}
