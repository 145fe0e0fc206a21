/*
 * Stand-in for Xceed.Installer.Common (the maker's installer engine driven by the installer UI):
 * a plain installer context holding the members the UI calls. Execution walks the prepared
 * actions on a background worker, reporting progress, honouring pause and cancel.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;

namespace Xceed.Installer.Common
{
  public enum ExecutionState
  {
    Foreground,
    Background
  }

  public enum InstallAction
  {
    DoNotInstall,
    Install
  }

  [Serializable]
  public class UserCancelledException : Exception
  {
    public UserCancelledException()
      : base( "The installation was cancelled by the user." )
    {
    }
  }

  [Serializable]
  public class InstallConfigurationData
  {
    public string PackageName { get; set; }
  }

  [Serializable]
  public abstract class InstallerActionBase
  {
    public string ProductName { get; set; }
    public string ProductVersionComplete { get; set; }
    public Exception ExecutionError { get; set; }

    public bool HasExecutionError
    {
      get { return ( this.ExecutionError != null ); }
    }
  }

  [Serializable]
  public class InstallPackageAction : InstallerActionBase
  {
  }

  [Serializable]
  public class RemovePackageAction : InstallerActionBase
  {
  }

  [Serializable]
  public class ApplicationToLaunchDefinition
  {
    public string Command { get; set; }
    public string InstallationLocation { get; set; }

    public string GetNormalizedInstallationLocation()
    {
      return ( this.InstallationLocation ?? string.Empty ).TrimEnd( '\\', '/' );
    }
  }

  public class MessageReportedEventArgs : EventArgs
  {
    public MessageReportedEventArgs( string message, MessageBoxButtons buttons, MessageBoxIcon icon )
    {
      this.Message = message;
      this.MessageBoxButtons = buttons;
      this.MessageBoxIcon = icon;
    }

    public string Message { get; private set; }
    public MessageBoxButtons MessageBoxButtons { get; private set; }
    public MessageBoxIcon MessageBoxIcon { get; private set; }
    public DialogResult Result { get; set; }
  }

  public class CanCancelChangedEventArgs : EventArgs
  {
    public CanCancelChangedEventArgs( bool canCancel )
    {
      this.CanCancel = canCancel;
    }

    public bool CanCancel { get; private set; }
  }

  [Serializable]
  public class InstallerContext : INotifyPropertyChanged
  {
    public InstallerContext()
    {
      this.InstallConfigurationData = new InstallConfigurationData();
      this.InstallerActions = new ObservableCollection<InstallerActionBase>();
    }

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;
    [field: NonSerialized]
    public event ProgressChangedEventHandler ProgressChanged;
    [field: NonSerialized]
    public event AsyncCompletedEventHandler ExecuteCompleted;
    [field: NonSerialized]
    public event EventHandler<MessageReportedEventArgs> MessageReported;
    [field: NonSerialized]
    public event EventHandler<CanCancelChangedEventArgs> CanCancelChanged;

    public InstallConfigurationData InstallConfigurationData { get; private set; }
    public ObservableCollection<InstallerActionBase> InstallerActions { get; private set; }
    public string InstallationLogFilename { get; set; }
    public bool HasNotices { get; set; }

    public bool IsLicenseAgreementAccepted
    {
      get { return m_isLicenseAgreementAccepted; }
      set { m_isLicenseAgreementAccepted = value; this.OnPropertyChanged( "IsLicenseAgreementAccepted" ); }
    }

    public ExecutionState ExecutionState
    {
      get { return m_executionState; }
      set { m_executionState = value; this.OnPropertyChanged( "ExecutionState" ); }
    }

    public InstallerActionBase CurrentAction
    {
      get { return m_currentAction; }
      private set { m_currentAction = value; this.OnPropertyChanged( "CurrentAction" ); }
    }

    public Exception ExecutionError { get; private set; }
    public bool IsCancelled { get; private set; }

    public bool CanCancel
    {
      get { return m_canCancel; }
      private set
      {
        if( m_canCancel == value )
          return;

        m_canCancel = value;
        if( this.CanCancelChanged != null )
          this.CanCancelChanged( this, new CanCancelChangedEventArgs( value ) );
      }
    }

    public bool HasExecutionErrors
    {
      get
      {
        foreach( InstallerActionBase action in this.InstallerActions )
        {
          if( action.HasExecutionError )
            return true;
        }

        return false;
      }
    }

    public void PrepareInstallerActions()
    {
      this.IsCancelled = false;
      this.ExecutionError = null;
    }

    public void PrepareApplicationsToLaunchList()
    {
    }

    public void ExecuteAsync()
    {
      BackgroundWorker worker = new BackgroundWorker();
      worker.WorkerReportsProgress = true;
      worker.DoWork += ( sender, e ) =>
      {
        int count = this.InstallerActions.Count;

        for( int i = 0; i < count; i++ )
        {
          m_resumed.WaitOne();

          if( this.IsCancelled )
            throw new UserCancelledException();

          this.CurrentAction = this.InstallerActions[ i ];
          worker.ReportProgress( ( ( i + 1 ) * 100 ) / count );
        }
      };
      worker.ProgressChanged += ( sender, e ) =>
      {
        if( this.ProgressChanged != null )
          this.ProgressChanged( this, e );
      };
      worker.RunWorkerCompleted += ( sender, e ) =>
      {
        this.CanCancel = false;
        this.ExecutionError = e.Error;
        this.CurrentAction = null;

        if( this.ExecuteCompleted != null )
          this.ExecuteCompleted( this, new AsyncCompletedEventArgs( e.Error, this.IsCancelled, null ) );
      };

      this.ExecutionState = ExecutionState.Foreground;
      this.CanCancel = true;
      worker.RunWorkerAsync();
    }

    public void PauseAsync()
    {
      m_resumed.Reset();
    }

    public void ResumeAsync()
    {
      m_resumed.Set();
    }

    public void CancelAsync()
    {
      this.IsCancelled = true;
      m_resumed.Set();
    }

    [OnDeserialized]
    private void OnDeserialized( StreamingContext context )
    {
      m_resumed = new ManualResetEvent( true );
    }

    protected void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    private bool m_isLicenseAgreementAccepted;
    private ExecutionState m_executionState;
    [NonSerialized]
    private InstallerActionBase m_currentAction;
    private bool m_canCancel;
    [NonSerialized]
    private ManualResetEvent m_resumed = new ManualResetEvent( true );
  }
}
