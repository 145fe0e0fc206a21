/*
 * Sets the header text and colours the workflow designer uses to draw the contents-listing
 * activity, labelled "Zip" and "Get Contents", with the same palette as the other Zip activity
 * designers. The theme class only passes the WorkflowTheme to its base and is linked to the
 * designer through the ActivityDesignerTheme attribute.
 */
using Ccs = System.ComponentModel.Design;
using System.Drawing;
using System.Security.Permissions;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using static Xceed.Zip.QuickZip;

namespace Xceed.Wf.Zip
{
  [ActivityDesignerTheme( typeof( ZipGetContentsQuickActivityDesignerTheme ) )]
  internal class ZipGetContentsQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public ZipGetContentsQuickActivityDesigner()
      : base()
    {
      this.ProductMessage = "Zip";
      this.FunctionMessage = "Get Contents";

      this.ProductMessageColor = Color.FromArgb( 1, 151, 2 );
      this.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );

      this.StartColor = Color.FromArgb( 255, 255, 255 );
      this.MiddleColor = Color.FromArgb( 237, 241, 231 );
      this.EndColor = Color.FromArgb( 255, 255, 255 );

      this.BorderColor = Color.FromArgb( 213, 222, 199 );
    }
  }

  internal class ZipGetContentsQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    public ZipGetContentsQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
