/*
 * Common base for the wizard pages. It holds the owner window and installer context and binds the
 * page to that context. It also declares the step the page represents and the steps reachable from
 * it, which the main window reads to set its tabs.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public abstract class PageBase : PageFunction<WizardContext>
  {
    public PageBase( Window owner, InstallerContext installerContext )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );
      if( installerContext == null )
        throw new ArgumentNullException( "installerContext" );

      this.Owner = owner;
      this.DataContext = installerContext;
      this.InstallerContext = installerContext;
      this.KeepAlive = true;
    }

    public Window Owner
    {
      get;
      private set;
    }

    public InstallerContext InstallerContext
    {
      get;
      private set;
    }

    public virtual void NavigateToStep( InstallationSteps step )
    {
      // Pages override this for the steps they can jump to; any step that reaches this base
      // version throws.
      throw new InvalidOperationException( "An invalid step was provided." );
    }

    public abstract InstallationSteps CurrentStep
    {
      get;
    }

    public abstract InstallationSteps AvailableSteps
    {
      get;
    }

    #region Base class overrides

    protected override void Start()
    {
      base.Start();

      // Asks WPF to re-evaluate command availability once the new page has started, so its buttons
      // reflect the current context.
      CommandManager.InvalidateRequerySuggested();
    }

    #endregion
  }
}
