/*
 * Checks that MainForm's read-only description box follows the selected page. The private list
 * holds sample types, and selecting StandardPolarUC replaces the first page's dimension-scale text
 * with the polar sample's text.
 */
using System.Reflection;
using System.Windows.Forms;
using Xceed.Chart.Samples.Explorer;
using Xceed.Chart.Samples.Explorer.Series.Polar;
using Xunit;

namespace Xceed.Chart.Samples.Tests
{
  public class MainFormTests
  {
    [Fact]
    public void ChoosingAPage_ShowsItsDescription()
    {
      using( MainForm form = new MainForm() )
      {
        BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
        TextBox description = ( TextBox )typeof( MainForm ).GetField( "m_Description", flags ).GetValue( form );
        Assert.StartsWith( "Dimension axis scale mode", description.Text );

        ( ( ListBox )typeof( MainForm ).GetField( "m_List", flags ).GetValue( form ) ).SelectedItem = typeof( StandardPolarUC );

        Assert.StartsWith( "This example demonstrates a standard polar chart.", description.Text );
        Assert.True( description.ReadOnly );
      }
    }
  }
}
