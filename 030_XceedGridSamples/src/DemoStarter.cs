/*
 * Starts the reporting demo as a standalone application inside a start-up form, or returns it as a
 * control bound to a given Northwind DataSet.
 */
using System.Windows.Forms;
using System.Data;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Form demoStartForm = XceedUnifiedLook.GetStartUpForm( new GridReporting(), "Reporting" );
      Application.Run( demoStartForm );
    }

    public static Control GetDemoControl( DataSet northWindDataSet )
    {
      return new GridReporting( northWindDataSet );
    }
  }
}
