namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    [System.STAThread]
    private static void Main()
    {
      // The licence key is set before any grid exists.
      Licenser.LicenseKey = "<LICENSE_KEY>";
      DemoStarter.StartDemo();
    }
  }
}
