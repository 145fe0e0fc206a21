extern alias ErrorDisplay;
extern alias GridReporting;
extern alias RichCellEditors;
using System;
using System.Windows.Forms;
using Xunit;

// Each sample shows its windows on the WinForms thread of the test that runs it.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Grid.Samples.Tests
{
  public class StartDemoTests
  {
    // Runs a sample's StartDemo and closes the window it shows once its message loop is idle.
    static string Start( Action startDemo )
    {
      string shown = null;
      EventHandler close = null;
      close = delegate
      {
        Application.Idle -= close;
        Form form = Application.OpenForms[ 0 ];
        shown = form.Visible + " " + form.Text + " " + form.Controls[ 0 ].GetType().Name;
        form.Close();
      };
      Application.Idle += close;
      startDemo();
      return shown;
    }

    [Fact]
    public void EachSampleOpensItsWindow()
    {
      Assert.Equal( "True Master/detail MasterDetail", Start( Xceed.Grid.Samples.DemoStarter.StartDemo ) );
      Assert.Equal( "True Rich cell editors RichCellEditors", Start( RichCellEditors::Xceed.Grid.Samples.DemoStarter.StartDemo ) );
      Assert.Equal( "True Reporting GridReporting", Start( GridReporting::Xceed.Grid.Samples.DemoStarter.StartDemo ) );
      Assert.Equal( "True Error display ErrorDisplay", Start( ErrorDisplay::Xceed.Grid.Samples.DemoStarter.StartDemo ) );
    }
  }
}
