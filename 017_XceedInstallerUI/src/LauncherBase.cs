/*
 * Base for launchers that host a chain of wizard pages inside a navigation frame and report when
 * the chain ends. Start hooks the frame's Navigated event to track the page now shown.
 * NavigateToStep forwards tab requests to that page. Page_Return unhooks, passes the result back
 * to the caller and raises Completed with the result's cancellation flag. Subclasses call
 * base.Start before navigating to their first page.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using Xceed.Installer.Common;

namespace Xceed.Installer.UI
{
  public abstract class LauncherBase : PageFunction<WizardContext>
  {
    private PageBase m_currentPage;
    private NavigationService m_navigationService;

    protected LauncherBase( Window owner, InstallerContext installerContext )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );
      if( installerContext == null )
        throw new ArgumentNullException( "installerContext" );

      this.Owner = owner;
      this.InstallerContext = installerContext;
      // KeepAlive keeps this instance in the navigation journal instead of recreating it, so its
      // fields and event subscriptions survive navigation.
      this.KeepAlive = true;
    }

    public event EventHandler<CompletedEventArgs> Completed;

    protected virtual void OnCompleted( CompletedEventArgs e )
    {
      if( this.Completed != null )
        this.Completed( this, e );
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

    #region Base class overrides

    protected override void Start()
    {
      base.Start();

      m_navigationService = this.NavigationService;
      m_navigationService.Navigated += this.NavigationService_Navigated;
    }

    #endregion

    public void NavigateToStep( InstallationSteps step )
    {
      if( m_currentPage == null )
        return;

      m_currentPage.NavigateToStep( step );
    }

    private void NavigationService_Navigated( object sender, NavigationEventArgs e )
    {
      m_currentPage = e.Content as PageBase;
    }

    protected void Page_Return( object sender, ReturnEventArgs<WizardContext> e )
    {
      if( m_navigationService != null )
      {
        m_navigationService.Navigated -= this.NavigationService_Navigated;
        m_navigationService = null;
      }

      this.OnReturn( e );
      this.OnCompleted( new CompletedEventArgs( e.Result.Cancelled ) );
    }
  }
}
