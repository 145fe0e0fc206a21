/*
 * Sets the caption and colours that the workflow designer uses to draw the FTP delete activity,
 * and links a theme type to it through the attribute on the designer class.
 */
using System.Drawing;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Design;
using Xceed.Wf.Ftp.ResourceStrings;

namespace Xceed.Wf.Ftp
{
  [ActivityDesignerTheme( typeof( FtpDeleteFilesQuickActivityDesignerTheme ) )]
  internal class FtpDeleteFilesQuickActivityDesigner : AbstractQuickActivityDesigner
  {
    public FtpDeleteFilesQuickActivityDesigner()
    {
      // The caption reads "Ftp" in the dark blue product colour, then "Delete" in black.
      base.ProductMessage = "Ftp";
      base.FunctionMessage = "Delete";
      base.ProductMessageColor = Color.FromArgb( 29, 50, 139 );
      base.FunctionMessageColor = Color.FromArgb( 0, 0, 0 );
      // The start, middle and end colours run white, pale blue, white, inside a light blue border.
      base.StartColor = Color.FromArgb( 255, 255, 255 );
      base.MiddleColor = Color.FromArgb( 223, 228, 249 );
      base.EndColor = Color.FromArgb( 255, 255, 255 );
      base.BorderColor = Color.FromArgb( 180, 192, 241 );
    }
  }


  internal class FtpDeleteFilesQuickActivityDesignerTheme : AbstractQuickActivityDesignerTheme
  {
    /// <summary>
    /// Passes the theme on to the base unchanged and adds no settings of its own.
    /// </summary>
    public FtpDeleteFilesQuickActivityDesignerTheme( WorkflowTheme theme )
      : base( theme )
    {
    }
  }

}
