/*
 * Extracts files from a Zip archive as a workflow step, using one synchronous QuickZip.Unzip call.
 * Execute checks the license, then lets the base class set up the disk and progress callbacks from
 * attached handlers. It fills in a match-all filter when none is given, passes every setting to
 * Unzip, and closes the activity once Unzip returns.
 */
using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
using System.Workflow.ComponentModel.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.Utils.Licensing;
using Xceed.Utils.Exceptions;
using Xceed.Zip;
using System.Drawing;

namespace Xceed.Wf.Zip
{
  [Description( "Enables extracting files from a Zip archive." )]
  [ToolboxBitmap( typeof( ZipDecompressQuickActivity ), "Xceed.Wf.Zip.gif" )]
  [ActivityValidator( typeof( ZipDecompressQuickActivityValidator ) )]
  [Designer( typeof( ZipDecompressQuickActivityDesigner ), typeof( IDesigner ) )]
  public class ZipDecompressQuickActivity : AbstractZipQuickActivity
  {
    public ZipDecompressQuickActivity()
      : base()
    {
    }

    /// <summary>
    /// The default "" matches the DefaultValue attribute on the property below.
    /// </summary>
    public static DependencyProperty DestinationFolderProperty = DependencyProperty.Register( "DestinationFolder", typeof( System.String ), typeof( ZipDecompressQuickActivity ), new PropertyMetadata( "" ) );
    [Description( "The destination folder that the files will be extracted to." )]
    [DefaultValue( "" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    [Category( "Configuration" )]
    [Browsable( true )]
    public string DestinationFolder
    {
      get
      {
        return ( string )GetValue( DestinationFolderProperty );
      }
      set
      {
        SetValue( DestinationFolderProperty, value );
      }
    }

    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();

      // Must run before Unzip because it fills m_diskRequiredCallback and the progress callback
      // fields; its returned status is not used.
      base.Execute( executionContext );

      // A null or empty filter list becomes { "*.*" }. It is written back to FileFilters, so the
      // property keeps that value after execution.
      if( ( this.FileFilters == null ) || ( this.FileFilters.Length == 0 ) )
      {
        this.FileFilters = new string[] { "*.*" };
      }

      Xceed.Zip.QuickZip.Unzip( this.FileName,
        this.DestinationFolder,
        this.Password,
        this.ReplaceExistingFiles,
        this.Recursive,
        this.PreservePaths,
        this.m_diskRequiredCallback,
        this.m_byteProgressionCallBack,
        this.m_itemProgressionCallBack,
        this.UserParams,
        this.FileFilters );

      // Reached only after Unzip returns; an exception from Unzip leaves Execute without reaching
      // this line.
      return ActivityExecutionStatus.Closed;
    }
  }
}
