/*
 * Launches the ErrorDisplay demo, either standalone inside a start-up form or as a control built
 * on a caller-supplied data set.
 */
using System.Data;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Form frmStart = XceedUnifiedLook.GetStartUpForm( 
        new Xceed.Grid.Samples.ErrorDisplay(), "Error display" );

      // Runs the message loop on this thread until the start-up form closes.
      Application.Run( frmStart );
    }

    public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
    {
      return ( new ErrorDisplay( northWindDataSet ) );
    }
  }
}
