/*
 * Sets the caption and colours the workflow designer uses to draw the FTP send activity, and links
 * its theme type through the attribute.
 */
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Xceed.Wf.Ftp
{
  [ActivityDesignerTheme( typeof( FtpSendQuickActivityDesignerTheme ) )]
  internal class FtpSendQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public FtpSendQuickActivityDesigner()
    {
      // The caption shows "Ftp" in dark blue, then "Send" in black.
      base.ProductMessage = "Ftp";
      base.FunctionMessage = "Send";
      base.ProductMessageColor = Color.FromArgb( 29, 50, 139 );
      base.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );
      // The start, middle and end colours run white, pale blue, white, within a light blue border.
      base.StartColor = Color.FromArgb( 255, 255, 255 );
      base.MiddleColor = Color.FromArgb( 223, 228, 249 );
      base.EndColor = Color.FromArgb( 255, 255, 255 );
      base.BorderColor = Color.FromArgb( 180, 192, 241 );
    }
  }


  internal class FtpSendQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    /// <summary>
    /// Hands the theme to the base unchanged.
    /// </summary>
    public FtpSendQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
