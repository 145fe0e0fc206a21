/*
 * Standalone entry point: assigns the licence key, then StartDemo builds the demo form and runs
 * its message loop.
 */
namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    [System.STAThread]
    [System.LoaderOptimizationAttribute (System.LoaderOptimization.SingleDomain)]
    private static void Main ()
    {
      Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
      DemoStarter.StartDemo();
    }
  }
}
