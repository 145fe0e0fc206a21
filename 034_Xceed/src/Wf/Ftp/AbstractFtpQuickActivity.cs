/*
 * Defines an abstract Windows Workflow Foundation activity that holds FTP connection settings as
 * dependency properties and turns workflow event subscriptions into FTP callback delegates. Each
 * setting is read and written through GetValue/SetValue, so it can be set directly or bound with
 * an ActivityBind, and its default comes from the registered PropertyMetadata. Execute runs first
 * at runtime: it creates a callback delegate for each event that has handlers, resolves whether a
 * proxy is requested and builds m_proxyClient, then defers to the base Activity.Execute. The
 * internal callback methods wrap raw progress and certificate arguments into event-args objects,
 * invoke each subscribed handler in turn, and copy handler decisions back through ref parameters.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

using Xceed.Ftp;
using Xceed.FileSystem;
using Xceed.Wf.Ftp.Proxy;

namespace Xceed.Wf.Ftp
{
  /// <summary>
  /// Runtime state shared between Execute and the callbacks lives in the internal m_ fields; the
  /// proxy client and callback delegates stay null until Execute has run.
  /// </summary>
  public abstract class AbstractFtpQuickActivity
    : Activity
  {
    #region Static Fields
    /// <summary>
    /// Registered with metadata so an unset AuthenticationMethod reads as None; the registered Name
    /// is also what the validator puts in its messages for these properties.
    /// </summary>
    public static DependencyProperty AuthenticationMethodProperty
      = DependencyProperty.Register(
                "AuthenticationMethod",
                typeof( AuthenticationMethod ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( AuthenticationMethod.None ) );

    /// <summary>
    /// An unset DataChannelProtection reads as Private.
    /// </summary>
    public static DependencyProperty DataChannelProtectionProperty
      = DependencyProperty.Register(
    "DataChannelProtection",
    typeof( DataChannelProtection ),
    typeof( AbstractFtpQuickActivity ),
    new PropertyMetadata( DataChannelProtection.Private ) );

    /// <summary>
    /// No metadata is given, so FileFilters starts as null; ResetFileFilters installs an empty
    /// array instead of restoring null.
    /// </summary>
    public static DependencyProperty FileFiltersProperty
      = DependencyProperty.Register(
                "FileFilters",
                typeof( string[] ),
                typeof( AbstractFtpQuickActivity ) );

    /// <summary>
    /// Defaults to an empty string, which the validator reports as not set unless the property is
    /// bound.
    /// </summary>
    public static DependencyProperty HostnameProperty
      = DependencyProperty.Register(
                "Hostname",
                typeof( string ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( string.Empty ) );

    public static DependencyProperty ImplicitProperty
      = DependencyProperty.Register(
                "Implicit",
                typeof( bool ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( false ) );

    /// <summary>
    /// Passive transfer is on unless it is turned off explicitly.
    /// </summary>
    public static DependencyProperty PassiveTransferProperty
      = DependencyProperty.Register(
                "PassiveTransfer",
                typeof( bool ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( true ) );

    public static DependencyProperty PasswordProperty
      = DependencyProperty.Register(
                "Password",
                typeof( string ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( string.Empty ) );

    /// <summary>
    /// Defaults to 21; the validator only accepts values from 0 to 65535 inclusive when Port is not
    /// bound.
    /// </summary>
    public static DependencyProperty PortProperty
      = DependencyProperty.Register(
                "Port",
                typeof( int ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( 21 ) );

    /// <summary>
    /// No metadata default is registered; the constructor gives each new activity its own
    /// configuration instance instead, so the getter is not null on a fresh activity.
    /// </summary>
    public static DependencyProperty ProxyClientConfigurationProperty
      = DependencyProperty.Register(
                "ProxyClientConfiguration",
                typeof( ProxyClientConfiguration ),
                typeof( AbstractFtpQuickActivity ) );

    public static DependencyProperty RecursiveProperty
      = DependencyProperty.Register(
                "Recursive",
                typeof( bool ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( false ) );

    public static DependencyProperty RepresentationTypeProperty
      = DependencyProperty.Register(
                "RepresentationType",
                typeof( RepresentationType ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( RepresentationType.Binary ) );

    public static DependencyProperty SynchronizingObjectProperty
      = DependencyProperty.Register(
                "SynchronizingObject",
                typeof( ISynchronizeInvoke ),
                typeof( AbstractFtpQuickActivity ) );

    /// <summary>
    /// Defaults to 30; the property's description gives the unit as seconds.
    /// </summary>
    public static DependencyProperty TimeoutProperty
      = DependencyProperty.Register(
                "Timeout",
                typeof( int ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( 30 ) );

    /// <summary>
    /// Starts as null when unset.
    /// </summary>
    public static DependencyProperty TraceWriterProperty
      = DependencyProperty.Register(
                "TraceWriter",
                typeof( TextWriter ),
                typeof( AbstractFtpQuickActivity ) );

    public static DependencyProperty TransferModeProperty
      = DependencyProperty.Register(
                "TransferMode",
                typeof( TransferMode ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( TransferMode.Stream ) );

    /// <summary>
    /// Defaults to "anonymous"; an empty, unbound value makes the validator emit a warning rather
    /// than an error.
    /// </summary>
    public static DependencyProperty UsernameProperty
      = DependencyProperty.Register(
                "Username",
                typeof( string ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( "anonymous" ) );

    /// <summary>
    /// Typed as object, so any value can be stored and the getter returns it uncast.
    /// </summary>
    public static DependencyProperty UserParamsProperty
      = DependencyProperty.Register(
                "UserParams",
                typeof( object ),
                typeof( AbstractFtpQuickActivity ) );

    /// <summary>
    /// False by default; Execute also consults a binding on this property before deciding whether
    /// to build a proxy client.
    /// </summary>
    public static DependencyProperty UseProxyClientProperty
      = DependencyProperty.Register(
                "UseProxyClient",
                typeof( bool ),
                typeof( AbstractFtpQuickActivity ),
                new PropertyMetadata( false ) );

    /// <summary>
    /// No metadata is registered, so an unset value reads as default(VerificationFlags).
    /// </summary>
    public static DependencyProperty VerificationFlagsProperty
      = DependencyProperty.Register(
                "VerificationFlags",
                typeof( VerificationFlags ),
                typeof( AbstractFtpQuickActivity ) );

    /// <summary>
    /// Event registrations use a delegate type so AddHandler and RemoveHandler can store handlers
    /// on the activity, and GetInvocationList can read them back in Execute and in the callbacks.
    /// </summary>
    public static DependencyProperty QuickCertificateReceivedEvent =
        DependencyProperty.Register(
            "QuickCertificateReceived",
            typeof( EventHandler<QuickCertificateReceivedEventArgs> ),
            typeof( AbstractFtpQuickActivity ) );

    public static DependencyProperty QuickCertificateRequiredEvent =
        DependencyProperty.Register(
            "QuickCertificateRequired",
            typeof( EventHandler<QuickCertificateRequiredEventArgs> ),
            typeof( AbstractFtpQuickActivity ) );

    public static DependencyProperty QuickByteProgressionEvent =
        DependencyProperty.Register(
            "QuickByteProgression",
            typeof( EventHandler<QuickByteProgressionEventArgs> ),
            typeof( AbstractFtpQuickActivity ) );

    public static DependencyProperty QuickItemProgressionEvent =
        DependencyProperty.Register(
            "QuickItemProgression",
            typeof( EventHandler<QuickItemProgressionEventArgs> ),
            typeof( AbstractFtpQuickActivity ) );
    #endregion

    #region Private Fields
    internal Certificate m_certificate = null;
    /// <summary>
    /// Assigned only in Execute, and only when a proxy is requested; otherwise it stays null.
    /// </summary>
    internal ProxyClient m_proxyClient = null;
    /// <summary>
    /// Each of these four delegates stays null unless its matching event had at least one handler
    /// when Execute ran.
    /// </summary>
    internal QuickFtp.ByteProgressionCallback m_byteProgressionCallback = null;
    internal QuickFtp.ItemProgressionCallback m_itemProgressionCallback = null;
    internal QuickFtp.CertificateReceivedCallback m_certificateReceivedCallback = null;
    internal QuickFtp.CertificateRequiredCallback m_certificateRequiredCallback = null;
    #endregion Private Fields

    #region Constructors

    /// <summary>
    /// Installs a fresh ProxyClientConfiguration, the same state ResetProxyClientConfiguration
    /// restores.
    /// </summary>
    public AbstractFtpQuickActivity()
      : base()
    {
      this.ProxyClientConfiguration = new ProxyClientConfiguration();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The DefaultValue attribute lets the property grid show a value equal to it as not modified
    /// and lets a reset go back to it.
    /// </summary>
    [Description( "The authentication method to use when connecting to the FTP server." )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( AuthenticationMethod.None )]
    [Category( "Configuration" )]
    public AuthenticationMethod AuthenticationMethod
    {
      get
      {
        return ( AuthenticationMethod )( this.GetValue( AuthenticationMethodProperty ) );
      }
      set
      {
        this.SetValue( AuthenticationMethodProperty, value );
      }
    }

    [Description( "Indicates how the data channel is protected." )]
    [DefaultValue( DataChannelProtection.Private )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public DataChannelProtection DataChannelProtection
    {
      get
      {
        return ( DataChannelProtection )( this.GetValue( DataChannelProtectionProperty ) );
      }
      set
      {
        this.SetValue( DataChannelProtectionProperty, value );
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [Description( "The list of filters to apply to the files being processed during the FTP operation." )]
    public string[] FileFilters
    {
      get
      {
        return ( string[] )( this.GetValue( FileFiltersProperty ) );
      }
      set
      {
        this.SetValue( FileFiltersProperty, value );
      }
    }

    [DefaultValue( "" )]
    [Description( "The hostname or IP address of the FTP server to connect to." )]
    [Category( "Configuration" )]
    public string Hostname
    {
      get
      {
        return ( string )( this.GetValue( HostnameProperty ) );
      }
      set
      {
        this.SetValue( HostnameProperty, value );
      }
    }

    [Description( "Indicates whether the connection is implicit." )]
    [DefaultValue( false )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public bool Implicit
    {
      get
      {
        return ( bool )( this.GetValue( ImplicitProperty ) );
      }
      set
      {
        this.SetValue( ImplicitProperty, value );
      }
    }

    [Browsable( true )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( true )]
    [Description( "Indicates whether the transfer is passive." )]
    public bool PassiveTransfer
    {
      get
      {
        return ( bool )( this.GetValue( PassiveTransferProperty ) );
      }
      set
      {
        this.SetValue( PassiveTransferProperty, value );
      }
    }

    /// <summary>
    /// PasswordPropertyText makes the property grid mask the value as it is typed.
    /// </summary>
    [DefaultValue( "" )]
    [Category( "Configuration" )]
    [PasswordPropertyText( true )]
    [Description( "The password used to connect to the FTP server." )]
    public string Password
    {
      get
      {
        return ( string )( this.GetValue( PasswordProperty ) );
      }
      set
      {
        this.SetValue( PasswordProperty, value );
      }
    }

    [Category( "Configuration" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( 21 )]
    [Description( "The port on the FTP server to connect to." )]
    public int Port
    {
      get
      {
        return ( int )( this.GetValue( PortProperty ) );
      }
      set
      {
        this.SetValue( PortProperty, value );
      }
    }

    /// <summary>
    /// ExpandableObjectConverter lets the property grid expand the configuration and edit its own
    /// properties in place.
    /// </summary>
    [Category( "Proxy" )]
    [Browsable( true )]
    [Description( "The client that allows connection or login to a proxy server." )]
    [TypeConverter( typeof( ExpandableObjectConverter ) )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public ProxyClientConfiguration ProxyClientConfiguration
    {
      get
      {
        return ( ProxyClientConfiguration )( this.GetValue( ProxyClientConfigurationProperty ) );
      }
      set
      {
        this.SetValue( ProxyClientConfigurationProperty, value );
      }
    }

    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( false )]
    [Category( "Configuration" )]
    [Description( "Indicates whether files in sub-folders should be processed." )]
    public bool Recursive
    {
      get
      {
        return ( bool )( this.GetValue( RecursiveProperty ) );
      }
      set
      {
        this.SetValue( RecursiveProperty, value );
      }
    }

    [Description( "The representation type to use when sending or receiving files." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( RepresentationType.Binary )]
    [Category( "Configuration" )]
    [Browsable( true )]
    public RepresentationType RepresentationType
    {
      get
      {
        return ( RepresentationType )( this.GetValue( RepresentationTypeProperty ) );
      }
      set
      {
        this.SetValue( RepresentationTypeProperty, value );
      }
    }

    [Description( "Automatically redirects events on the main UI thread." )]
    [DefaultValue( null )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    public ISynchronizeInvoke SynchronizingObject
    {
      get
      {
        return ( ISynchronizeInvoke )( this.GetValue( SynchronizingObjectProperty ) );
      }
      set
      {
        this.SetValue( SynchronizingObjectProperty, value );
      }
    }

    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( 30 )]
    [Description( "The period of time in seconds after which an FTP operation should time out." )]
    [Category( "Configuration" )]
    public int Timeout
    {
      get
      {
        return ( int )( this.GetValue( TimeoutProperty ) );
      }
      set
      {
        this.SetValue( TimeoutProperty, value );
      }
    }

    [DefaultValue( null )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [Description( "The TextWriter which will trace communications between the client-side and the FTP server." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public TextWriter TraceWriter
    {
      get
      {
        return ( TextWriter )( this.GetValue( TraceWriterProperty ) );
      }
      set
      {
        this.SetValue( TraceWriterProperty, value );
      }
    }

    [DefaultValue( TransferMode.Stream )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Category( "Configuration" )]
    [Description( "The transfer mode used to send and receive data to and from an FTP server." )]
    public TransferMode TransferMode
    {
      get
      {
        return ( TransferMode )( this.GetValue( TransferModeProperty ) );
      }
      set
      {
        this.SetValue( TransferModeProperty, value );
      }
    }

    [DefaultValue( "anonymous" )]
    [Browsable( true )]
    [Category( "Configuration" )]
    [Description( "The username used to connect to the FTP server." )]
    public string Username
    {
      get
      {
        return ( string )( this.GetValue( UsernameProperty ) );
      }
      set
      {
        this.SetValue( UsernameProperty, value );
      }
    }

    [DefaultValue( null )]
    [Category( "Configuration" )]
    [Browsable( true )]
    [Description( "User-defined data that will be passed to the activity's event handlers." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public object UserParams
    {
      get
      {
        return GetValue( UserParamsProperty );
      }
      set
      {
        SetValue( UserParamsProperty, value );
      }
    }

    [Browsable( true )]
    [Description( "Indicates if a proxy client will be used when connecting to an FTP server." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( false )]
    [Category( "Proxy" )]
    public bool UseProxyClient
    {
      get
      {
        return ( bool )( this.GetValue( UseProxyClientProperty ) );
      }
      set
      {
        this.SetValue( UseProxyClientProperty, value );
      }
    }

    [Description( "The flags used to verify the FTP server's certificate." )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [DefaultValue( VerificationFlags.None )]
    [Category( "Configuration" )]
    public VerificationFlags VerificationFlags
    {
      get
      {
        return ( VerificationFlags )( this.GetValue( VerificationFlagsProperty ) );
      }
      set
      {
        this.SetValue( VerificationFlagsProperty, value );
      }
    }

    #endregion

    #region Public Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Raised when an FTP server's certificate has been received and verified." )]
    [Category( "Handlers" )]
    public event EventHandler<QuickCertificateReceivedEventArgs> QuickCertificateReceived
    {
      add
      {
        this.AddHandler( QuickCertificateReceivedEvent, value );
      }
      remove
      {
        this.RemoveHandler( QuickCertificateReceivedEvent, value );
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Raised when a client certificate is required by the FTP server, or the one provided is rejected." )]
    [Category( "Handlers" )]
    public event EventHandler<QuickCertificateRequiredEventArgs> QuickCertificateRequired
    {
      add
      {
        this.AddHandler( QuickCertificateRequiredEvent, value );
      }
      remove
      {
        this.RemoveHandler( QuickCertificateRequiredEvent, value );
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Raised for every 64k of bytes processed when an item is being processed." )]
    [Category( "Handlers" )]
    public event EventHandler<QuickByteProgressionEventArgs> QuickByteProgression
    {
      add
      {
        this.AddHandler( QuickByteProgressionEvent, value );
      }
      remove
      {
        this.RemoveHandler( QuickByteProgressionEvent, value );
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Raised every time an item is about to be processed." )]
    [Category( "Handlers" )]
    public event EventHandler<QuickItemProgressionEventArgs> QuickItemProgression
    {
      add
      {
        this.AddHandler( QuickItemProgressionEvent, value );
      }
      remove
      {
        this.RemoveHandler( QuickItemProgressionEvent, value );
      }
    }

    #endregion

    #region Private Methods
    /// <summary>
    /// Lets handlers inspect the server certificate and change the verification outcome; the
    /// updated action and flags go back to the caller through the ref parameters.
    /// </summary>
    internal void CertificateReceivedCallback(
      Certificate serverCertificate,
      ref VerificationAction verificationAction,
      ref VerificationFlags verificationFlags,
      VerificationStatus verificationStatus )
    {
      // The args start from the incoming action and flags, so each handler sees the values
      // proposed so far.
      var ertificateReceived
        = new QuickCertificateReceivedEventArgs(
          serverCertificate,
          verificationAction,
          verificationFlags,
          verificationStatus );

      var certificateReceivedDelegates
        = GetInvocationList<EventHandler<QuickCertificateReceivedEventArgs>>( QuickCertificateReceivedEvent );

      if( certificateReceivedDelegates != null && certificateReceivedDelegates.Length > 0 )
      {
        // One args object is shared by all handlers, so a later handler sees and can override
        // changes made by an earlier one.
        foreach( var eventDelegate in certificateReceivedDelegates )
        {
          eventDelegate.Invoke( this, ertificateReceived );
          // Copied back after each handler, so the caller ends up with the values left by the last
          // handler; with no handlers the ref parameters keep their incoming values.
          verificationAction = ertificateReceived.VerificationAction;
          verificationFlags = ertificateReceived.VerificationFlags;
        }
      }
    }

    /// <summary>
    /// Raises QuickCertificateRequired with the certificate wrapped in event args; nothing is
    /// copied back to the caller.
    /// </summary>
    internal void CertificateRequiredCallback(
      Certificate certificate )
    {
      var quickCertificateRequired
        = new QuickCertificateRequiredEventArgs(
          certificate );

      var certificateRequiredDelegates
        = GetInvocationList<EventHandler<QuickCertificateRequiredEventArgs>>( QuickCertificateRequiredEvent );

      if( certificateRequiredDelegates != null && certificateRequiredDelegates.Length > 0 )
      {
        foreach( var eventDelegate in certificateRequiredDelegates )
        {
          eventDelegate.Invoke( this, quickCertificateRequired );
        }
      }
    }

    /// <summary>
    /// Forwards per-file and overall byte counts and percentages to each QuickByteProgression
    /// handler, in subscription order.
    /// </summary>
    internal void ByteProgressionCallback(
      string currentFileName,
      long currentFileBytesProcessed,
      long currentFileTotalBytes,
      byte currentFilePercent,
      long allFilesByteProcessed,
      long allFilesTotalBytes,
      byte allfilesPercent,
      object userParams )
    {
      var quickByteProgression
        = new QuickByteProgressionEventArgs(
          currentFileName,
          currentFileBytesProcessed,
          currentFileTotalBytes,
          currentFilePercent,
          allFilesByteProcessed,
          allFilesTotalBytes,
          allfilesPercent );

      var byteProgressionDelegates
        = GetInvocationList<EventHandler<QuickByteProgressionEventArgs>>( QuickByteProgressionEvent );

      // The invocation list is read on every call, so handlers added or removed after Execute
      // still take effect once the delegate exists.
      if( byteProgressionDelegates != null && byteProgressionDelegates.Length > 0 )
      {
        foreach( var eventDelegate in byteProgressionDelegates )
        {
          eventDelegate.Invoke( this, quickByteProgression );
        }
      }
    }

    /// <summary>
    /// Raises QuickItemProgression and returns the handlers' abort decision through the ref
    /// parameter.
    /// </summary>
    internal void ItemProgressionCallback(
      string currentFileName,
      long allFilesBytesProcessed,
      long allFilesTotalBytes,
      byte allFilesPercent,
      ref bool abort,
      object userParams )
    {
      // The incoming abort flag seeds the args, so handlers can see whether an abort was already
      // requested.
      var quickItemProgression
        = new QuickItemProgressionEventArgs(
          currentFileName,
          allFilesBytesProcessed,
          allFilesTotalBytes,
          allFilesPercent,
          abort );

      var itemProgressionDelegates
        = GetInvocationList<EventHandler<QuickItemProgressionEventArgs>>( QuickItemProgressionEvent );

      if( itemProgressionDelegates != null && itemProgressionDelegates.Length > 0 )
      {
        foreach( var eventDelegate in itemProgressionDelegates )
        {
          eventDelegate.Invoke( this, quickItemProgression );
        }
      }

      // Written back after the loop, even when no handler ran; because the args object is shared,
      // the last handler to set Abort decides the result.
      abort = quickItemProgression.Abort;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// These Reset methods follow the Reset&lt;Name&gt; pattern that System.ComponentModel property
    /// descriptors look for when a designer resets a property.
    /// </summary>
    public void ResetFileFilters()
    {
      // Resets to an empty array, not to the unset null state.
      this.FileFilters = new string[ 0 ];
    }

    public void ResetProxyClientConfiguration()
    {
      this.ProxyClientConfiguration = new ProxyClientConfiguration();
    }

    public void ResetSynchronizingObject()
    {
      this.SynchronizingObject = null;
    }

    public void ResetTraceWriter()
    {
      this.TraceWriter = null;
    }
    #endregion

    /// <summary>
    /// Prepares callbacks and the proxy client before the base activity executes; this must happen
    /// first because the m_ fields are otherwise null.
    /// </summary>
    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      // Handler presence is checked only at this point: if an event had no handlers now, its
      // delegate stays null for the whole run even if handlers are added later.
      var byteProgressionDelegates = GetInvocationList<EventHandler<QuickByteProgressionEventArgs>>( QuickByteProgressionEvent );
      if( byteProgressionDelegates != null && byteProgressionDelegates.Length > 0 )
      {
        this.m_byteProgressionCallback = new QuickFtp.ByteProgressionCallback( this.ByteProgressionCallback );
      }

      var itemProgressionDelegates = GetInvocationList<EventHandler<QuickItemProgressionEventArgs>>( QuickItemProgressionEvent );
      if( itemProgressionDelegates != null && itemProgressionDelegates.Length > 0 )
      {
        this.m_itemProgressionCallback = new QuickFtp.ItemProgressionCallback( this.ItemProgressionCallback );
      }

      var certificateReceivedDelegates = GetInvocationList<EventHandler<QuickCertificateReceivedEventArgs>>( QuickCertificateReceivedEvent );
      if( certificateReceivedDelegates != null && certificateReceivedDelegates.Length > 0 )
      {
        this.m_certificateReceivedCallback = new QuickFtp.CertificateReceivedCallback( this.CertificateReceivedCallback );
      }

      var certificateRequiredDelegates = GetInvocationList<EventHandler<QuickCertificateRequiredEventArgs>>( QuickCertificateRequiredEvent );
      if( certificateRequiredDelegates != null && certificateRequiredDelegates.Length > 0 )
      {
        this.m_certificateRequiredCallback = new QuickFtp.CertificateRequiredCallback( this.CertificateRequiredCallback );
      }

      try
      {
        // GetBinding returns the ActivityBind when UseProxyClient is bound, and null otherwise.
        ActivityBind useProxyClientBinding = GetBinding( UseProxyClientProperty as DependencyProperty );
#pragma warning disable 183
        // Short-circuits when unbound; otherwise the bound value is unboxed to bool, which throws
        // if it resolves to null or a non-bool value.
        bool useProxyClient = ( ( useProxyClientBinding != null ) && ( bool )useProxyClientBinding.GetRuntimeValue( this ) );
#pragma warning restore 183
        // A proxy is used when either the direct property value or the bound value is true.
        if( this.UseProxyClient || useProxyClient )
        {
          ProxyClientConfiguration proxyClientConfiguration = null;
          var proxyClientBind = GetBinding( ProxyClientConfigurationProperty as DependencyProperty );
          // A bound configuration takes priority over the value stored on the activity.
          if( proxyClientBind != null )
          {
            proxyClientConfiguration = ( ProxyClientConfiguration )proxyClientBind.GetRuntimeValue( this );
          }
          else
          {
            proxyClientConfiguration = this.ProxyClientConfiguration;
          }

          // The resolved configuration must be non-null here; the validator reports a missing one
          // as a not-set error before the workflow runs.
          this.m_proxyClient = proxyClientConfiguration.GetProxyClient();
        }
      }
      catch
      {
        // Rethrows with the original stack trace, so any failure in the proxy setup leaves Execute
        // before base.Execute is reached.
        throw;
      }

      // Any callback delegates and the proxy client are set at this point.
      return base.Execute( executionContext );
    }
  }
}
