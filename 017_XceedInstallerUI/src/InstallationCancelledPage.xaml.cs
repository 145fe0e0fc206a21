/*
 * Code-behind for the page shown after the user cancels. It pins the wizard to a single step. When
 * the Cancel command runs it ends the wizard with a WizardContext whose flag is false. The log
 * link hands the installation log file to the shell to open.
 */
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Controls;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  /// <summary>
  /// Interaction logic for InstallationCancelledPage.xaml
  /// </summary>
  public partial class InstallationCancelledPage : PageBase
  {
    public override InstallationSteps CurrentStep
    {
      // CurrentStep and AvailableSteps both report only this step, and NavigateToStep does
      // nothing, so the wizard cannot move anywhere else from here.
      get { return InstallationSteps.InstallationCancelled; }
    }

    public override InstallationSteps AvailableSteps
    {
      get { return InstallationSteps.InstallationCancelled; }
    }

    public override void NavigateToStep( InstallationSteps step )
    {
    }

    #region  Commands Bindings

    private void OnCancelCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      // Close is always enabled, and marking the query handled keeps it from reaching outer
      // command bindings.
      e.CanExecute = true;
      e.Handled = true;
    }

    private void OnCancelExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }
    #endregion

    #region  Constructors

    public InstallationCancelledPage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      this.InitializeComponent();

      // The XAML Close button is bound to Commands.Cancel, so this binding is what ends the
      // wizard.
      this.CommandBindings.Add( new CommandBinding( Commands.Cancel, this.OnCancelExecuted, this.OnCancelCanExecute ) );
    }

    #endregion

    #region  Event Handlers

    private void CloseButton_Click( object sender, RoutedEventArgs e )
    {
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }

    private void ShowInstallationLog_RequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      Cursor originalCursor = this.Cursor;

      try
      {
        this.Cursor = Cursors.Wait;

        // Starting the log path lets the shell open it with the file's associated program; any
        // failure is swallowed and the link simply does nothing.
        Process.Start( new ProcessStartInfo( this.InstallerContext.InstallationLogFilename ) );
      }
      catch
      {
      }
      finally
      {
        this.Cursor = originalCursor;
        // Marking the request handled keeps it from bubbling up to the hosting navigator, which
        // would otherwise follow the about:blank link.
        e.Handled = true;
      }
    }

    #endregion
  }
}
