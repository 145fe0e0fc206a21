using System.Windows.Forms;
using Xceed.Chart;

namespace Xceed.Chart.Samples.Explorer
{
	/// <summary>Base of the example pages; the main form sets m_ChartControl before the page loads.</summary>
	public abstract class ExampleBaseUC : UserControl
	{
		public ChartControl m_ChartControl;

		internal abstract string GetDescription();
		internal abstract void GetToolbarConfig(ToolbarConfig tbc);
	}
}
