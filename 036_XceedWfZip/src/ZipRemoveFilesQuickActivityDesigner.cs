/*
 * Sets the header text and colours the workflow designer uses to draw the removal activity,
 * labelled "Zip" and "Remove", matching the palette of the other Zip activity designers. The theme
 * class just hands the WorkflowTheme to its base and is connected to the designer by the
 * ActivityDesignerTheme attribute.
 */
using Ccs = System.ComponentModel.Design;
using System.Drawing;
using System.Security.Permissions;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using static Xceed.Zip.QuickZip;

namespace Xceed.Wf.Zip
{
  [ActivityDesignerTheme( typeof( ZipRemoveFilesQuickActivityDesignerTheme ) )]
  internal class ZipRemoveFilesQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public ZipRemoveFilesQuickActivityDesigner()
      : base()
    {
      this.ProductMessage = "Zip";
      this.FunctionMessage = "Remove";

      this.ProductMessageColor = Color.FromArgb( 1, 151, 2 );
      this.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );

      this.StartColor = Color.FromArgb( 255, 255, 255 );
      this.MiddleColor = Color.FromArgb( 237, 241, 231 );
      this.EndColor = Color.FromArgb( 255, 255, 255 );

      this.BorderColor = Color.FromArgb( 213, 222, 199 );
    }
  }

  internal class ZipRemoveFilesQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    public ZipRemoveFilesQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
