/*
 * First wizard page: Install ends the configuration, Cancel ends the wizard cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public class WelcomePage : PageBase
  {
    public WelcomePage( Window owner, InstallerContext installerContext )
      : base( owner, installerContext )
    {
      StackPanel panel = new StackPanel();
      panel.Children.Add( new TextBlock { Text = "Welcome" } );
      // The buttons raise routed commands, and the page's CommandBindings below handle them as
      // they bubble up.
      panel.Children.Add( new Button { Content = "Install", Command = Commands.Install, HorizontalAlignment = HorizontalAlignment.Right } );
      panel.Children.Add( new Button { Content = "Cancel", Command = Commands.Cancel, HorizontalAlignment = HorizontalAlignment.Right } );
      this.Content = panel;

      // Both commands end the page through OnReturn with the same InstallerContext; only the
      // Cancelled flag differs, false here and true for Cancel.
      this.CommandBindings.Add( new CommandBinding( Commands.Install, ( sender, e ) => this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( false, this.InstallerContext ) ) ) ) );
      this.CommandBindings.Add( new CommandBinding( Commands.Cancel, ( sender, e ) => this.OnReturn( new ReturnEventArgs<WizardContext>( new WizardContext( true, this.InstallerContext ) ) ) ) );
    }

    public override InstallationSteps CurrentStep
    {
      get { return InstallationSteps.Welcome; }
    }

    public override InstallationSteps AvailableSteps
    {
      // Welcome is the only flag set, so this page offers no other step.
      get { return InstallationSteps.Welcome; }
    }

    public override void NavigateToStep( InstallationSteps step )
    {
      // A request for Welcome is ignored because the page already shows it; any other step goes to
      // the base handling.
      if( step != InstallationSteps.Welcome )
        base.NavigateToStep( step );
    }
  }
}
