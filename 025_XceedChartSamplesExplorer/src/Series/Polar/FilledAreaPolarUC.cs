/*
 * A Windows Forms sample panel that builds a chart with two filled polar area series and lets the
 * side controls restyle them. The Load handler sets up the background, header, chart size, polar
 * value axis and two eight-point series, then seeds the marker combo and size scrollbar from the
 * series. Each control handler writes the same setting to both series, or to the axis, and then
 * refreshes the chart control so the change is drawn. The handlers rely on m_Chart, m_Polar1 and
 * m_Polar2, which only the Load handler assigns; m_ChartControl comes from the base class.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;
using Xceed.Chart.Standard;
using Xceed.Chart.UIControls;

#endregion

namespace Xceed.Chart.Samples.Explorer.Series.Polar
{
	/// <summary>
	/// Example 'Filled Area Polar'.
	/// </summary>
	/// 
	public class FilledAreaPolarUC : Xceed.Chart.Samples.Explorer.ExampleBaseUC
	{
		// Instances members
		private Xceed.Chart.Core.Chart m_Chart;
		/// <summary>
		/// Both series are created in the Load handler, and every handler below applies its change
		/// to both of them so they stay alike.
		/// </summary>
		private Xceed.Chart.Core.PolarSeries m_Polar1;
		private Xceed.Chart.Core.PolarSeries m_Polar2;
		private System.Windows.Forms.CheckBox InflateMargins;
		private System.Windows.Forms.CheckBox AxisRoundToTickCheck;
		private System.Windows.Forms.CheckBox ShowDataLabels;
		private System.Windows.Forms.HScrollBar MarkerSizeScroll;
		private System.Windows.Forms.CheckBox ShowMarkersCheck;
		private System.Windows.Forms.ComboBox MarkerStyleCombo;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox AutoDepthCheck;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.HScrollBar TransparencyScrollBar;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Button PolarArea2Button;
		private System.Windows.Forms.Button PolarAreaButton;
		/// <summary>
		/// InitializeComponent never assigns this, so the null check in Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;
 
		internal override string GetDescription()
		{
			return "This example demonstrates a filled area polar chart.\r\n" +
				"- \"Increase Chart Width\" button (on the example's toolbar, just above the chart): Increases the X-radius of the chart.\r\n" +
				"- \"Increase Chart Height\" toolbar button: Increases the Y-radius of the chart.\r\n" +
				"- \"Increase Chart Depth\" toolbar button: Increases the depth of the chart.\r\n" +
				"- \"Polar Area Fill Effect\" buttons: Control the area color of the polar series.\r\n" +
				"- \"Transparency\" scrollbar: Controls the transparency of the polar areas.\r\n" +
				"- \"Show data labels\" checkbox: Displays a label for each data point.\r\n" +
				"- \"Axis round to tick\" checkbox: Causes the polar axis to begin and end on exact tick mark values.\r\n" +
				"- \"Markers control\" group: Defines the appearance of the data point markers.\r\n" +
				"- \"Inflate margins\" checkbox: Scales the series to fit the markers inside the polar area.\r\n" +
				"Note that the polar axis supports constant lines (the blue line at value 50), but only with line style.";
		}

		/// <summary>
		/// An empty override, so this example's toolbar keeps the base configuration.
		/// </summary>
		internal override void GetToolbarConfig( ToolbarConfig tbc )
		{
			// Do nothing (stays default)
		}

		public FilledAreaPolarUC()
		{
			this.InitializeComponent();

			// The marker style handler casts SelectedIndex straight to PointStyle, so these items
			// must stay in the same order as that enum.
			MarkerStyleCombo.Items.Add("Bar");
			MarkerStyleCombo.Items.Add("Cylinder");
			MarkerStyleCombo.Items.Add("Cone");
			MarkerStyleCombo.Items.Add("Inverted Cone");
			MarkerStyleCombo.Items.Add("Pyramid");
			MarkerStyleCombo.Items.Add("Inverted Pyramid");
			MarkerStyleCombo.Items.Add("Sphere");
			MarkerStyleCombo.Items.Add("Ellipse");
			MarkerStyleCombo.Items.Add("Cross");
			MarkerStyleCombo.Items.Add("Diagonal Cross");
			MarkerStyleCombo.Items.Add("Star");
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && ( components != null ))
				components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.InflateMargins = new System.Windows.Forms.CheckBox();
			this.AxisRoundToTickCheck = new System.Windows.Forms.CheckBox();
			this.ShowDataLabels = new System.Windows.Forms.CheckBox();
			this.MarkerSizeScroll = new System.Windows.Forms.HScrollBar();
			this.ShowMarkersCheck = new System.Windows.Forms.CheckBox();
			this.MarkerStyleCombo = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.AutoDepthCheck = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.TransparencyScrollBar = new System.Windows.Forms.HScrollBar();
			this.label6 = new System.Windows.Forms.Label();
			this.PolarArea2Button = new System.Windows.Forms.Button();
			this.PolarAreaButton = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// InflateMargins
			// 
			this.InflateMargins.Checked = true;
			this.InflateMargins.CheckState = System.Windows.Forms.CheckState.Checked;
			this.InflateMargins.Location = new System.Drawing.Point(9, 184);
			this.InflateMargins.Name = "InflateMargins";
			this.InflateMargins.Size = new System.Drawing.Size(161, 18);
			this.InflateMargins.TabIndex = 6;
			this.InflateMargins.Text = "Inflate Margins";
			this.InflateMargins.CheckedChanged += new System.EventHandler(this.InflateMargins_CheckedChanged);
			// 
			// AxisRoundToTickCheck
			// 
			this.AxisRoundToTickCheck.Checked = true;
			this.AxisRoundToTickCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.AxisRoundToTickCheck.Location = new System.Drawing.Point(9, 158);
			this.AxisRoundToTickCheck.Name = "AxisRoundToTickCheck";
			this.AxisRoundToTickCheck.Size = new System.Drawing.Size(161, 18);
			this.AxisRoundToTickCheck.TabIndex = 5;
			this.AxisRoundToTickCheck.Text = "Axis Round To Tick";
			this.AxisRoundToTickCheck.CheckedChanged += new System.EventHandler(this.AxisRoundToTickCheck_CheckedChanged);
			// 
			// ShowDataLabels
			// 
			this.ShowDataLabels.Location = new System.Drawing.Point(9, 137);
			this.ShowDataLabels.Name = "ShowDataLabels";
			this.ShowDataLabels.Size = new System.Drawing.Size(161, 13);
			this.ShowDataLabels.TabIndex = 4;
			this.ShowDataLabels.Text = "Show Data Labels";
			this.ShowDataLabels.CheckedChanged += new System.EventHandler(this.ShowDataLabels_CheckedChanged);
			// 
			// MarkerSizeScroll
			// 
			this.MarkerSizeScroll.LargeChange = 1;
			this.MarkerSizeScroll.Location = new System.Drawing.Point(10, 129);
			this.MarkerSizeScroll.Name = "MarkerSizeScroll";
			this.MarkerSizeScroll.Size = new System.Drawing.Size(138, 16);
			this.MarkerSizeScroll.TabIndex = 5;
			this.MarkerSizeScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.MarkerSizeScroll_Scroll);
			// 
			// ShowMarkersCheck
			// 
			this.ShowMarkersCheck.Checked = true;
			this.ShowMarkersCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.ShowMarkersCheck.Location = new System.Drawing.Point(10, 20);
			this.ShowMarkersCheck.Name = "ShowMarkersCheck";
			this.ShowMarkersCheck.Size = new System.Drawing.Size(138, 16);
			this.ShowMarkersCheck.TabIndex = 0;
			this.ShowMarkersCheck.Text = "Show Markers";
			this.ShowMarkersCheck.CheckedChanged += new System.EventHandler(this.ShowMarkersCheck_CheckedChanged);
			// 
			// MarkerStyleCombo
			// 
			this.MarkerStyleCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MarkerStyleCombo.Location = new System.Drawing.Point(10, 84);
			this.MarkerStyleCombo.Name = "MarkerStyleCombo";
			this.MarkerStyleCombo.Size = new System.Drawing.Size(138, 21);
			this.MarkerStyleCombo.TabIndex = 3;
			this.MarkerStyleCombo.SelectedIndexChanged += new System.EventHandler(this.MarkerStyleCombo_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.AutoDepthCheck);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.MarkerSizeScroll);
			this.groupBox1.Controls.Add(this.ShowMarkersCheck);
			this.groupBox1.Controls.Add(this.MarkerStyleCombo);
			this.groupBox1.Location = new System.Drawing.Point(9, 225);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(161, 157);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Markers";
			// 
			// AutoDepthCheck
			// 
			this.AutoDepthCheck.Checked = true;
			this.AutoDepthCheck.CheckState = System.Windows.Forms.CheckState.Checked;
			this.AutoDepthCheck.Location = new System.Drawing.Point(10, 40);
			this.AutoDepthCheck.Name = "AutoDepthCheck";
			this.AutoDepthCheck.Size = new System.Drawing.Size(138, 16);
			this.AutoDepthCheck.TabIndex = 1;
			this.AutoDepthCheck.Text = "Auto Depth";
			this.AutoDepthCheck.CheckedChanged += new System.EventHandler(this.AutoDepthCheck_CheckedChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(10, 112);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(138, 16);
			this.label5.TabIndex = 4;
			this.label5.Text = "Marker Size:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(10, 64);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(138, 14);
			this.label4.TabIndex = 2;
			this.label4.Text = "Marker Style:";
			// 
			// TransparencyScrollBar
			// 
			this.TransparencyScrollBar.Location = new System.Drawing.Point(9, 96);
			this.TransparencyScrollBar.Name = "TransparencyScrollBar";
			this.TransparencyScrollBar.Size = new System.Drawing.Size(161, 16);
			this.TransparencyScrollBar.TabIndex = 3;
			this.TransparencyScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.TransparencyScrollBar_Scroll);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(9, 77);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(161, 13);
			this.label6.TabIndex = 2;
			this.label6.Text = "Transparency:";
			// 
			// PolarArea2Button
			// 
			this.PolarArea2Button.Location = new System.Drawing.Point(9, 39);
			this.PolarArea2Button.Name = "PolarArea2Button";
			this.PolarArea2Button.Size = new System.Drawing.Size(161, 21);
			this.PolarArea2Button.TabIndex = 1;
			this.PolarArea2Button.Text = "Polar Area 2 Fill Effect...";
			this.PolarArea2Button.Click += new System.EventHandler(this.PolarArea2Button_Click);
			// 
			// PolarAreaButton
			// 
			this.PolarAreaButton.Location = new System.Drawing.Point(9, 10);
			this.PolarAreaButton.Name = "PolarAreaButton";
			this.PolarAreaButton.Size = new System.Drawing.Size(161, 21);
			this.PolarAreaButton.TabIndex = 0;
			this.PolarAreaButton.Text = "Polar Area 1 Fill Effect ...";
			this.PolarAreaButton.Click += new System.EventHandler(this.PolarAreaButton_Click);
			// 
			// FilledAreaPolarUC
			// 
			this.Controls.Add(this.InflateMargins);
			this.Controls.Add(this.AxisRoundToTickCheck);
			this.Controls.Add(this.ShowDataLabels);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.TransparencyScrollBar);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.PolarArea2Button);
			this.Controls.Add(this.PolarAreaButton);
			this.Name = "FilledAreaPolarUC";
			this.Size = new System.Drawing.Size(180, 394);
			this.Load += new System.EventHandler(this.FilledAreaPolarUC_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Builds the whole chart. The designer has already set the checkbox defaults, and the
		/// series settings below are chosen to match them: round to tick on, inflate margins on,
		/// markers shown, auto depth on, labels off.
		/// </summary>
		private void FilledAreaPolarUC_Load(object sender, System.EventArgs e)
		{
			// Background
			m_ChartControl.Settings.RenderDevice = RenderDevice.GDIPlus;
			// A diagonal gradient from light steel blue to white behind the whole control.
			m_ChartControl.Background.FillEffect.SetGradient( GradientStyle.DiagonalUp, GradientVariant.Variant1, Color.LightSteelBlue, Color.White );
			
			// Label
			ChartLabel header = m_ChartControl.Labels.AddHeader( "Filled Area Polar" );
			header.TextProps.Backplane.Visible = false;
			header.TextProps.FillEffect.Color = Color.DarkOrchid;
			header.TextProps.Shadow.Type = ShadowType.Solid;
			header.TextProps.Shadow.Offset = new PointF( 2.0F, 2.0F );
			// Alpha 128 makes the solid shadow a half-transparent white, offset 2 units right and
			// down.
			header.TextProps.Shadow.Color = Color.FromArgb( 128, 255, 255, 255);
			
			header.TextProps.HorzAlign = HorzAlign.Center;
			header.TextProps.VertAlign = VertAlign.Center;
			
			header.HorizontalMargin = 2.0f;
			header.VerticalMargin = 2.0f;

			// Chart
			m_Chart = m_ChartControl.Charts[ 0 ];
			
			m_Chart.Axis( Xceed.Chart.Core.StandardAxis.PolarValue ).MajorGridLine.Pattern = LinePattern.Dash3;
			m_Chart.View.SetPredefinedProjection( PredefinedProjection.Orthogonal );
			// Zero depth with an orthogonal projection gives a flat polar plot; the 70 by 70 size
			// is what the toolbar width and height buttons enlarge.
			m_Chart.Depth = 0F;
			m_Chart.Width = 70F;
			m_Chart.Height = 70F;
			
			// Axis
			PolarAxis polarValue = 
				( PolarAxis ) m_Chart.Axis( Xceed.Chart.Core.StandardAxis.PolarValue );

			// Starts with the scale's ends rounded to ticks, matching the initially checked
			// AxisRoundToTickCheck.
			polarValue.NumericScale.RoundToTickMax = true;
			polarValue.NumericScale.RoundToTickMin = true;
			
			// Series management
			m_Polar1 = 
				( PolarSeries ) m_Chart.Series.Add( Xceed.Chart.Core.SeriesType.Polar );

			m_Polar1.Name = "Series 1";
			// CloseContour joins the last point back to the first, so the area is a closed shape.
			m_Polar1.CloseContour = true;
			m_Polar1.Style = Xceed.Chart.Core.PolarStyle.Area;
			// Starts true to match the initially checked InflateMargins box.
			m_Polar1.InflateMargins = true;
			m_Polar1.Markers.Visible = true;
			m_Polar1.Markers.Style = Xceed.Chart.Core.PointStyle.Cylinder;
			m_Polar1.Markers.AutoDepth = true;
			m_Polar1.Markers.Width = 1.5F;
			m_Polar1.Markers.Height = 1.5F;
		
			// Eight points, with the second argument stepping 6, 45, 90, and so on up to 315, one
			// per octant.
			m_Polar1.AddPolar( 18D, 6 );
			m_Polar1.AddPolar( 26D, 45 );
			m_Polar1.AddPolar( 17D, 90 );
			m_Polar1.AddPolar( 34D, 135 );
			m_Polar1.AddPolar( 36D, 180 );
			m_Polar1.AddPolar( 23D, 225 );
			m_Polar1.AddPolar( 35D, 270 );
			m_Polar1.AddPolar( 24D, 315 );

			m_Polar2 = 
				( PolarSeries ) m_Chart.Series.Add( Xceed.Chart.Core.SeriesType.Polar );

			m_Polar2.Name = "Series 2";
			m_Polar2.CloseContour = true;
			m_Polar2.Style = Xceed.Chart.Core.PolarStyle.Area;
			m_Polar2.InflateMargins = true;
			m_Polar2.Markers.Visible = true;
			m_Polar2.Markers.Style = Xceed.Chart.Core.PointStyle.Cylinder;
			m_Polar2.Markers.AutoDepth = true;
			m_Polar2.Markers.Width = 1.5F;
			m_Polar2.Markers.Height = 1.5F;
		
			// At every angle this series' value is below Series 1's, for example 10 against 18 at
			// 6 and 15 against 35 at 270.
			m_Polar2.AddPolar( 10D, 6 );
			m_Polar2.AddPolar( 20D, 45 );
			m_Polar2.AddPolar( 12D, 90 );
			m_Polar2.AddPolar( 24D, 135 );
			m_Polar2.AddPolar( 25D, 180 );
			m_Polar2.AddPolar( 13D, 225 );
			m_Polar2.AddPolar( 15D, 270 );
			m_Polar2.AddPolar( 14D, 315 );

			// Labels start hidden to match the unchecked ShowDataLabels box.
			m_Polar1.DataLabels.Mode = DataLabelsMode.None;
			m_Polar2.DataLabels.Mode = DataLabelsMode.None;
			
			// Each series uses one color for both its area and its markers, with a darker border,
			// so markers match their area.
			m_Polar1.PolarBorder.Color = Color.Green;
			m_Polar1.PolarFillEffect.SetSolidColor( Color.LightGreen );
			m_Polar1.Markers.FillEffect.SetSolidColor( Color.LightGreen );
			m_Polar1.Markers.Border.Color = Color.Green;
			
			m_Polar2.PolarBorder.Color = Color.Chocolate;
			m_Polar2.PolarFillEffect.SetSolidColor( Color.Orange );
			m_Polar2.Markers.FillEffect.SetSolidColor( Color.Orange );
			m_Polar2.Markers.Border.Color = Color.Chocolate;
			
			// GUI data
			MarkerStyleCombo.SelectedIndex = 1;
			// Width 1.5 times 20 gives 30. This is the inverse of the division by 20 in
			// MarkerSizeScroll_Scroll, and setting Value here does not raise Scroll.
			MarkerSizeScroll.Value = (int) ( m_Polar1.Markers.Width * 20F );
		}

		private void PolarAreaButton_Click(object sender, System.EventArgs e) 
		{
			// Opens the library's fill effect editor for the first area. The refresh afterward
			// redraws the chart with whatever the editor left.
			m_Polar1.PolarFillEffect.ShowEditor();
			m_ChartControl.Refresh();
		}

		private void PolarArea2Button_Click(object sender, System.EventArgs e)
		{
			m_Polar2.PolarFillEffect.ShowEditor();
			m_ChartControl.Refresh();
		}

		private void TransparencyScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// The scrollbar value is used directly as a percentage, and both areas get the same
			// one.
			m_Polar1.PolarFillEffect.SetTransparencyPercent( (float) TransparencyScrollBar.Value );
			m_Polar2.PolarFillEffect.SetTransparencyPercent( (float) TransparencyScrollBar.Value );
			
			m_ChartControl.Refresh();
		}

		private void ShowDataLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked shows each point's value as a label; unchecked returns both series to no
			// labels.
			if ( ShowDataLabels.Checked )
			{
				m_Polar1.DataLabels.Mode = DataLabelsMode.Values;
				m_Polar2.DataLabels.Mode = DataLabelsMode.Values;
			}
			else
			{
				m_Polar1.DataLabels.Mode = DataLabelsMode.None;
				m_Polar2.DataLabels.Mode = DataLabelsMode.None;
			}

			m_ChartControl.Refresh();
		}

		private void AxisRoundToTickCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			// This reaches the same polar value axis that Load cast to PolarAxis, and it keeps the
			// min and max rounding together.
			m_Chart.Axis( StandardAxis.PolarValue ).NumericScale.RoundToTickMax = AxisRoundToTickCheck.Checked;
			m_Chart.Axis( StandardAxis.PolarValue ).NumericScale.RoundToTickMin = AxisRoundToTickCheck.Checked;

			m_ChartControl.Refresh();		
		}

		private void InflateMargins_CheckedChanged(object sender, System.EventArgs e)
		{
			// This toggles the scaling that keeps markers inside the polar area, for both series.
			m_Polar1.InflateMargins = InflateMargins.Checked;
			m_Polar2.InflateMargins = InflateMargins.Checked;
			
			m_ChartControl.Refresh();		
		}

		private void ShowMarkersCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only the markers are hidden; the filled areas stay drawn.
			m_Polar1.Markers.Visible = ShowMarkersCheck.Checked;
			m_Polar2.Markers.Visible = ShowMarkersCheck.Checked;
			
			m_ChartControl.Refresh();
		}

		private void AutoDepthCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			// This toggles automatic marker depth on both series.
			m_Polar1.Markers.AutoDepth = AutoDepthCheck.Checked;
			m_Polar2.Markers.AutoDepth = AutoDepthCheck.Checked;
			
			m_ChartControl.Refresh();		
		}

		private void MarkerStyleCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The index maps to PointStyle by position. Load sets index 1, which fires this
			// handler once m_Polar1 and m_Polar2 exist.
			m_Polar1.Markers.Style = ( PointStyle ) MarkerStyleCombo.SelectedIndex;
			m_Polar2.Markers.Style = ( PointStyle ) MarkerStyleCombo.SelectedIndex;

			m_ChartControl.Refresh();
		}

		private void MarkerSizeScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Size equals Value divided by 20, so 30 gives 1.5 and the scrollbar's top value of
			// 100 gives 5. Depth is set here too, while Load sets only width and height.
			m_Polar1.Markers.Height = MarkerSizeScroll.Value / 20F;
			m_Polar1.Markers.Width = MarkerSizeScroll.Value / 20F;
			m_Polar1.Markers.Depth = MarkerSizeScroll.Value / 20F;
			
			m_Polar2.Markers.Height = MarkerSizeScroll.Value / 20F;
			m_Polar2.Markers.Width = MarkerSizeScroll.Value / 20F;
			m_Polar2.Markers.Depth = MarkerSizeScroll.Value / 20F;

			m_ChartControl.Refresh();
		}
	}
}
