/*
 * Sets the caption texts and colors that the shared base designer uses to draw the compress
 * activity on the workflow design surface; the theme comes from the attribute.
 */
using System.Workflow.ComponentModel.Design;
using System.Drawing;

namespace Xceed.Wf.Zip
{
  [ActivityDesignerTheme( typeof( ZipCompressQuickActivityDesignerTheme ) )]
  internal class ZipCompressQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public ZipCompressQuickActivityDesigner()
      : base()
    {
      this.ProductMessage = "Zip";
      this.FunctionMessage = "Compress";

      // The three-argument FromArgb takes red, green and blue values and uses full opacity.
      this.ProductMessageColor = Color.FromArgb( 1, 151, 2 );
      this.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );
      this.StartColor = Color.FromArgb( 255, 255, 255 );
      this.MiddleColor = Color.FromArgb( 237, 241, 231 );
      this.EndColor = Color.FromArgb( 255, 255, 255 );
      this.BorderColor = Color.FromArgb( 213, 222, 199 );
    }
  }
}
