using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  // Entry point : shows this sample using the "standalone main window" mode
  public class DemoStarter
  {
    public DemoStarter()
    {
    }

    public static void StartDemo()
    {
      Form MainForm = XceedUnifiedLook.GetStartUpForm( new MasterDetail(), "Master/detail" );
      // Blocks until the main form closes.
      Application.Run( MainForm );
    }

    /// <summary>
    /// Caller supplies the dataset and hosts the control; no message loop starts here.
    /// </summary>
    public static Control GetDemoControl( DataSet northWindDataSet )
    {
      // Creates and returns an instance of this sample
      return new MasterDetail( northWindDataSet );
    }
  }
}
