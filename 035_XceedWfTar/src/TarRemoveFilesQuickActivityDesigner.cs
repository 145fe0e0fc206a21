/*
 * Draws the Tar Remove activity in the workflow designer. The attribute links the designer to its
 * theme, and the constructor sets the label texts and colors, the gradient and the border.
 */
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Workflow.ComponentModel.Design;
using System.Windows.Forms;

namespace Xceed.Wf.Tar
{
  [ActivityDesignerTheme( typeof( TarRemoveFilesQuickActivityDesignerTheme ) )]
  internal class TarRemoveFilesQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public TarRemoveFilesQuickActivityDesigner()
    {
      this.ProductMessage = "Tar";
      this.FunctionMessage = "Remove";

      this.ProductMessageColor = Color.FromArgb( 1, 151, 2 );
      this.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );

      // White at both ends with a pale green middle, the same as the other Tar designers.
      this.StartColor = Color.FromArgb( 255, 255, 255 );
      this.MiddleColor = Color.FromArgb( 237, 241, 231 );
      this.EndColor = Color.FromArgb( 255, 255, 255 );
      this.BorderColor = Color.FromArgb( 213, 222, 199 );
    }
  }
}
