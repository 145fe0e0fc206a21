/*
 * Code-behind for the page shown while the installer runs. Cancel is enabled only while the
 * context allows cancellation and has not already been cancelled. Running it pauses the installer
 * and asks for confirmation; on Yes it ends the wizard with a true flag, and it always resumes.
 * While loaded, the page listens to the context to scroll the running action into view and to
 * refresh the command state.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  /// <summary>
  /// Interaction logic for InstallationProgressionPage.xaml
  /// </summary>
  public partial class InstallationProgressionPage : PageBase
  {
    public override InstallationSteps CurrentStep
    {
      get { return InstallationSteps.InstallationProgression; }
    }

    public override InstallationSteps AvailableSteps
    {
      get { return InstallationSteps.InstallationProgression; }
    }

    public override void NavigateToStep( InstallationSteps step )
    {
    }

    #region  Commands Bindings

    private void OnCancelCanExecute( object sender, CanExecuteRoutedEventArgs e )
    {
      // CanCancel can change during the run; the CanCancelChanged handler forces a requery so the
      // Cancel button's enabled state follows it.
      e.CanExecute = this.InstallerContext.CanCancel && ( !this.InstallerContext.IsCancelled );
      e.Handled = true;
    }

    private void OnCancelExecuted( object sender, ExecutedRoutedEventArgs e )
    {
      // We pause the installer so that there is no risk of the installation completing before
      // the user has a chance to confirm the cancellation.
      this.InstallerContext.PauseAsync();

      try
      {
        // The confirmation text comes from the Messages_ConfirmCancellation resource, and only a
        // Yes answer ends the wizard.
        System.Windows.Forms.DialogResult result = WpfMessageBox.Show( this.Owner, this.FindResource( "Messages_ConfirmCancellation" ).ToString(), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.DialogResult.No );
        if( result == System.Windows.Forms.DialogResult.Yes )
        {
          // The true flag is what sets this return apart from the closing pages, which all pass
          // false.
          this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( true, this.InstallerContext ) ) );
        }
      }
      finally
      {
        // Resuming in finally keeps the installer going whether the answer is No or Yes, or if the
        // message box throws.
        this.InstallerContext.ResumeAsync();
      }
    }
    #endregion

    #region  Constructors

    public InstallationProgressionPage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      this.InitializeComponent();

      // Subscribing on Loaded and unsubscribing on Unloaded means the context stops calling this
      // page once it leaves the visual tree.
      this.Loaded += new RoutedEventHandler( this.OnLoaded );
      this.Unloaded += new RoutedEventHandler( this.OnUnloaded );

      this.CommandBindings.Add( new CommandBinding( Commands.Cancel, this.OnCancelExecuted, this.OnCancelCanExecute ) );
    }

    #endregion

    #region  Event Handlers

    private void OnLoaded( object sender, RoutedEventArgs e )
    {
      if( this.InstallerContext != null )
      {
        this.InstallerContext.PropertyChanged += this.InstallerContext_PropertyChanged;
        this.InstallerContext.CanCancelChanged += this.InstallerContext_CanCancelChanged;
      }
    }

    private void OnUnloaded( object sender, RoutedEventArgs e )
    {
      if( this.InstallerContext != null )
      {
        this.InstallerContext.PropertyChanged -= this.InstallerContext_PropertyChanged;
        this.InstallerContext.CanCancelChanged -= this.InstallerContext_CanCancelChanged;
      }
    }

    /// <summary>
    /// Scrolls the list so the action now running is visible.
    /// </summary>
    private void InstallerContext_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      // The property name is compared case-insensitively, and every other property change is
      // ignored.
      if( string.Compare( e.PropertyName, "CurrentAction", true ) == 0 )
      {
        int actionCount = this.actionList.Items.Count;

        // Every item is checked rather than stopping at the first match. ContainerFromItem returns
        // null for items that have no generated container yet, and those items are skipped.
        for( int index = 0; index < actionCount; ++index )
        {
          InstallerActionBase actionData = this.actionList.Items[ index ] as InstallerActionBase;

          if( ( actionData != null ) && ( actionData == this.InstallerContext.CurrentAction ) )
          {
            FrameworkElement element = this.actionList.ItemContainerGenerator.ContainerFromItem( actionData ) as FrameworkElement;
            if( element != null )
            {
              // BringIntoView is queued at Render priority, behind pending Normal and DataBind
              // work, so the container's layout is current when it is scrolled into view.
              element.Dispatcher.BeginInvoke( new Action( () =>
              {
                element.BringIntoView();
              } ), System.Windows.Threading.DispatcherPriority.Render );
            }

          }
        }
      }
    }

    private void InstallerContext_CanCancelChanged( object sender, CanCancelChangedEventArgs e )
    {
      // InvalidateRequerySuggested makes WPF re-run CanExecute, which is what enables or disables
      // the Cancel button.
      CommandManager.InvalidateRequerySuggested();
    }

    #endregion
  }
}
