/*
 * Code-behind for the page shown when execution finished but one or more installer actions
 * recorded errors. Like the completed page, it prepares the launch list on Start and handles
 * LaunchApplication, Cancel and the log link. It also filters a collection view down to the failed
 * actions. Its support link composes an e-mail that lists each failed action with its exception
 * text.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Controls;
using System.Windows.Data;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  /// <summary>
  /// Interaction logic for InstallationCompletedWithErrorsPage.xaml
  /// </summary>
  public partial class InstallationCompletedWithErrorsPage : PageBase
  {
    public override InstallationSteps CurrentStep
    {
      get { return InstallationSteps.InstallationCompletedWithErrors; }
    }

    public override InstallationSteps AvailableSteps
    {
      get { return InstallationSteps.InstallationCompletedWithErrors; }
    }

    protected override void Start()
    {
      base.Start();

      // Applications can still be launched despite errors, so the launch list is built here just
      // as on the completed page.
      this.InstallerContext.PrepareApplicationsToLaunchList();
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
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }

    private void OnLaunchApplicationExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      Button launchButton = e.OriginalSource as Button;
      if( launchButton != null )
      {
        ApplicationToLaunchDefinition applicationToLaunch = launchButton.DataContext as ApplicationToLaunchDefinition;
        if( applicationToLaunch != null )
        {
          Cursor originalCursor = this.Cursor;

          try
          {
            this.Cursor = Cursors.Wait;

            // Same substitution as on the completed page: only the exact uppercase %INSTALLDIR%
            // token is replaced with the normalized install location.
            string normalizedCommand = applicationToLaunch.Command.Replace( "%INSTALLDIR%", applicationToLaunch.GetNormalizedInstallationLocation() );

            Process.Start( new ProcessStartInfo( normalizedCommand ) );
          }
          catch
          {
            // A failed launch shows an error box instead of closing the page or propagating the
            // exception.
            WpfMessageBox.Show( this.Owner, this.FindResource( "Messages_UnableToLaunchApplication" ).ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
          }
          finally
          {
            this.Cursor = originalCursor;
          }
        }
      }

      e.Handled = true;
    }

    #endregion

    #region  Constructors

    public InstallationCompletedWithErrorsPage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      this.InitializeComponent();

      this.CommandBindings.Add( new CommandBinding( Commands.Cancel, this.OnCancelExecuted, this.OnCancelCanExecute ) );
      this.CommandBindings.Add( new CommandBinding( Commands.LaunchApplication, this.OnLaunchApplicationExecuted ) );
    }

    #endregion

    #region  Event Handlers

    private void CloseButton_Click( object sender, RoutedEventArgs e )
    {
      this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) );
    }

    /// <summary>
    /// Only InstallerActionBase items whose HasExecutionError is true pass; items of any other type
    /// are rejected.
    /// </summary>
    private void FailedActionsCollectionViewSource_Filter( object sender, FilterEventArgs e )
    {
      bool result = false;

      InstallerActionBase installerAction = e.Item as InstallerActionBase;
      if( installerAction != null )
      {
        result = installerAction.HasExecutionError;
      }

      e.Accepted = result;
    }

    private void MailToSupportHyperlink_RequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      // The title resource is used as a format string with the package name as its only argument.
      string title = string.Format( this.FindResource( "Messages_FailedInstallationEmailTitle" ).ToString(), this.InstallerContext.InstallConfigurationData.PackageName );
      StringBuilder messageBody = new StringBuilder();

      // Each failed action adds one line: the body resource formatted with "name vversion", for
      // example "Foo v1.2.3", and the exception's ToString text. With no failures the body stays
      // empty.
      if( this.InstallerContext.HasExecutionErrors )
      {
        foreach( InstallerActionBase installerAction in this.InstallerContext.InstallerActions )
        {
          if( installerAction.HasExecutionError )
          {
            messageBody.AppendLine( string.Format( this.FindResource( "Messages_FailedPackageInstallationEmailBody" ).ToString(), string.Format( "{0} v{1}", installerAction.ProductName, installerAction.ProductVersionComplete ), installerAction.ExecutionError.ToString() ) );
          }
        }
      }

      // The cast requires Application.Current to be this program's App type; EmailSupport receives
      // the title and the built body.
      App app = ( ( App )App.Current );
      app.EmailSupport( title, messageBody.ToString(), true );

      // Handling the request keeps the hyperlink from navigating to about:blank.
      e.Handled = true;
    }

    /// <summary>
    /// Opens the log the same way as the other closing pages; any failure is silently ignored.
    /// </summary>
    private void ShowInstallationLog_RequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      Cursor originalCursor = this.Cursor;

      try
      {
        this.Cursor = Cursors.Wait;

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
