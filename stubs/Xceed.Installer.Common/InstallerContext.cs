/*
 * Stand-in for Xceed.Installer.Common (the maker's installer engine driven by the installer UI):
 * a plain installer context holding the members the UI calls. Its configuration, read from an XML
 * file, names the installation folder and the packages (folders of files) to install; each package
 * marked Install becomes one install action, which copies the package's files into the
 * installation folder. Execution runs the actions in order on a background worker, reporting
 * progress per action and honouring pause and cancel. A run, or a cancel before any run, ends with
 * ExecuteCompleted in the Background state, in which the wizard's window may close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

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
    public InstallConfigurationData()
    {
      this.Packages = new List<PackageConfiguration>();
    }

    public string PackageName { get; set; }
    public string InstallationLocation { get; set; }
    public List<PackageConfiguration> Packages { get; private set; }

    public static InstallConfigurationData Load( string filename )
    {
      using( FileStream stream = File.OpenRead( filename ) )
      {
        return ( InstallConfigurationData )new XmlSerializer( typeof( InstallConfigurationData ) ).Deserialize( stream );
      }
    }
  }

  [Serializable]
  public class PackageConfiguration
  {
    public string ProductName { get; set; }
    public string ProductVersionComplete { get; set; }
    public string SourceFolder { get; set; }
    public InstallAction Action { get; set; }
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
    internal InstallPackageAction( PackageConfiguration package, string installationLocation )
    {
      this.ProductName = package.ProductName;
      this.ProductVersionComplete = package.ProductVersionComplete;
      // Relative folders are taken from the program's folder.
      m_sourceFolder = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, package.SourceFolder );
      m_installationLocation = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, installationLocation );
    }

    internal void Execute()
    {
      foreach( string sourceFile in Directory.GetFiles( m_sourceFolder, "*", SearchOption.AllDirectories ) )
      {
        string targetFile = Path.Combine( m_installationLocation, sourceFile.Substring( m_sourceFolder.Length ).TrimStart( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) );

        Directory.CreateDirectory( Path.GetDirectoryName( targetFile ) );
        File.Copy( sourceFile, targetFile, true );
      }
    }

    private readonly string m_sourceFolder;
    private readonly string m_installationLocation;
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
    public InstallerContext( InstallConfigurationData installConfigurationData )
    {
      this.InstallConfigurationData = installConfigurationData;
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
      this.InstallerActions.Clear();

      foreach( PackageConfiguration package in this.InstallConfigurationData.Packages )
      {
        if( package.Action == InstallAction.Install )
          this.InstallerActions.Add( new InstallPackageAction( package, this.InstallConfigurationData.InstallationLocation ) );
      }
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

          // The progress reported as an action starts counts the actions done; that action is
          // made the current one on the caller's thread.
          InstallPackageAction action = ( InstallPackageAction )this.InstallerActions[ i ];
          worker.ReportProgress( ( i * 100 ) / count, action );

          try
          {
            action.Execute();
          }
          catch( Exception exception )
          {
            action.ExecutionError = exception;
          }
        }
      };
      worker.ProgressChanged += ( sender, e ) =>
      {
        this.CurrentAction = ( InstallerActionBase )e.UserState;

        if( this.ProgressChanged != null )
          this.ProgressChanged( this, e );
      };
      worker.RunWorkerCompleted += ( sender, e ) => this.OnExecuteCompleted( e.Error );

      m_worker = worker;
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
      if( this.IsCancelled || ( this.ExecutionState == ExecutionState.Background ) )
        return;

      this.IsCancelled = true;
      m_resumed.Set();

      // With no run started, the cancelled completion is posted back to the caller's thread.
      if( m_worker == null )
        AsyncOperationManager.CreateOperation( null ).PostOperationCompleted( state => this.OnExecuteCompleted( new UserCancelledException() ), null );
    }

    private void OnExecuteCompleted( Exception error )
    {
      this.CanCancel = false;
      this.ExecutionError = error;
      this.CurrentAction = null;
      this.ExecutionState = ExecutionState.Background;

      if( this.ExecuteCompleted != null )
        this.ExecuteCompleted( this, new AsyncCompletedEventArgs( error, this.IsCancelled, null ) );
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
    private bool m_canCancel = true;
    [NonSerialized]
    private BackgroundWorker m_worker;
    [NonSerialized]
    private ManualResetEvent m_resumed = new ManualResetEvent( true );
  }
}
