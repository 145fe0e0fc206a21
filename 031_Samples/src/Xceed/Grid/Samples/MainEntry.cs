/*
 * Assigns the license key first, then starts the standalone demo on a single-threaded apartment
 * thread.
 */
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Samples;

namespace Xceed.Grid.Samples
{
    public class MainEntry
    {
        [System.LoaderOptimizationAttribute( System.LoaderOptimization.SingleDomain )]
        [System.STAThreadAttribute()]
        private static void Main()
        {
            Licenser.LicenseKey = "<LICENSE_KEY>";
            DemoStarter.StartDemo();
        }

    }
}
