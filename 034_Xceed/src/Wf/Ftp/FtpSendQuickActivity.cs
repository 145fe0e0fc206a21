using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Workflow.ComponentModel;
using System.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.Runtime;
using Xceed.Ftp;
using Xceed.Utils.Exceptions;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  /// <summary>
  /// Sends the local items matching FileFilters to the remote DestinationFolder. Paths and
  /// overwrite behaviour are controlled by PreservePaths and ReplaceExistingFiles.
  /// </summary>
  [ToolboxBitmap( typeof( FtpSendQuickActivity ), "Xceed.Wf.Ftp.gif" )]
  [ActivityValidator( typeof( FtpSendQuickActivityValidator ) )]
  [Description( "Enables sending files to a remote folder on an FTP server." )]
  [Designer( typeof( FtpSendQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class FtpSendQuickActivity : AbstractFtpQuickActivity
  {
    #region Public dependency properties

    /// <summary>
    /// Both flags default to false, matching their DefaultValue attributes. Change the metadata and
    /// the attributes together.
    /// </summary>
    public static DependencyProperty PreservePathsProperty = DependencyProperty.Register( "PreservePaths", typeof( bool ), typeof( FtpSendQuickActivity ),
                                                         new PropertyMetadata( false ) );

    public static DependencyProperty ReplaceExistingFilesProperty = DependencyProperty.Register( "ReplaceExistingFiles", typeof( bool ), typeof( FtpSendQuickActivity ),
                                                         new PropertyMetadata( false ) );

    /// <summary>
    /// The empty default fails validation unless bound, so a placed activity needs a remote folder
    /// or a binding to pass.
    /// </summary>
    public static DependencyProperty DestinationFolderProperty = DependencyProperty.Register( "DestinationFolder", typeof( string ), typeof( FtpSendQuickActivity ),
                                                                               new PropertyMetadata( string.Empty ) );


    #endregion // Public dependency properties

    #region Constructors

    public FtpSendQuickActivity()
    {
    }

    #endregion // Constructors

    #region Public  properties

    /// <summary>
    /// This folder is on the server. A null value can only arrive through a binding, and an empty,
    /// unbound value is rejected by the validator.
    /// </summary>
    [DefaultValue( "" )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "The remote destination folder." )]
    public string DestinationFolder
    {
      get
      {
        return (string)this.GetValue( DestinationFolderProperty );
      }

      set
      {
        this.SetValue( DestinationFolderProperty, value );
      }
    }

    /// <summary>
    /// When false, the local folder structure is not recreated under the remote destination.
    /// </summary>
    [DefaultValue( false )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Indicates whether paths should be preserved in the remote destination folder." )]
    public bool PreservePaths
    {
      get
      {
        return (bool)this.GetValue( PreservePathsProperty );
      }

      set
      {
        this.SetValue( PreservePathsProperty, value );
      }
    }

    /// <summary>
    /// When false, files that already exist on the server are not overwritten.
    /// </summary>
    [DefaultValue( false )]
    [Category( "Configuration" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Browsable( true )]
    [Description( "Indicates whether existing files should be overwritten in the remote destination folder." )]
    public bool ReplaceExistingFiles
    {
      get
      {
        return (bool)this.GetValue( ReplaceExistingFilesProperty );
      }

      set
      {
        this.SetValue( ReplaceExistingFilesProperty, value );
      }
    }


    #endregion // Public  properties

    #region Execute method short description

    //Summary
    //Calling this method executes the activity.


    //Remarks
    //Occurs when the activity is being executed. During this method, the activity determines the action specified by its properties. It may also create and execute other activities.
    //When you extend the Activity class, you typically override the Execute method for the activity semantics. In the Execute method, you would code your activity logic and also request an execution context from the workflow run-time services data stored in the ActivityExecutionContextManager. You can request the current execution context from this manager.
    //An example use would be in a RunCompensation method in which the workflow life cycle schedules compensation to begin.

    #endregion // Execute method short description

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      // The license check comes first, so an unlicensed run throws before base setup or any
      // upload.
      Licenser.VerifyLicense();
      // The only time we would get a ArgumentNullException when the SourceFolder is null is
      // if the user uses a bind and binds to a null string at runtime.
      // Since the designer does not allow the user to input a null string manually, there is
      // no need to validate this here.

      base.Execute( executionContext );


      // Put the files in the remote server...
      QuickFtp.Send( this.Hostname, this.Port, this.Username, this.Password, this.AuthenticationMethod
                   , this.VerificationFlags, this.m_certificate, this.DataChannelProtection, this.Implicit, this.DestinationFolder, this.ReplaceExistingFiles
                   , this.Recursive, this.PreservePaths, this.m_proxyClient, this.Timeout, this.PassiveTransfer, this.RepresentationType, this.TraceWriter, this.SynchronizingObject
                   , this.m_certificateReceivedCallback, this.m_certificateRequiredCallback, this.m_byteProgressionCallback, this.m_itemProgressionCallback, this.UserParams, this.TransferMode, this.FileFilters );


      // The upload is synchronous. Closed is returned only after Send returns, and an exception
      // from Send faults the activity instead.
      return ActivityExecutionStatus.Closed;
    }

  }
}
