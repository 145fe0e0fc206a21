/*
 * Code-behind for the page shown when execution ended with no errors. On Start it has the
 * installer context build its list of applications to launch. Buttons raising
 * Commands.LaunchApplication start the chosen application, Commands.Cancel ends the wizard, and
 * the log link opens the installation log. Like the other closing pages, it is a single fixed
 * wizard step.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;
using System.Windows.Controls;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  /// <summary>
  /// Interaction logic for InstallationCompletedPage.xaml
  /// </summary>
  public partial class InstallationCompletedPage : PageBase
  {
    public override InstallationSteps CurrentStep
    {
      get { return InstallationSteps.InstallationCompleted; }
    }

    public override InstallationSteps AvailableSteps
    {
      get { return InstallationSteps.InstallationCompleted; }
    }

    protected override void Start()
    {
      base.Start();

      // Runs after base.Start; only the two completed pages build this launch list, while the
      // cancelled and failed pages never do.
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
      // The command's original source must be a Button whose DataContext is an
      // ApplicationToLaunchDefinition, as in a templated list item; otherwise nothing happens, but
      // the command is still marked handled.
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

            // Replace is case-sensitive: "%INSTALLDIR%\app.exe" with location X becomes
            // "X\app.exe", but "%installdir%" would be left as it is.
            string normalizedCommand = applicationToLaunch.Command.Replace( "%INSTALLDIR%", applicationToLaunch.GetNormalizedInstallationLocation() );

            Process.Start( new ProcessStartInfo( normalizedCommand ) );
          }
          catch
          {
            // Any exception, including one raised when Command is null, shows an error box built
            // from the Messages_UnableToLaunchApplication resource instead of propagating.
            WpfMessageBox.Show( this.Owner, this.FindResource( "Messages_UnableToLaunchApplication" ).ToString(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
          }
          finally
          {
            // The cursor is restored whether the launch succeeded or the error box was shown.
            this.Cursor = originalCursor;
          }
        }
      }

      e.Handled = true;
    }

    #endregion

    #region  Constructors

    public InstallationCompletedPage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      this.InitializeComponent();

      // Cancel and LaunchApplication are both bound here, so buttons inside the page's item
      // templates reach these handlers by routing upward.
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
    /// Works exactly like the cancelled page: the shell opens the log, failures are ignored, and
    /// the event is always handled.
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
