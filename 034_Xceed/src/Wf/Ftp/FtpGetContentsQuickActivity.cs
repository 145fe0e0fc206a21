/*
 * Workflow activity that lists a remote FTP folder. Execute checks the license and runs the base
 * execution. It then passes the inherited connection settings and SourceFolder to
 * QuickFtp.GetFtpContents and stores the returned array in the Items dependency property. Items
 * has only a getter, so workflow code and bindings see the listing only after Execute has run.
 * Execute returns Closed, so the whole listing happens within one call.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.Serialization.Formatters;
using System.Security.Cryptography.X509Certificates;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using Xceed.Ftp;
using Xceed.Ftp.Licensing;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Licensing;
using Xceed.Wf.Ftp.ResourceStrings;
using Xceed.Wf.Ftp.Proxy;

namespace Xceed.Wf.Ftp
{
  [ToolboxBitmap( typeof( FtpGetContentsQuickActivity ), "Xceed.Wf.Ftp.gif" )]
  [ActivityValidator( typeof( FtpGetContentsQuickActivityValidator ) )]
  [Description( "Enables listing the contents of a remote folder on an FTP server." )]
  [Designer( typeof( FtpGetContentsQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class FtpGetContentsQuickActivity : AbstractFtpQuickActivity
  {
    #region Public dependency properties

    /// <summary>
    /// Registered without metadata, so Items reads null until Execute stores a result.
    /// </summary>
    public static DependencyProperty ItemsProperty = DependencyProperty.Register( "Items", typeof( QuickFtpItem[]), typeof( FtpGetContentsQuickActivity ));

    /// <summary>
    /// Defaults to the empty string, which is passed unchanged to GetFtpContents when the designer
    /// field is left blank.
    /// </summary>
    public static DependencyProperty SourceFolderProperty = DependencyProperty.Register( "SourceFolder", typeof( string ), typeof( FtpGetContentsQuickActivity ),
                                                         new PropertyMetadata( string.Empty ) );


    #endregion // Public dependency properties

    #region Constructors

    public FtpGetContentsQuickActivity()
    {
    }

    #endregion // Constructors

    #region Public properties

    /// <summary>
    /// Shown read-only in the property grid; its value is set only by Execute writing
    /// ItemsProperty.
    /// </summary>
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Category( "Read Only" )]
    [ReadOnly( true )]
    [Description( "The list of items contained in the remote folder on the FTP server." )]
    public QuickFtpItem[] Items
    {
      get
      {
        // Returns null before Execute has run.
        return (QuickFtpItem[])this.GetValue( ItemsProperty );
      }
    }

    [DefaultValue( "" )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "The name of the remote folder to list." )]
    public string SourceFolder
    {
      get
      {
        return (string)this.GetValue( SourceFolderProperty );
      }

      // Stored in the dependency property so that a binding can supply the folder at run time
      // instead of a fixed value.
      set
      {
        this.SetValue( SourceFolderProperty, value );
      }
    }

    #endregion // Public properties


    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      // The license check comes first, so a license failure stops the activity before any FTP call
      // is made.
      Licenser.VerifyLicense();
      // The only time we would get a ArgumentNullException when the SourceFolder is null is
      // if the user uses an bind and binds to a null string at runtime.
      // Since the designer does not allow the user to input a null string manually, there is
      // no need to validate this here.

      base.Execute( executionContext );


      // Arguments are positional and must follow the GetFtpContents signature; here SourceFolder
      // and Recursive come after TraceWriter, an order that differs from the send and receive
      // calls.
      QuickFtpItem[] items = QuickFtp.GetFtpContents( this.Hostname, this.Port, this.Username, this.Password, this.AuthenticationMethod
                                                             , this.VerificationFlags, this.m_certificate, this.DataChannelProtection, this.Implicit, this.m_proxyClient
                                                             , this.Timeout, this.PassiveTransfer, this.RepresentationType, this.TraceWriter, this.SourceFolder, this.Recursive
                                                             , this.SynchronizingObject, this.m_certificateReceivedCallback, this.m_certificateRequiredCallback, this.TransferMode, this.FileFilters );

      // Written through SetValue because the Items property exposes no setter.
      this.SetValue( ItemsProperty, items );


      
      // Closed tells the runtime the work is complete, so nothing further is scheduled for this
      // activity.
      return ActivityExecutionStatus.Closed;
    }

  }
}
