/*
 * Abstract designer theme that only passes the given WorkflowTheme to its base constructor.
 */
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Xceed.Wf
{
  public abstract class AbstractQuickActivityDesignerTheme : ActivityDesignerTheme
  {
    public AbstractQuickActivityDesignerTheme( WorkflowTheme theme ) : base( theme )
    {
    }
  }
}
