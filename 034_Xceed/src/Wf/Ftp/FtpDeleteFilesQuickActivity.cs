using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using Xceed.Ftp;
using Xceed.Utils.Exceptions;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  /// <summary>
  /// Deletes the server items matching FileFilters, descending into folders according to Recursive.
  /// It adds no properties beyond the shared ones.
  /// </summary>
  [ToolboxBitmap( typeof( FtpDeleteFilesQuickActivity ), "Xceed.Wf.Ftp.gif" )]
  [ActivityValidator( typeof( FtpDeleteFilesQuickActivityValidator ) )]
  [Description( "Enables deleting files from an FTP server." )]
  [Designer( typeof( FtpDeleteFilesQuickActivityDesigner ), typeof( System.ComponentModel.Design.IDesigner ) )]
  public class FtpDeleteFilesQuickActivity : AbstractFtpQuickActivity
  {
    #region Constructors

    public FtpDeleteFilesQuickActivity()
    {
    }

    #endregion // Constructors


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
      // The license check runs before base setup, so an unlicensed run never reaches the server.
      Licenser.VerifyLicense();
      base.Execute( executionContext );


      // Deletes the item(s) from the server...
      QuickFtp.Delete( this.Hostname, this.Port, this.Username, this.Password, this.AuthenticationMethod
                     , this.VerificationFlags, this.m_certificate, this.DataChannelProtection, this.Implicit, this.Recursive
                     , this.m_proxyClient, this.Timeout, this.PassiveTransfer, this.RepresentationType, this.TraceWriter, this.SynchronizingObject
                     , this.m_certificateReceivedCallback, this.m_certificateRequiredCallback, this.UserParams, this.TransferMode, this.FileFilters );


      // The delete is synchronous. Closed is returned only after Delete returns, and an exception
      // from it faults the activity.
      return ActivityExecutionStatus.Closed;
    }

  }
}
