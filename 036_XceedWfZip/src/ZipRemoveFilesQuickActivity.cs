/*
 * Deletes entries from a Zip archive as a workflow step. After the license check, QuickZip.Remove
 * receives FileName, Recursive and FileFilters from the base class, and the activity closes when
 * Remove returns.
 */
using System.Collections.Generic;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design;
using Xceed.Zip;
using System.Workflow.ComponentModel.Design;
using System.Drawing;

namespace Xceed.Wf.Zip
{
  [Designer( typeof( ZipRemoveFilesQuickActivityDesigner ), typeof( IDesigner ) )]
  [ToolboxBitmap( typeof( ZipRemoveFilesQuickActivity ), "Xceed.Wf.Zip.gif" )]
  [ActivityValidator( typeof( ZipRemoveFilesQuickActivityValidator ) )]
  [Description( "Enables removing files from a Zip archive." )]
  public class ZipRemoveFilesQuickActivity : AbstractQuickActivity
  {
    protected override ActivityExecutionStatus Execute( ActivityExecutionContext executionContext )
    {
      Licenser.VerifyLicense();

      QuickZip.Remove( FileName, Recursive, FileFilters );
      return ActivityExecutionStatus.Closed;
    }
  }
}
