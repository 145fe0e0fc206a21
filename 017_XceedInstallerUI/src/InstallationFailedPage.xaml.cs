/*
 * Code-behind for the page shown when execution stopped with a top-level error that is not a user
 * cancellation. It ends the wizard on Cancel and opens the installation log on request. It also
 * builds a support e-mail whose body carries the exception's full text.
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
  /// Interaction logic for InstallationFailedPage.xaml
  /// </summary>
  public partial class InstallationFailedPage : PageBase
  {
    public override InstallationSteps CurrentStep
    {
      get { return InstallationSteps.InstallationFailed; }
    }

    public override InstallationSteps AvailableSteps
    {
      get { return InstallationSteps.InstallationFailed; }
    }

    public override void NavigateToStep( InstallationSteps step )
    {
    }

    #region  Commands Bindings

    private void OnCancelCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      e.CanExecute = true;
      e.Handled = true;
    }

    private void OnCancelExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // The false flag matches the other closing pages; only the progression page returns true,
      // and only after a confirmed cancel.
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }
    #endregion

    #region  Constructors

    public InstallationFailedPage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      this.InitializeComponent();

      this.CommandBindings.Add( new CommandBinding( Commands.Cancel, this.OnCancelExecuted, this.OnCancelCanExecute ) );
    }

    #endregion

    #region  Event Handlers

    private void CloseButton_Click( object sender, RoutedEventArgs e )
    {
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }

    private void MailToSupportHyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      string title = string.Format( this.FindResource( "Messages_FailedInstallationEmailTitle" ).ToString(), this.InstallerContext.InstallConfigurationData.PackageName );
      string messageBody = string.Empty;

      // Without a top-level error the body stays empty, and EmailSupport is still called with just
      // the title.
      if( this.InstallerContext.ExecutionError != null )
      {
        // Exception.ToString includes the type, message, inner exceptions and stack trace, so the
        // body carries the full details.
        messageBody = string.Format( this.FindResource( "Messages_FailedInstallationEmailBody" ).ToString(), this.InstallerContext.ExecutionError.ToString() );
      }

      App app = ( ( App )App.Current );
      app.EmailSupport( title, messageBody, true );

      e.Handled = true;
    }

    private void ShowInstallationLog_RequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      Cursor originalCursor = this.Cursor;

      try
      {
        this.Cursor = Cursors.Wait;

        // As on the other pages, an unopenable log is ignored and the cursor is restored in
        // finally.
        Process.Start( new ProcessStartInfo( this.InstallerContext.InstallationLogFilename ) );
      }
      catch
      {
      }
      finally
      {
        this.Cursor = originalCursor;
        e.Handled = true;
      }
    }

    #endregion
  }
}
