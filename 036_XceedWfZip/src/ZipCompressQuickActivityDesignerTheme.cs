/*
 * Passes the workflow theme to the shared base theme unchanged and adds nothing of its own.
 */
using System.Workflow.ComponentModel.Design;

namespace Xceed.Wf.Zip
{
  internal class ZipCompressQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    public ZipCompressQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
