/*
 * Builds a 3-D chart sample in which two tabs of controls set the dimension scale of the PrimaryX
 * and Depth axes, and a combo box rebuilds the plotted series. The Load handler sets up the chart,
 * caches it in m_Chart, fills the combo box and then assigns each control's starting value. Those
 * assignments raise the same change events a user would, so the starting axis settings pass
 * through the handlers. Each handler copies one control's state into one chart property and calls
 * Refresh to redraw.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Xceed.Chart.GraphicsCore;
using Xceed.Chart.Standard;
using Xceed.Chart.Utilities;
using Xceed.Chart.Core;

namespace Xceed.Chart.Samples.Explorer.Axes.Scaling
{
	/// <summary>
	/// Controls prefixed Bottom act on StandardAxis.PrimaryX and controls prefixed Depth act on
	/// StandardAxis.Depth; the two tab pages hold matching sets of controls.
	/// </summary>
	public class DimensionScaleUC : ExampleBaseUC
	{
		/// <summary>
		/// Returns fixed help text, with Environment.NewLine separating the entries.
		/// </summary>
		internal override string GetDescription()
		{
			return "Dimension axis scale mode is primarily used for the PrimaryX "
				+ "and Depth axes of the component." + Environment.NewLine
				+ "- \"Data points between ticks\" spin control: Controls how "
				+ "many data points are between two major ticks."
				+ Environment.NewLine
				+ "- \"Data points between labels\" spin control: Controls how "
				+ "many data points are between two axis labels."
				+ Environment.NewLine
				+ "- \"Display data points between ticks\" checkbox: When "
				+ "checked, data points are displayed between ticks. Otherwise, "
				+ "data points are displayed on exact tick values."
				+ Environment.NewLine
				+ "- \"Minor tick count\" spin control: Controls the number of "
				+ "minor ticks between two major ones."
				+ Environment.NewLine
				+ "- \"Auto labels\" checkbox: Specifies whether the component "
				+ "should display automatic or user-defined labels."
				+ Environment.NewLine
				+ "- \"Series type\" combo box: Changes the displayed chart "
				+ "type."
				+ Environment.NewLine
				+ "- \"Chart depth\" scroller: Controls the depth of the chart.";
		}

		/// <summary>
		/// Leaves the passed toolbar configuration unchanged, so this sample adds no toolbar
		/// settings.
		/// </summary>
		internal override void GetToolbarConfig(ToolbarConfig tbc)
		{
		}

		/// <summary>
		/// First chart of m_ChartControl, assigned in the Load handler and read by every change
		/// handler.
		/// </summary>
		private Xceed.Chart.Core.Chart m_Chart;
		/// <summary>
		/// The three series are replaced each time the series-type selection changes.
		/// </summary>
		private Xceed.Chart.Core.Series m_Series1;
		private Xceed.Chart.Core.Series m_Series2;
		private Xceed.Chart.Core.Series m_Series3;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox BottomDisplayDataPointsBetweenTicks;
		private System.Windows.Forms.CheckBox BottomAutoLabels;
		private System.Windows.Forms.CheckBox DepthAutoLabels;
		private System.Windows.Forms.CheckBox DepthDDPBT;
		private System.Windows.Forms.CheckBox BottomInverted;
		private System.Windows.Forms.CheckBox DepthInverted;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		/// <summary>
		/// DPBT spinners feed NumberOfDataPointsBetweenTicks and DPBL spinners feed
		/// NumberOfDataPointsBetweenLabels of the matching axis.
		/// </summary>
		private System.Windows.Forms.NumericUpDown BottomDPBT;
		private System.Windows.Forms.NumericUpDown BottomDPBL;
		private System.Windows.Forms.NumericUpDown DepthDPBL;
		private System.Windows.Forms.NumericUpDown DepthDPBT;
		private System.Windows.Forms.NumericUpDown BottomMinorTickCount;
		private System.Windows.Forms.NumericUpDown DepthMinorTickCount;
		private System.Windows.Forms.ComboBox SeriesTypeCombo;
		/// <summary>
		/// Never assigned in the shown code, so the null check in Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components;

		public DimensionScaleUC()
		{
			// InitializeComponent sets no Value, Checked or SelectedIndex, so no handler runs
			// before m_Chart is assigned in Load.
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Components are released only when disposing is true; the base call runs in both
			// cases.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.BottomDisplayDataPointsBetweenTicks = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.BottomAutoLabels = new System.Windows.Forms.CheckBox();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.BottomInverted = new System.Windows.Forms.CheckBox();
			this.BottomMinorTickCount = new System.Windows.Forms.NumericUpDown();
			this.BottomDPBL = new System.Windows.Forms.NumericUpDown();
			this.BottomDPBT = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.DepthInverted = new System.Windows.Forms.CheckBox();
			this.DepthMinorTickCount = new System.Windows.Forms.NumericUpDown();
			this.DepthDPBL = new System.Windows.Forms.NumericUpDown();
			this.DepthDPBT = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.DepthDDPBT = new System.Windows.Forms.CheckBox();
			this.DepthAutoLabels = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.SeriesTypeCombo = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.BottomMinorTickCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomDPBL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomDPBT)).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.DepthMinorTickCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DepthDPBL)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.DepthDPBT)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(200, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Data Points Between Ticks:";
			// 
			// BottomDisplayDataPointsBetweenTicks
			// 
			this.BottomDisplayDataPointsBetweenTicks.Location = new System.Drawing.Point(8, 108);
			this.BottomDisplayDataPointsBetweenTicks.Name = "BottomDisplayDataPointsBetweenTicks";
			this.BottomDisplayDataPointsBetweenTicks.Size = new System.Drawing.Size(200, 16);
			this.BottomDisplayDataPointsBetweenTicks.TabIndex = 2;
			this.BottomDisplayDataPointsBetweenTicks.Text = "Display Data Points Between Ticks";
			this.BottomDisplayDataPointsBetweenTicks.CheckedChanged += new System.EventHandler(this.BottomDisplayDataPointsBetweenTicks_CheckedChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 134);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Minor Tick Count:";
			// 
			// BottomAutoLabels
			// 
			this.BottomAutoLabels.Location = new System.Drawing.Point(8, 180);
			this.BottomAutoLabels.Name = "BottomAutoLabels";
			this.BottomAutoLabels.Size = new System.Drawing.Size(200, 16);
			this.BottomAutoLabels.TabIndex = 5;
			this.BottomAutoLabels.Text = "Auto Labels";
			this.BottomAutoLabels.CheckedChanged += new System.EventHandler(this.BottomAutoLabels_CheckedChanged);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabPage1,
																					  this.tabPage2});
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(217, 258);
			this.tabControl1.TabIndex = 6;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.BottomInverted,
																				   this.BottomMinorTickCount,
																				   this.BottomDPBL,
																				   this.BottomDPBT,
																				   this.label3,
																				   this.BottomDisplayDataPointsBetweenTicks,
																				   this.BottomAutoLabels,
																				   this.label1,
																				   this.label2});
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(209, 232);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "PrimaryX Axis";
			// 
			// BottomInverted
			// 
			this.BottomInverted.Location = new System.Drawing.Point(8, 206);
			this.BottomInverted.Name = "BottomInverted";
			this.BottomInverted.Size = new System.Drawing.Size(200, 16);
			this.BottomInverted.TabIndex = 10;
			this.BottomInverted.Text = "Inverted";
			this.BottomInverted.CheckedChanged += new System.EventHandler(this.BottomInverted_CheckedChanged);
			// 
			// BottomMinorTickCount
			// 
			this.BottomMinorTickCount.Location = new System.Drawing.Point(8, 150);
			this.BottomMinorTickCount.Name = "BottomMinorTickCount";
			this.BottomMinorTickCount.Size = new System.Drawing.Size(72, 20);
			this.BottomMinorTickCount.TabIndex = 9;
			this.BottomMinorTickCount.TextChanged += new System.EventHandler(this.BottomMinorTickCount_ValueChanged);
			this.BottomMinorTickCount.ValueChanged += new System.EventHandler(this.BottomMinorTickCount_ValueChanged);
			// 
			// BottomDPBL
			// 
			this.BottomDPBL.Location = new System.Drawing.Point(8, 78);
			this.BottomDPBL.Name = "BottomDPBL";
			this.BottomDPBL.Size = new System.Drawing.Size(72, 20);
			this.BottomDPBL.TabIndex = 8;
			this.BottomDPBL.TextChanged += new System.EventHandler(this.BottomDPBL_ValueChanged);
			this.BottomDPBL.ValueChanged += new System.EventHandler(this.BottomDPBL_ValueChanged);
			// 
			// BottomDPBT
			// 
			this.BottomDPBT.Location = new System.Drawing.Point(8, 32);
			this.BottomDPBT.Name = "BottomDPBT";
			this.BottomDPBT.Size = new System.Drawing.Size(72, 20);
			this.BottomDPBT.TabIndex = 7;
			this.BottomDPBT.TextChanged += new System.EventHandler(this.BottomDPBT_ValueChanged);
			this.BottomDPBT.ValueChanged += new System.EventHandler(this.BottomDPBT_ValueChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 62);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Data Points Between Labels:";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.DepthInverted,
																				   this.DepthMinorTickCount,
																				   this.DepthDPBL,
																				   this.DepthDPBT,
																				   this.label4,
																				   this.DepthDDPBT,
																				   this.DepthAutoLabels,
																				   this.label5,
																				   this.label6});
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(209, 232);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Depth Axis";
			// 
			// DepthInverted
			// 
			this.DepthInverted.Location = new System.Drawing.Point(8, 206);
			this.DepthInverted.Name = "DepthInverted";
			this.DepthInverted.Size = new System.Drawing.Size(200, 16);
			this.DepthInverted.TabIndex = 18;
			this.DepthInverted.Text = "Inverted";
			this.DepthInverted.CheckedChanged += new System.EventHandler(this.DepthInverted_CheckedChanged);
			// 
			// DepthMinorTickCount
			// 
			this.DepthMinorTickCount.Location = new System.Drawing.Point(8, 150);
			this.DepthMinorTickCount.Name = "DepthMinorTickCount";
			this.DepthMinorTickCount.Size = new System.Drawing.Size(72, 20);
			this.DepthMinorTickCount.TabIndex = 17;
			this.DepthMinorTickCount.TextChanged += new System.EventHandler(this.DepthMinorTickCount_ValueChanged);
			this.DepthMinorTickCount.ValueChanged += new System.EventHandler(this.DepthMinorTickCount_ValueChanged);
			// 
			// DepthDPBL
			// 
			this.DepthDPBL.Location = new System.Drawing.Point(8, 78);
			this.DepthDPBL.Name = "DepthDPBL";
			this.DepthDPBL.Size = new System.Drawing.Size(72, 20);
			this.DepthDPBL.TabIndex = 16;
			this.DepthDPBL.TextChanged += new System.EventHandler(this.DepthDPBL_ValueChanged);
			this.DepthDPBL.ValueChanged += new System.EventHandler(this.DepthDPBL_ValueChanged);
			// 
			// DepthDPBT
			// 
			this.DepthDPBT.Location = new System.Drawing.Point(8, 32);
			this.DepthDPBT.Name = "DepthDPBT";
			this.DepthDPBT.Size = new System.Drawing.Size(72, 20);
			this.DepthDPBT.TabIndex = 15;
			this.DepthDPBT.TextChanged += new System.EventHandler(this.DepthDPBT_ValueChanged);
			this.DepthDPBT.ValueChanged += new System.EventHandler(this.DepthDPBT_ValueChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 62);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(200, 16);
			this.label4.TabIndex = 14;
			this.label4.Text = "Data Points Between Labels:";
			// 
			// DepthDDPBT
			// 
			this.DepthDDPBT.Location = new System.Drawing.Point(8, 108);
			this.DepthDDPBT.Name = "DepthDDPBT";
			this.DepthDDPBT.Size = new System.Drawing.Size(200, 16);
			this.DepthDDPBT.TabIndex = 11;
			this.DepthDDPBT.Text = "Display Data Points Between Ticks";
			this.DepthDDPBT.CheckedChanged += new System.EventHandler(this.DepthDDPBT_CheckedChanged);
			// 
			// DepthAutoLabels
			// 
			this.DepthAutoLabels.Location = new System.Drawing.Point(8, 180);
			this.DepthAutoLabels.Name = "DepthAutoLabels";
			this.DepthAutoLabels.Size = new System.Drawing.Size(200, 16);
			this.DepthAutoLabels.TabIndex = 13;
			this.DepthAutoLabels.Text = "Auto Labels";
			this.DepthAutoLabels.CheckedChanged += new System.EventHandler(this.DepthAutoLabels_CheckedChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 16);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(200, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "Data Points Between Ticks:";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 134);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(200, 16);
			this.label6.TabIndex = 12;
			this.label6.Text = "Minor Tick Count:";
			// 
			// SeriesTypeCombo
			// 
			this.SeriesTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.SeriesTypeCombo.Location = new System.Drawing.Point(11, 294);
			this.SeriesTypeCombo.Name = "SeriesTypeCombo";
			this.SeriesTypeCombo.Size = new System.Drawing.Size(160, 21);
			this.SeriesTypeCombo.TabIndex = 7;
			this.SeriesTypeCombo.SelectedIndexChanged += new System.EventHandler(this.SeriesTypeCombo_SelectedIndexChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(11, 278);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(100, 16);
			this.label7.TabIndex = 8;
			this.label7.Text = "Series Type:";
			// 
			// DimensionScaleUC
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label7,
																		  this.SeriesTypeCombo,
																		  this.tabControl1});
			this.Name = "DimensionScaleUC";
			this.Size = new System.Drawing.Size(235, 328);
			this.Load += new System.EventHandler(this.DimensionScaleUC_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.BottomMinorTickCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomDPBL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BottomDPBT)).EndInit();
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.DepthMinorTickCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DepthDPBL)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.DepthDPBT)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs when the control loads; it must finish the chart setup before pushing control
		/// values, because those values reach the chart through the handlers.
		/// </summary>
		private void DimensionScaleUC_Load(object sender, System.EventArgs e)
		{
			m_ChartControl.Settings.RenderDevice = RenderDevice.Gdi;
			m_ChartControl.InteractivityOperations.Add(new TrackballDragOperation());

			//gradient background
			m_ChartControl.Background.FillEffect.SetGradient(GradientStyle.Vertical,
				GradientVariant.B, Color.White, Color.FromArgb(234, 234, 244));

			ChartLabel header = m_ChartControl.Labels.AddHeader("Axis Dimension Scale");
			header.TextProps.Backplane.Visible = false;
			header.TextProps.Shadow.Type = ShadowType.Offset;
			header.TextProps.FillEffect.Color = Color.Red;
			header.TextProps.HorzAlign = HorzAlign.Center;
			header.TextProps.VertAlign = VertAlign.Top;
			header.HorizontalMargin = 2;
			header.VerticalMargin = 2;

			// Assigned before any control value below is set, since each of those assignments runs
			// a handler that uses m_Chart.
			m_Chart = m_ChartControl.Charts[0];
			m_Chart.View.SetPredefinedProjection(PredefinedProjection.IsometricR3);
			m_Chart.Depth = 50;
			m_Chart.MarginMode = MarginMode.Absolute;
			m_Chart.Margins = new RectangleF(15, 15, 70, 70);

			//using a dimension scale also means you can use the labels in an array
			m_Chart.Axis(StandardAxis.PrimaryX).Labels.Add("cat1");
			// When AutoLabels is unchecked, the axis shows these user-defined labels instead of
			// automatic ones.
			m_Chart.Axis(StandardAxis.PrimaryX).Labels.Add("cat2");
			m_Chart.Axis(StandardAxis.PrimaryX).Labels.Add("cat3");
			m_Chart.Axis(StandardAxis.PrimaryX).Labels.Add("cat4");
			m_Chart.Axis(StandardAxis.PrimaryX).Labels.Add("cat5");

			//notice we label the depth axis in this case (although the axis is a dimension scale)
			m_Chart.Axis(StandardAxis.Depth).Labels.Add("Serie1");
			// Three labels, one for each series that the series-type handler creates.
			m_Chart.Axis(StandardAxis.Depth).Labels.Add("Serie2");
			m_Chart.Axis(StandardAxis.Depth).Labels.Add("Serie3");

			//turn on ticks at wall for the depth axis
			m_Chart.Axis(StandardAxis.Depth).SetMajorShowAtWall(
				ChartWallType.Bottom, true);

			//add item to the combo box
			SeriesTypeCombo.Items.Add("Bar");
			// Item order fixes the cases in SeriesTypeCombo_SelectedIndexChanged: index 0 builds
			// Bar series and index 1 builds Area series.
			SeriesTypeCombo.Items.Add("Area");

			//init our controls to their defaults
			BottomDisplayDataPointsBetweenTicks.Checked = true;
			// Changing a control's value raises its event, so the handler copies it into the axis;
			// a value of 1 puts one data point between ticks and between labels.
			BottomDPBT.Value = 1;
			BottomDPBL.Value = 1;
			// NumericUpDown raises ValueChanged only when the value differs, and it already starts
			// at 0, so this line leaves the chart's MinorTickCount as it was.
			BottomMinorTickCount.Value = 0;
			BottomAutoLabels.Checked = true;

			DepthDDPBT.Checked = true;
			DepthDPBT.Value = 1;
			DepthDPBL.Value = 1;
			DepthMinorTickCount.Value = 0;
			DepthAutoLabels.Checked = true;

			// Set last: moving from -1 to 0 raises SelectedIndexChanged, which builds the first
			// Bar series once the axes are configured.
			SeriesTypeCombo.SelectedIndex = 0;
		}

		private void BottomDisplayDataPointsBetweenTicks_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.PrimaryX).DimensionScale.DisplayDataPointsBetweenTicks = 
				BottomDisplayDataPointsBetweenTicks.Checked;
			m_ChartControl.Refresh();
		}

		private void BottomAutoLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.PrimaryX).DimensionScale.AutoLabels =
				BottomAutoLabels.Checked;
			m_ChartControl.Refresh();
		}

		/// <summary>
		/// Both ValueChanged and TextChanged route here, and either way the decimal Value is cast
		/// to int and written.
		/// </summary>
		private void BottomDPBT_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.PrimaryX).DimensionScale.NumberOfDataPointsBetweenTicks =
				(int) BottomDPBT.Value;
			m_ChartControl.Refresh();
		}

		private void BottomMinorTickCount_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.PrimaryX).DimensionScale.MinorTickCount =
				(int) BottomMinorTickCount.Value;
			m_ChartControl.Refresh();
		}

		private void BottomDPBL_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.PrimaryX).DimensionScale.NumberOfDataPointsBetweenLabels =
				(int) BottomDPBL.Value;
			m_ChartControl.Refresh();
		}

		/// <summary>
		/// Depth handlers mirror the PrimaryX ones but write to StandardAxis.Depth.
		/// </summary>
		private void DepthDPBL_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).DimensionScale.NumberOfDataPointsBetweenLabels =
				(int) DepthDPBL.Value;
			m_ChartControl.Refresh();
		}

		private void DepthDDPBT_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).DimensionScale.DisplayDataPointsBetweenTicks =
				DepthDDPBT.Checked;
			m_ChartControl.Refresh();
		}

		private void DepthMinorTickCount_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).DimensionScale.MinorTickCount =
				(int) DepthMinorTickCount.Value;
			m_ChartControl.Refresh();
		}

		private void DepthAutoLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).DimensionScale.AutoLabels =
				DepthAutoLabels.Checked;
			m_ChartControl.Refresh();
		}

		private void DepthDPBT_ValueChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).DimensionScale.NumberOfDataPointsBetweenTicks =
				(int) DepthDPBT.Value;
			m_ChartControl.Refresh();
		}

		private void SeriesTypeCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing first makes a type switch replace the three series instead of adding three
			// more.
			m_Chart.Series.Clear();
			switch (SeriesTypeCombo.SelectedIndex)
			{
				case 0:
					// Add returns a base type; the BarSeries cast below depends on a Bar request
					// producing a BarSeries.
					m_Series1 = m_Chart.Series.Add(SeriesType.Bar) as Xceed.Chart.Core.Series;
					m_Series2 = m_Chart.Series.Add(SeriesType.Bar) as Xceed.Chart.Core.Series;
					m_Series3 = m_Chart.Series.Add(SeriesType.Bar) as Xceed.Chart.Core.Series;
					(m_Series1 as BarSeries).BarFillEffect.SetSolidColor(Color.Crimson);
					(m_Series2 as BarSeries).BarFillEffect.SetSolidColor(Color.Orange);
					(m_Series3 as BarSeries).BarFillEffect.SetSolidColor(Color.OliveDrab);
					break;
				case 1:
					// Likewise, the AreaSeries casts depend on Area requests producing AreaSeries.
					m_Series1 = m_Chart.Series.Add(SeriesType.Area) as Xceed.Chart.Core.Series;
					m_Series2 = m_Chart.Series.Add(SeriesType.Area) as Xceed.Chart.Core.Series;
					m_Series3 = m_Chart.Series.Add(SeriesType.Area) as Xceed.Chart.Core.Series;
					(m_Series1 as AreaSeries).AreaFillEffect.SetSolidColor(Color.Crimson);
					(m_Series2 as AreaSeries).AreaFillEffect.SetSolidColor(Color.Orange);
					(m_Series3 as AreaSeries).AreaFillEffect.SetSolidColor(Color.OliveDrab);
					break;
			}
			//give names to the series.
			m_Series1.Name = "Series 1";
			m_Series2.Name = "Series 2";
			m_Series3.Name = "Series 3";

			// Values are regenerated on every selection change, so switching type also replaces
			// the data.
			m_Series1.Values.FillRandomRange(5, 10, 30);
			m_Series2.Values.FillRandomRange(5, 10, 30);
			m_Series3.Values.FillRandomRange(5, 10, 30);

			m_Series1.InflateMargins = true;
			m_Series2.InflateMargins = true;
			m_Series3.InflateMargins = true;

			m_Series1.DataLabels.Mode = DataLabelsMode.None;
			m_Series2.DataLabels.Mode = DataLabelsMode.None;
			m_Series3.DataLabels.Mode = DataLabelsMode.None;

			// Redraws once, after all three series are fully configured.
			m_ChartControl.Refresh();
		}

		private void BottomInverted_CheckedChanged(object sender, System.EventArgs e)
		{
			// The Inverted checkboxes are not set in Load, so each ruler starts at the chart's
			// default until the user toggles one.
			m_Chart.Axis(StandardAxis.PrimaryX).Ruler.Inverted = BottomInverted.Checked;
			m_ChartControl.Refresh();
		}

		private void DepthInverted_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Chart.Axis(StandardAxis.Depth).Ruler.Inverted = DepthInverted.Checked;
			m_ChartControl.Refresh();
		}
	}
}
