/*
 * Theme class named by the Archive designer's attribute; it adds nothing and passes the workflow
 * theme to its base.
 */
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;

namespace Xceed.Wf.Tar
{
  internal class TarArchiveQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    public TarArchiveQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
