/*
 * Hosts the installer wizard and moves the user through three launchers in turn: configuration,
 * then progression, then finalization. Each launcher's Completed handler first detaches itself.
 * Then, depending on the stage and outcome, it starts the next stage, restarts the application
 * elevated, cancels the installer context or closes the window. The context's ExecuteCompleted
 * event starts finalization, and its other events drive taskbar progress, message boxes and tab
 * states. Each navigation to a wizard page updates the step tabs and a progress bar, and closing
 * is intercepted so the user confirms cancellation instead.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Shell;
using Xceed.Installer.Common;
using WinFormsDialogResult = System.Windows.Forms.DialogResult;
using WinFormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using WinFormsMessageBoxIcons = System.Windows.Forms.MessageBoxIcon;

namespace Xceed.Installer.UI
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Length of each animation that moves the step progress bar: 400 milliseconds.
    /// </summary>
    private static readonly TimeSpan DefaultProgressAnimationDuration = new TimeSpan( 0, 0, 0, 0, 400 );

    /// <summary>
    /// Page last shown in the frame, set by ContentFrame_Navigated and read by the tab refresh
    /// methods; it is null until the first page arrives.
    /// </summary>
    private PageBase m_currentPage;
    /// <summary>
    /// Launcher currently hosted in the frame; it is replaced at each stage, and its Completed
    /// handler is swapped to match.
    /// </summary>
    private LauncherBase m_currentLauncher;
    /// <summary>
    /// Set just before shutting down for an elevated restart, so OnClosing lets the window close
    /// without asking for confirmation.
    /// </summary>
    private bool m_restartingWithElevatedPriviledges;
    private InstallerContext m_installerContext;

    public MainWindow( InstallerContext installerContext )
    {
      if( installerContext == null )
        throw new ArgumentNullException( "installerContext" );

      // Set before InitializeComponent so the markup's bindings have the installer context as
      // their source when they are created.
      this.DataContext = installerContext;
      m_installerContext = installerContext;

      this.InitializeComponent();

      installerContext.ProgressChanged += this.InstallerContext_ProgressChanged;
      installerContext.ExecuteCompleted += this.InstallerContext_ExecuteCompleted;
      installerContext.MessageReported += this.InstallerContext_MessageReported;
      installerContext.PropertyChanged += this.InstallerContext_PropertyChanged;
    }

    #region Public interface

    /// <summary>
    /// Shows the window with the configuration wizard. When startAtProgress is true, it skips
    /// straight to the installation progress launcher instead; each launcher gets the Completed
    /// handler for its own stage.
    /// </summary>
    public void Show( bool startAtProgress )
    {
      if( !startAtProgress )
      {
        // Start at the beginning.
        m_currentLauncher = new ConfigurationLauncher( this, m_installerContext );
        m_currentLauncher.Completed += this.ConfigurationLauncher_Completed;
      }
      else
      {
        // Start at the installation progression.
        m_currentLauncher = new ProgressionLauncher( this, m_installerContext );
        m_currentLauncher.Completed += this.ProgressionLauncher_Completed;
      }

      contentFrame.Navigate( m_currentLauncher );

      this.Show();
    }

    #endregion

    #region Handled events

    /// <summary>
    /// Closing is refused unless an elevated restart is under way or execution has moved to the
    /// background. Otherwise the installer is paused while the user is asked to confirm, and
    /// answering Yes requests cancellation. The window stays open in every one of these branches.
    /// The finally block resumes execution even when the context cannot be cancelled or the user
    /// answers No.
    /// </summary>
    protected override void OnClosing( CancelEventArgs e )
    {
      InstallerContext installerContext = m_installerContext;

      if( m_restartingWithElevatedPriviledges || ( installerContext.ExecutionState == ExecutionState.Background ) )
      {
        base.OnClosing( e );
        return;
      }

      e.Cancel = true;

      // Once cancellation has been requested, later close attempts return here without pausing or
      // asking again.
      if( installerContext.IsCancelled )
        return;

      try
      {
        installerContext.PauseAsync();

        if( !installerContext.CanCancel )
          return;

        if( WinFormsDialogResult.No == WpfMessageBox.Show( this, this.FindResource( "Messages_ConfirmCancellation" ).ToString(), WinFormsMessageBoxButtons.YesNo, WinFormsMessageBoxIcons.Question, WinFormsDialogResult.No ) )
          return;

        installerContext.CancelAsync();
      }
      finally
      {
        installerContext.ResumeAsync();
      }
    }

    protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      base.OnMouseLeftButtonDown( e );
      // DragMove lets the user move the window from any point where the left-button press reaches
      // it.
      this.DragMove();
    }

    /// <summary>
    /// Runs when the configuration wizard returns. If the user finished the wizard, installation
    /// continues only with administrator rights. An elevated process continues in this window with
    /// the progression launcher, while a non-elevated one hands its state to a new elevated copy of
    /// itself and shuts down. If the wizard was cancelled, the installer context is cancelled.
    /// </summary>
    private void ConfigurationLauncher_Completed( object sender, CompletedEventArgs e )
    {
      // Detached first, so the old launcher no longer reaches this handler once m_currentLauncher
      // is replaced.
      m_currentLauncher.Completed -= this.ConfigurationLauncher_Completed;

      if( !e.Cancelled )
      {
        if( !( ( App )Application.Current ).IsAdmin )
        {
          // Serialize the current installer context.
          string tempFilename = System.IO.Path.GetTempFileName();
          // The installer context is written to a temporary file with binary serialization, and
          // the new process receives that file's path as its only command-line argument.
          IFormatter formatter = new BinaryFormatter();

          try
          {
            using( FileStream tempStream = File.Create( tempFilename ) )
            {
              formatter.Serialize( tempStream, m_installerContext );
            }

            ProcessStartInfo startInfo = new ProcessStartInfo();

            startInfo.Arguments = ( "SerializedInstallerContextFilename=\"" + tempFilename + "\"" );
            startInfo.FileName = Assembly.GetExecutingAssembly().Location;
            // The runas verb asks Windows to start the same executable with elevated rights, which
            // normally shows a consent prompt.
            startInfo.Verb = "runas";

            Process process = new Process();
            process.StartInfo = startInfo;
            process.Start();

            // We're being restarted with elevated priviledges.
            m_restartingWithElevatedPriviledges = true;
            Application.Current.Shutdown( App.RestartingWithElevatedPriviledges );
          }
          catch
          {
            if( File.Exists( tempFilename ) )
            {
              try
              {
                File.Delete( tempFilename );
              }
              catch { }
            }

            // We didn't get the required elevated privileges, cancel the installation.
            m_installerContext.CancelAsync();
          }
        }
        else
        {
          // Already elevated, so installation proceeds in this process with the progression
          // launcher.
          m_currentLauncher = new ProgressionLauncher( this, m_installerContext );
          m_currentLauncher.Completed += this.ProgressionLauncher_Completed;
          contentFrame.Navigate( m_currentLauncher );
        }
      }
      else
      {
        m_installerContext.CancelAsync();
      }
    }

    /// <summary>
    /// Only a cancelled progression does anything here; finalization is started separately from
    /// InstallerContext_ExecuteCompleted.
    /// </summary>
    private void ProgressionLauncher_Completed( object sender, CompletedEventArgs e )
    {
      m_currentLauncher.Completed -= this.ProgressionLauncher_Completed;

      if( e.Cancelled )
      {
        m_installerContext.CancelAsync();
      }
    }

    /// <summary>
    /// Finalization is the last stage, so its return closes the window.
    /// </summary>
    private void FinalizationLauncher_Completed( object sender, CompletedEventArgs e )
    {
      m_currentLauncher.Completed -= this.FinalizationLauncher_Completed;
      this.Close();
    }

    /// <summary>
    /// Each navigation to a wizard page records that page as current and refreshes the tab states.
    /// It then checks the tab for the page's step and animates the step progress bar to that step's
    /// position, for example 3 for CustomizeInstallation. Content that is not a PageBase, such as a
    /// launcher itself, is ignored.
    /// </summary>
    private void ContentFrame_Navigated( object sender, NavigationEventArgs e )
    {
      PageBase currentPage = e.Content as PageBase;
      DoubleAnimation progressAnimation = new DoubleAnimation();

      if( currentPage == null )
        return;

      m_currentPage = currentPage;

      // Completed state is refreshed before enabled state because RefreshTabEnabledState reads the
      // IsCompleted flags this call sets.
      this.RefreshTabCompletedState();
      this.RefreshTabEnabledState();

      switch( currentPage.CurrentStep )
      {
        case InstallationSteps.Welcome:
        {
          this.welcomeRadio.IsChecked = true;
          this.licenseAgreementRadio.IsChecked = false;
          this.customizeInstallationRadio.IsChecked = false;
          this.noticesRadio.IsChecked = false;
          this.installationProgressRadio.IsChecked = false;
          this.installationCompleteRadio.IsChecked = false;

          progressAnimation = new DoubleAnimation( 1, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );
          break;
        }
        case InstallationSteps.LicenseAgreement:
        {
          this.welcomeRadio.IsChecked = false;
          this.licenseAgreementRadio.IsChecked = true;
          this.customizeInstallationRadio.IsChecked = false;
          this.noticesRadio.IsChecked = false;
          this.installationProgressRadio.IsChecked = false;
          this.installationCompleteRadio.IsChecked = false;

          progressAnimation = new DoubleAnimation( 2, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );
          break;
        }
        case InstallationSteps.CustomizeInstallation:
        {
          this.welcomeRadio.IsChecked = false;
          this.licenseAgreementRadio.IsChecked = false;
          this.customizeInstallationRadio.IsChecked = true;
          this.noticesRadio.IsChecked = false;
          this.installationProgressRadio.IsChecked = false;
          this.installationCompleteRadio.IsChecked = false;

          progressAnimation = new DoubleAnimation( 3, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );
          break;
        }
        case InstallationSteps.Notices:
        {
          this.welcomeRadio.IsChecked = false;
          this.licenseAgreementRadio.IsChecked = false;
          this.customizeInstallationRadio.IsChecked = false;
          this.noticesRadio.IsChecked = true;
          this.installationProgressRadio.IsChecked = false;
          this.installationCompleteRadio.IsChecked = false;

          progressAnimation = new DoubleAnimation( 4, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );
          break;
        }
        case InstallationSteps.InstallationProgression:
        {
          this.welcomeRadio.IsChecked = false;
          this.licenseAgreementRadio.IsChecked = false;
          this.customizeInstallationRadio.IsChecked = false;
          this.noticesRadio.IsChecked = false;
          this.installationProgressRadio.IsChecked = true;
          this.installationCompleteRadio.IsChecked = false;

          progressAnimation = new DoubleAnimation( 5, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );
          break;
        }
        // All four end results share the last tab and the bar value 6.
        case InstallationSteps.InstallationCompleted:
        case InstallationSteps.InstallationCompletedWithErrors:
        case InstallationSteps.InstallationFailed:
        case InstallationSteps.InstallationCancelled:
        {
          this.welcomeRadio.IsChecked = false;
          this.licenseAgreementRadio.IsChecked = false;
          this.customizeInstallationRadio.IsChecked = false;
          this.noticesRadio.IsChecked = false;
          this.installationProgressRadio.IsChecked = false;
          this.installationCompleteRadio.IsChecked = true;

          progressAnimation = new DoubleAnimation( 6, DefaultProgressAnimationDuration );
          this.stepsProgression.BeginAnimation( ProgressBar.ValueProperty, progressAnimation );

          break;
        }
      }

      // Flashes the window after each page change, drawing attention to the new step.
      FlashWindowInterop.FlashWindow( this, 10 );
    }

    /// <summary>
    /// Tab clicks go through the launcher to the page currently shown, whose NavigateToStep
    /// override handles the jump; the base PageBase version throws.
    /// </summary>
    private void WelcomeRadio_Click( object sender, RoutedEventArgs e )
    {
      m_currentLauncher.NavigateToStep( InstallationSteps.Welcome );
    }

    private void LicenseAgreementRadio_Click( object sender, RoutedEventArgs e )
    {
      m_currentLauncher.NavigateToStep( InstallationSteps.LicenseAgreement );
    }

    private void CustomizeInstallationRadio_Click( object sender, RoutedEventArgs e )
    {
      m_currentLauncher.NavigateToStep( InstallationSteps.CustomizeInstallation );
    }

    private void NoticesRadio_Click( object sender, RoutedEventArgs e )
    {
      m_currentLauncher.NavigateToStep( InstallationSteps.Notices );
    }

    private void InstallationProgressRadio_Click( object sender, RoutedEventArgs e )
    {
    }

    private void InstallationCompleteRadio_Click( object sender, RoutedEventArgs e )
    {
    }

    /// <summary>
    /// Converts the percentage to the 0 to 1 fraction the taskbar uses; for example, 45 becomes
    /// 0.45, and zero or negative values show as 0.
    /// </summary>
    private void InstallerContext_ProgressChanged( object sender, ProgressChangedEventArgs e )
    {
      this.mainWindowTaskBarInfo.ProgressValue = ( ( e.ProgressPercentage > 0 ) ? ( e.ProgressPercentage / 100.0d ) : 0 );
    }

    /// <summary>
    /// The taskbar shows an error state only when execution ended with an error and was not
    /// cancelled. Whatever the outcome, the finalization launcher then replaces the current one.
    /// </summary>
    private void InstallerContext_ExecuteCompleted( object sender, AsyncCompletedEventArgs e )
    {
      this.mainWindowTaskBarInfo.ProgressState = ( ( e.Cancelled || ( e.Error == null ) ) ? TaskbarItemProgressState.None : TaskbarItemProgressState.Error );

      m_currentLauncher = new FinalizationLauncher( this, m_installerContext );
      m_currentLauncher.Completed += this.FinalizationLauncher_Completed;
      contentFrame.Navigate( m_currentLauncher );
    }

    private void InstallerContext_MessageReported( object sender, MessageReportedEventArgs e )
    {
      // The user's answer is written back into the event arguments so the code that raised the
      // event can read it.
      e.Result = WpfMessageBox.Show( this, e.Message, e.MessageBoxButtons, e.MessageBoxIcon );
    }

    private void InstallerContext_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      // Property names are compared ignoring case. A change to notices or license acceptance can
      // enable or disable tabs and clear completed marks, so both tab states are recomputed.
      if( ( string.Compare( e.PropertyName, "HasNotices", true ) == 0 ) || ( string.Compare( e.PropertyName, "IsLicenseAgreementAccepted", true ) == 0 ) )
      {
        this.RefreshTabCompletedState();
        this.RefreshTabEnabledState();
      }

      // Foreground execution sets the taskbar progress display back to normal.
      if( ( string.Compare( e.PropertyName, "ExecutionState", true ) == 0 ) && ( m_installerContext.ExecutionState == ExecutionState.Foreground ) )
      {
        this.mainWindowTaskBarInfo.ProgressState = TaskbarItemProgressState.Normal;
      }
    }

    private void CloseWindowButton_Click( object sender, RoutedEventArgs e )
    {
      this.Close();
    }

    private void MinimizeWindowButton_Click( object sender, RoutedEventArgs e )
    {
      this.WindowState = WindowState.Minimized;
    }

    #endregion

    /// <summary>
    /// Marks tabs as completed by comparing the current step with each tab's step, which relies on
    /// InstallationSteps values rising in wizard order. Marks only accumulate, except the
    /// customization and notices marks. Those are cleared while the current page comes before them
    /// and the license is not accepted. For example, on the license page after the license is
    /// unaccepted, a customization tab completed earlier loses its mark.
    /// </summary>
    private void RefreshTabCompletedState()
    {
      if( m_currentPage == null )
        return;

      if( m_currentPage.CurrentStep >= InstallationSteps.Welcome )
      {
        this.welcomeRadio.IsCompleted = true;
      }
      if( m_currentPage.CurrentStep >= InstallationSteps.LicenseAgreement )
      {
        this.licenseAgreementRadio.IsCompleted = true;
      }
      if( m_currentPage.CurrentStep >= InstallationSteps.CustomizeInstallation )
      {
        this.customizeInstallationRadio.IsCompleted = true;
      }
      else
      {
        this.customizeInstallationRadio.IsCompleted &= m_installerContext.IsLicenseAgreementAccepted;
      }

      if( m_currentPage.CurrentStep >= InstallationSteps.Notices )
      {
        this.noticesRadio.IsCompleted = true;
      }
      else
      {
        this.noticesRadio.IsCompleted &= m_installerContext.IsLicenseAgreementAccepted;
      }

      if( m_currentPage.CurrentStep >= InstallationSteps.InstallationProgression )
      {
        this.installationProgressRadio.IsCompleted = true;
      }

      if( ( m_currentPage.CurrentStep >= InstallationSteps.InstallationCompleted ) ||
        ( m_currentPage.CurrentStep >= InstallationSteps.InstallationCompletedWithErrors ) ||
        ( m_currentPage.CurrentStep >= InstallationSteps.InstallationCancelled ) ||
        ( m_currentPage.CurrentStep >= InstallationSteps.InstallationFailed ) )
      {
        this.installationCompleteRadio.IsCompleted = true;
      }
    }

    /// <summary>
    /// A tab is enabled only when the current page lists its step in AvailableSteps, tested
    /// bitwise. Every tab except welcome must also already be completed. Customization and notices
    /// also need an accepted license, and notices additionally needs HasNotices. For example, a
    /// license tab the user has not yet reached stays disabled even if the page lists its step.
    /// </summary>
    private void RefreshTabEnabledState()
    {
      if( m_currentPage == null )
        return;

      this.welcomeRadio.IsEnabled = ( ( m_currentPage.AvailableSteps & InstallationSteps.Welcome ) == InstallationSteps.Welcome );
      this.licenseAgreementRadio.IsEnabled = ( ( m_currentPage.AvailableSteps & InstallationSteps.LicenseAgreement ) == InstallationSteps.LicenseAgreement ) && this.licenseAgreementRadio.IsCompleted;
      this.customizeInstallationRadio.IsEnabled = ( ( m_currentPage.AvailableSteps & InstallationSteps.CustomizeInstallation ) == InstallationSteps.CustomizeInstallation ) && m_installerContext.IsLicenseAgreementAccepted && this.customizeInstallationRadio.IsCompleted;
      this.noticesRadio.IsEnabled = ( ( m_currentPage.AvailableSteps & InstallationSteps.Notices ) == InstallationSteps.Notices ) && m_installerContext.HasNotices && m_installerContext.IsLicenseAgreementAccepted && this.noticesRadio.IsCompleted;
      this.installationProgressRadio.IsEnabled = ( ( m_currentPage.AvailableSteps & InstallationSteps.InstallationProgression ) == InstallationSteps.InstallationProgression ) && this.installationProgressRadio.IsCompleted;
      this.installationCompleteRadio.IsEnabled = ( ( ( m_currentPage.AvailableSteps & InstallationSteps.InstallationCompleted ) == InstallationSteps.InstallationCompleted ) ||
        ( ( m_currentPage.AvailableSteps & InstallationSteps.InstallationCompletedWithErrors ) == InstallationSteps.InstallationCompletedWithErrors ) ||
        ( ( m_currentPage.AvailableSteps & InstallationSteps.InstallationCancelled ) == InstallationSteps.InstallationCancelled ) ||
        ( ( m_currentPage.AvailableSteps & InstallationSteps.InstallationFailed ) == InstallationSteps.InstallationFailed ) ) &&
        this.installationCompleteRadio.IsCompleted;
    }
  }
}
