/*
 * Builds the sample explorer window. It lists every concrete ExampleBaseUC subclass in this
 * assembly by type name. Choosing one in the list creates a fresh page, hands it a new chart, and
 * shows the page, the chart and the page's description together. Run with any command-line
 * argument, it steps through every page once and then closes.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Xceed.Chart.Samples.Explorer
{
	/// <summary>Start of the explorer: lists the example pages and shows the chosen one beside a chart.</summary>
	public class MainForm : Form
	{
		ListBox m_List = new ListBox { Dock = DockStyle.Left, Width = 220 };
		Panel m_Host = new Panel { Dock = DockStyle.Fill };
		TextBox m_Description = new TextBox { Dock = DockStyle.Bottom, Height = 110, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

		public MainForm()
		{
			Text = "Chart Samples Explorer";
			Width = 1000; Height = 700;
			Controls.Add(m_Host);
			// The Fill panel is added before the Left list because WinForms docks the last-added
			// control first, so the list takes its edge and the panel fills what remains.
			Controls.Add(m_List);
			foreach (Type t in typeof(MainForm).Assembly.GetTypes()
				.Where(t => t.IsSubclassOf(typeof(ExampleBaseUC)) && !t.IsAbstract).OrderBy(t => t.Name))
				m_List.Items.Add(t);
			m_List.DisplayMember = "Name";
			m_List.SelectedIndexChanged += (s, e) => ShowExample((Type)m_List.SelectedItem);
			// Setting the index raises SelectedIndexChanged, so the first page is already shown
			// when the form opens.
			if (m_List.Items.Count > 0)
				m_List.SelectedIndex = 0;
		}

		internal void ShowExample(Type type)
		{
			// Clear also removes the shared description box, which is why it is added back for
			// each page.
			m_Host.Controls.Clear();
			ExampleBaseUC page = (ExampleBaseUC)Activator.CreateInstance(type);
			ChartControl chart = new ChartControl { Dock = DockStyle.Fill };
			page.m_ChartControl = chart;
			page.Dock = DockStyle.Right;
			page.GetToolbarConfig(new ToolbarConfig());
			// Same docking order as the form: the page takes the right edge, the description the
			// bottom, and the chart fills the rest.
			m_Host.Controls.Add(chart);
			m_Host.Controls.Add(m_Description);
			m_Host.Controls.Add(page);
			m_Description.Text = page.GetDescription();
			Text = "Chart Samples Explorer - " + type.Name;
		}

		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			MainForm form = new MainForm();
			if (args.Length > 0)
				form.Shown += (s, e) => { foreach (var i in form.m_List.Items.Cast<Type>().ToList()) { form.m_List.SelectedItem = i; Application.DoEvents(); } form.Close(); };
			Application.Run(form);
		}
	}
}
