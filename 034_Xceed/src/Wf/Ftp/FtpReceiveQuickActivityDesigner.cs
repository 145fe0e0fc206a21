/*
 * Sets the caption and colours the workflow designer uses to draw the FTP receive activity, and
 * links its theme type through the attribute.
 */
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;

namespace Xceed.Wf.Ftp
{
  [ActivityDesignerTheme( typeof( FtpReceiveQuickActivityDesignerTheme ) )]
  internal class FtpReceiveQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public FtpReceiveQuickActivityDesigner()
    {
      // The caption shows "Ftp" in dark blue, then "Receive" in black.
      base.ProductMessage = "Ftp";
      base.FunctionMessage = "Receive";
      base.ProductMessageColor = Color.FromArgb( 29, 50, 139 );
      base.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );
      // The start, middle and end colours run white, pale blue, white, inside a light blue border.
      base.StartColor = Color.FromArgb( 255, 255, 255 );
      base.MiddleColor = Color.FromArgb( 223, 228, 249 );
      base.EndColor = Color.FromArgb( 255, 255, 255 );
      base.BorderColor = Color.FromArgb( 180, 192, 241 );
    }
  }


  internal class FtpReceiveQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    /// <summary>
    /// Hands the theme to the base without changes.
    /// </summary>
    public FtpReceiveQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }
}
