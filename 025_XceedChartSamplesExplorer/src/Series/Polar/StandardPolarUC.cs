/*
 * Builds a demo polar chart when the control loads and lets the side-panel controls change its
 * axis, series and markers live. The Load handler creates the header, the polar axis settings, a
 * constant line and one eight-point series, and stores the chart and series in two fields. Every
 * other handler reads one control, writes one chart, axis or series property, and calls Refresh so
 * the change shows. Load must assign both fields before it sets any control value, because those
 * assignments raise the handlers that use the fields.
 */
namespace Xceed.Chart.Samples.Explorer.Series.Polar
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
 
  using Xceed.Chart.Core;
  using Xceed.Chart.Standard;
  using Xceed.Chart.GraphicsCore;
  using Xceed.Chart.Utilities;
	
	/// <summary>
	/// Side panel for one explorer example, drawing into the inherited m_ChartControl.
	/// </summary>
	public class StandardPolarUC : Xceed.Chart.Samples.Explorer.ExampleBaseUC
	{
    /// <summary>
    /// First chart of the control, assigned in Load and read by the axis handlers.
    /// </summary>
    private Xceed.Chart.Core.Chart			  m_Chart;
    /// <summary>
    /// The only series, assigned in Load; handlers that run before Load would find it null.
    /// </summary>
    private Xceed.Chart.Core.PolarSeries  m_Polar;
    private System.Windows.Forms.Button Polar1BorderButton;
    private System.Windows.Forms.HScrollBar MarkerSizeScroll;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.CheckBox ShowMarkersCheck;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.ComboBox MarkerStyleCombo;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox AngleStepCombo;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.HScrollBar BeginAngleScroll;
    private System.Windows.Forms.CheckBox ShowDataLabels;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.ComboBox RadianLineFormatCombo;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.ComboBox DataLabelsFormatCombo;
    private System.Windows.Forms.CheckBox CloseContourCheck;
    private System.Windows.Forms.CheckBox AutoDepthCheck;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.CheckBox AxisRoundToTickCheck;
    private System.Windows.Forms.CheckBox InflateMarginsCheck;

    // Required designer variable.
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Returns the help text shown for the example, one line per control.
    /// </summary>
    internal override string GetDescription()
    {
      return "This example demonstrates a standard polar chart.\r\n" +
             "- \"Increase Chart Width\" button (on the example's toolbar, just above the chart): Increases the X-radius of the chart.\r\n" +
             "- \"Increase Chart Height\" toolbar button: Increases the Y-radius of the chart.\r\n" +
             "- \"Begin angle\" scrollbar: Controls the beginning angle of the polar chart. By default, 0.\r\n" +
             "- \"Polar Line\" button: Controls the line properties of the polar series.\r\n" +
             "- \"Close contour\" checkbox: Makes the series connect the first and last data points.\r\n" +
             "- \"Radian angle step\" combo box: Controls the step of the polar radian lines.\r\n" +
             "- \"Radian angle format\" combo box: Controls whether the labels display the radian line angle in degrees or radians.\r\n" +
             "- \"Show data labels\" checkbox: Makes the series display a label for each data point.\r\n" +
             "- \"Data labels format\" combo box: Controls the format of the data labels.\r\n" +
             "- \"Axis round to tick\" checkbox: Makes the polar axis begin and end on exact tick mark values.\r\n" +
             "- \"Markers\" control group: Defines the appearance of the data point markers.\r\n" +
             "- \"Inflate margins\" checkbox: Makes the series scale to fit the markers inside the polar area.\r\n\r\n" +
             "Note that the polar axis supports constant lines (the blue line at value 50), but only with line style.";
    }

    /// <summary>
    /// Leaves the toolbar configuration as it is passed in.
    /// </summary>
    internal override void GetToolbarConfig( ToolbarConfig tbc )
    {
    }


		/// <summary>
		/// Marker style names are added here in the order that
		/// MarkerStyleCombo_SelectedIndexChanged relies on.
		/// </summary>
		public StandardPolarUC()
		{
			this.InitializeComponent();

      // The list position is cast straight to PointStyle, so this order must follow the PointStyle
      // values.
      this.MarkerStyleCombo.Items.Add("Bar");
      this.MarkerStyleCombo.Items.Add("Cylinder");
      this.MarkerStyleCombo.Items.Add("Cone");
      this.MarkerStyleCombo.Items.Add("Inverted Cone");
      this.MarkerStyleCombo.Items.Add("Pyramid");
      this.MarkerStyleCombo.Items.Add("Inverted Pyramid");
      this.MarkerStyleCombo.Items.Add("Sphere");
      this.MarkerStyleCombo.Items.Add("Ellipse");
      this.MarkerStyleCombo.Items.Add("Cross");
      this.MarkerStyleCombo.Items.Add("Diagonal Cross");
      this.MarkerStyleCombo.Items.Add("Star");
		}


		/// <summary>
		/// Releases the designer container only on explicit disposal, then lets the base class
		/// dispose.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
      if( disposing )
			{
        if (components != null) 
        {
          components.Dispose();
        }
			}

			base.Dispose( disposing );
		}


    #region Designer generated code

		private void InitializeComponent()
		{
			this.Polar1BorderButton = new System.Windows.Forms.Button();
			this.MarkerSizeScroll = new System.Windows.Forms.HScrollBar();
			this.label5 = new System.Windows.Forms.Label();
			this.ShowMarkersCheck = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.MarkerStyleCombo = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.AutoDepthCheck = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.AngleStepCombo = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.BeginAngleScroll = new System.Windows.Forms.HScrollBar();
			this.ShowDataLabels = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.RadianLineFormatCombo = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.DataLabelsFormatCombo = new System.Windows.Forms.ComboBox();
			this.CloseContourCheck = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.AxisRoundToTickCheck = new System.Windows.Forms.CheckBox();
			this.InflateMarginsCheck = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// Polar1BorderButton
			// 
			this.Polar1BorderButton.Location = new System.Drawing.Point(9, 52);
			this.Polar1BorderButton.Name = "Polar1BorderButton";
			this.Polar1BorderButton.Size = new System.Drawing.Size(162, 23);
			this.Polar1BorderButton.TabIndex = 2;
			this.Polar1BorderButton.Text = "Polar Line...";
			this.Polar1BorderButton.Click += new System.EventHandler(this.Polar1BorderButton_Click);
			// 
			// MarkerSizeScroll
			// 
			this.MarkerSizeScroll.LargeChange = 1;
			this.MarkerSizeScroll.Location = new System.Drawing.Point(9, 122);
			this.MarkerSizeScroll.Name = "MarkerSizeScroll";
			this.MarkerSizeScroll.Size = new System.Drawing.Size(143, 16);
			this.MarkerSizeScroll.TabIndex = 5;
			this.MarkerSizeScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.MarkerSizeScroll_Scroll);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(9, 105);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(143, 13);
			this.label5.TabIndex = 4;
			this.label5.Text = "Marker Size:";
			// 
			// ShowMarkersCheck
			// 
			this.ShowMarkersCheck.Location = new System.Drawing.Point(9, 17);
			this.ShowMarkersCheck.Name = "ShowMarkersCheck";
			this.ShowMarkersCheck.Size = new System.Drawing.Size(143, 16);
			this.ShowMarkersCheck.TabIndex = 0;
			this.ShowMarkersCheck.Text = "Show Markers";
			this.ShowMarkersCheck.CheckedChanged += new System.EventHandler(this.ShowMarkersCheck_CheckedChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(9, 58);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(143, 13);
			this.label4.TabIndex = 2;
			this.label4.Text = "Marker Style:";
			// 
			// MarkerStyleCombo
			// 
			this.MarkerStyleCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MarkerStyleCombo.Location = new System.Drawing.Point(9, 78);
			this.MarkerStyleCombo.Name = "MarkerStyleCombo";
			this.MarkerStyleCombo.Size = new System.Drawing.Size(143, 21);
			this.MarkerStyleCombo.TabIndex = 3;
			this.MarkerStyleCombo.SelectedIndexChanged += new System.EventHandler(this.MarkerStyleCombo_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.AutoDepthCheck);
			this.groupBox1.Controls.Add(this.MarkerStyleCombo);
			this.groupBox1.Controls.Add(this.ShowMarkersCheck);
			this.groupBox1.Controls.Add(this.MarkerSizeScroll);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Location = new System.Drawing.Point(9, 260);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(162, 149);
			this.groupBox1.TabIndex = 10;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Markers";
			// 
			// AutoDepthCheck
			// 
			this.AutoDepthCheck.Location = new System.Drawing.Point(9, 37);
			this.AutoDepthCheck.Name = "AutoDepthCheck";
			this.AutoDepthCheck.Size = new System.Drawing.Size(143, 16);
			this.AutoDepthCheck.TabIndex = 1;
			this.AutoDepthCheck.Text = "Auto Depth";
			this.AutoDepthCheck.CheckedChanged += new System.EventHandler(this.AutoDepthCheck_CheckedChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(9, 159);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(162, 16);
			this.label3.TabIndex = 6;
			this.label3.Text = "Radian Angle Step:";
			// 
			// AngleStepCombo
			// 
			this.AngleStepCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.AngleStepCombo.Items.AddRange(new object[] {
                                                         "15",
                                                         "30",
                                                         "45",
                                                         "90"});
			this.AngleStepCombo.Location = new System.Drawing.Point(9, 177);
			this.AngleStepCombo.Name = "AngleStepCombo";
			this.AngleStepCombo.Size = new System.Drawing.Size(162, 21);
			this.AngleStepCombo.TabIndex = 7;
			this.AngleStepCombo.SelectedIndexChanged += new System.EventHandler(this.AngleStepCombo_SelectedIndexChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(9, 9);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(162, 17);
			this.label6.TabIndex = 0;
			this.label6.Text = "Begin Angle:";
			// 
			// BeginAngleScroll
			// 
			this.BeginAngleScroll.LargeChange = 1;
			this.BeginAngleScroll.Location = new System.Drawing.Point(9, 27);
			this.BeginAngleScroll.Maximum = 360;
			this.BeginAngleScroll.Name = "BeginAngleScroll";
			this.BeginAngleScroll.Size = new System.Drawing.Size(162, 16);
			this.BeginAngleScroll.TabIndex = 1;
			this.BeginAngleScroll.Scroll += new System.Windows.Forms.ScrollEventHandler(this.BeginAngleScroll_Scroll);
			// 
			// ShowDataLabels
			// 
			this.ShowDataLabels.Location = new System.Drawing.Point(11, 21);
			this.ShowDataLabels.Name = "ShowDataLabels";
			this.ShowDataLabels.Size = new System.Drawing.Size(140, 13);
			this.ShowDataLabels.TabIndex = 0;
			this.ShowDataLabels.Text = "Show Data Labels";
			this.ShowDataLabels.CheckedChanged += new System.EventHandler(this.ShowDataLabels_CheckedChanged);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(9, 206);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(162, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "Radian Angle Format:";
			// 
			// RadianLineFormatCombo
			// 
			this.RadianLineFormatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RadianLineFormatCombo.Items.AddRange(new object[] {
                                                               "degrees",
                                                               "radians"});
			this.RadianLineFormatCombo.Location = new System.Drawing.Point(9, 224);
			this.RadianLineFormatCombo.Name = "RadianLineFormatCombo";
			this.RadianLineFormatCombo.Size = new System.Drawing.Size(162, 21);
			this.RadianLineFormatCombo.TabIndex = 9;
			this.RadianLineFormatCombo.SelectedIndexChanged += new System.EventHandler(this.RadianLineFormatCombo_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(11, 43);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(140, 13);
			this.label8.TabIndex = 1;
			this.label8.Text = "Data Labels Format:";
			// 
			// DataLabelsFormatCombo
			// 
			this.DataLabelsFormatCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.DataLabelsFormatCombo.Items.AddRange(new object[] {
                                                             "value",
                                                             "angle in degrees",
                                                             "angle in radians"});
			this.DataLabelsFormatCombo.Location = new System.Drawing.Point(11, 61);
			this.DataLabelsFormatCombo.Name = "DataLabelsFormatCombo";
			this.DataLabelsFormatCombo.Size = new System.Drawing.Size(140, 21);
			this.DataLabelsFormatCombo.TabIndex = 2;
			this.DataLabelsFormatCombo.SelectedIndexChanged += new System.EventHandler(this.DataLabelsFormatCombo_SelectedIndexChanged);
			// 
			// CloseContourCheck
			// 
			this.CloseContourCheck.Location = new System.Drawing.Point(9, 87);
			this.CloseContourCheck.Name = "CloseContourCheck";
			this.CloseContourCheck.Size = new System.Drawing.Size(162, 13);
			this.CloseContourCheck.TabIndex = 3;
			this.CloseContourCheck.Text = "Close Contour";
			this.CloseContourCheck.CheckedChanged += new System.EventHandler(this.CloseContourCheck_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.DataLabelsFormatCombo);
			this.groupBox2.Controls.Add(this.ShowDataLabels);
			this.groupBox2.Controls.Add(this.label8);
			this.groupBox2.Location = new System.Drawing.Point(9, 420);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(162, 92);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Data Labels";
			// 
			// AxisRoundToTickCheck
			// 
			this.AxisRoundToTickCheck.Location = new System.Drawing.Point(9, 107);
			this.AxisRoundToTickCheck.Name = "AxisRoundToTickCheck";
			this.AxisRoundToTickCheck.Size = new System.Drawing.Size(162, 18);
			this.AxisRoundToTickCheck.TabIndex = 4;
			this.AxisRoundToTickCheck.Text = "Axis Round To Tick";
			this.AxisRoundToTickCheck.CheckedChanged += new System.EventHandler(this.AxisRoundToTickCheck_CheckedChanged);
			// 
			// InflateMarginsCheck
			// 
			this.InflateMarginsCheck.Location = new System.Drawing.Point(9, 130);
			this.InflateMarginsCheck.Name = "InflateMarginsCheck";
			this.InflateMarginsCheck.Size = new System.Drawing.Size(162, 19);
			this.InflateMarginsCheck.TabIndex = 5;
			this.InflateMarginsCheck.Text = "Inflate Margins";
			this.InflateMarginsCheck.CheckedChanged += new System.EventHandler(this.InflateMarginsCheck_CheckedChanged);
			// 
			// StandardPolarUC
			// 
			this.Controls.Add(this.AxisRoundToTickCheck);
			this.Controls.Add(this.InflateMarginsCheck);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.CloseContourCheck);
			this.Controls.Add(this.RadianLineFormatCombo);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.BeginAngleScroll);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.AngleStepCombo);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.Polar1BorderButton);
			this.Name = "StandardPolarUC";
			this.Size = new System.Drawing.Size(181, 523);
			this.Load += new System.EventHandler(this.StandardPolar_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

    #endregion


		#region Event handlers

		/// <summary>
		/// Sets up the chart once and then sets the control values, which raises their handlers and
		/// pushes those values into the chart.
		/// </summary>
		private void StandardPolar_Load(object sender, System.EventArgs e)
		{
			// Chart settings.
			m_ChartControl.Settings.RenderDevice = Xceed.Chart.GraphicsCore.RenderDevice.GDIPlus;

			// Chart top header setting.
			m_ChartControl.Background.FillEffect.SetGradient( GradientStyle.Horizontal, GradientVariant.Variant1, Color.LightSteelBlue, Color.White );

			ChartLabel l_Header = m_ChartControl.Labels.AddHeader( "Standard Polar Chart" );

			l_Header.TextProps.Backplane.Visible	= false;
			l_Header.TextProps.FillEffect.Color		= Color.DarkOrchid;
			l_Header.TextProps.Shadow.Type				= ShadowType.FourPointsConcave;
			l_Header.TextProps.Shadow.Offset			= new PointF( 2, 2 );
			l_Header.TextProps.Shadow.Color				= Color.FromArgb( 128, 255, 255, 255 );
			l_Header.TextProps.HorzAlign					= HorzAlign.Center;
			l_Header.TextProps.VertAlign					= VertAlign.Top;
			l_Header.HorizontalMargin							= 2;
			l_Header.VerticalMargin									= 2;

			// Setting the chart defaults.
			m_Chart = m_ChartControl.Charts[0];

			// Zero depth and equal width and height of 70 give a flat, round polar area.
			m_Chart.View.SetPredefinedProjection( PredefinedProjection.ChartsProjection );
			m_Chart.Depth		= 0.0f;
			m_Chart.Width		= 70.0f;
			m_Chart.Height	= 70.0f;

			// Setting the polar axis.
			PolarAxis	l_Axis	= (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis );

			// At most six ticks on the radial scale.
			l_Axis.NumericScale.MaxTickCount	= 6;
			l_Axis.MajorGridLine.Pattern			= LinePattern.DashPattern2;
      // Angle Labels.
      l_Axis.AngleLabelsValueFormatting.Format = ValueFormat.Free;
      // The pattern "0.00" shows two decimals, so a radian angle of 0.7854 reads 0.79.
      l_Axis.AngleLabelsValueFormatting.CustomFormat = "0.00";
			// Adding a const line.
			AxisConstLine	l_AxisConstLine	= l_Axis.ConstLines.Add( );

			// Drawn at 50 on the radial value scale, the middle of the 0 to 100 data range.
			l_AxisConstLine.Value											= 50;
			l_AxisConstLine.LineProperties.Color      = Color.SlateBlue;
			l_AxisConstLine.LineProperties.Width			= 1;

			// Initializing the polar series.
			m_Polar = (PolarSeries) m_Chart.Series.Add( SeriesType.Polar );
			m_Polar.Name = "Series 1";
      m_Polar.Angles.ValueFormatting.Format = ValueFormat.Free;
      m_Polar.Angles.ValueFormatting.CustomFormat = "0.00";
      // Labels start hidden to match the unchecked ShowDataLabels box, whose handler does not run
      // here.
      m_Polar.DataLabels.Mode = DataLabelsMode.Hidden;
			m_Polar.PolarBorder.Width		= 2;
			m_Polar.PolarBorder.Color		= Color.MediumVioletRed;

			m_Polar.Markers.Border.Color	= Color.MediumVioletRed;
			// A size of 2 becomes a scroll value of 40 below.
			m_Polar.Markers.Width			= 2f;
			m_Polar.Markers.Height			= 2f;

			// Eight points spaced 45 apart cover a full circle.
			m_Polar.Angles.Add( 0.0 );
			m_Polar.Angles.Add( 45.0 );
			m_Polar.Angles.Add( 90.0 );
			m_Polar.Angles.Add( 135.0 );
			m_Polar.Angles.Add( 180.0 );
			m_Polar.Angles.Add( 225.0 );
			m_Polar.Angles.Add( 270.0 );
			m_Polar.Angles.Add( 315.0 );

      // The first argument, 8, matches the eight angles above, so each angle gets one value.
      m_Polar.Values.FillRandomRange( 8, 0, 100 );

			// Index 1 selects Cylinder, and the change raises the style handler.
			this.MarkerStyleCombo.SelectedIndex = 1;
			this.AngleStepCombo.SelectedIndex = 0;
      this.RadianLineFormatCombo.SelectedIndex = 0;
      this.DataLabelsFormatCombo.SelectedIndex = 0;
			// The reverse of the division by 20 in MarkerSizeScroll_Scroll, so 2 becomes 40.
			// Assigning Value raises no Scroll event, so the marker size stays 2.
			this.MarkerSizeScroll.Value = (int) ( m_Polar.Markers.Width * 20.0f );

			// Changing from unchecked raises the handler, which turns on rounding at both ends of
			// the axis.
			this.AxisRoundToTickCheck.Checked	= true;
      this.AutoDepthCheck.Checked = true;

      this.ShowMarkersCheck.Checked = true;
    }


    private void Polar1BorderButton_Click(object sender, System.EventArgs e)
    {
			// The editor changes the border in place, so only a repaint is needed afterwards.
			m_Polar.PolarBorder.ShowEditor( );
			m_ChartControl.Refresh( );
    }

		private void ShowMarkersCheck_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Polar.Markers.Visible = this.ShowMarkersCheck.Checked;
			m_ChartControl.Refresh( );
		}

		private void MarkerStyleCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		    // Relies on the combo order set in the constructor, for example index 6, Sphere,
		    // becomes PointStyle value 6.
		    m_Polar.Markers.Style = (PointStyle) this.MarkerStyleCombo.SelectedIndex;
		    m_ChartControl.Refresh( );
		}

		private void MarkerSizeScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
		    // The scroll keeps its default range of 0 to 100 with LargeChange 1, so sizes run from
		    // 0 to 5 in steps of 0.05, for example 60 becomes 3.0.
		    m_Polar.Markers.Height	= this.MarkerSizeScroll.Value / 20.0f;
		    m_Polar.Markers.Width	= this.MarkerSizeScroll.Value / 20.0f;
		    // Depth follows the same value, though AutoDepth may also be on.
		    m_Polar.Markers.Depth	= this.MarkerSizeScroll.Value / 20.0f;
		    m_ChartControl.Refresh( );
		}

		private void AngleStepCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		    // Case numbers follow the item order 15, 30, 45, 90. An index of -1 matches no case
		    // and only repaints.
		    switch( this.AngleStepCombo.SelectedIndex )
		    {
				case 0:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleStep = 15;
					break;

				case 1:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleStep = 30;
					break;

				case 2:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleStep = 45;
					break;

				case 3:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleStep = 90;
					break;
		    }

		    m_ChartControl.Refresh( );
		}

		/// <summary>
		/// The scroll value is used as it is. Maximum 360 with LargeChange 1 lets it reach 0 to
		/// 360.
		/// </summary>
		private void BeginAngleScroll_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
		    ( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).BeginAngle = this.BeginAngleScroll.Value;
		    m_ChartControl.Refresh( );
		}

		private void ShowDataLabels_CheckedChanged(object sender, System.EventArgs e)
		{
			// Shown labels are placed around the extremities. Unchecked goes back to the hidden
			// mode used in Load.
			if( this.ShowDataLabels.Checked )
			{
				m_Polar.DataLabels.Mode = DataLabelsMode.AroundExtremities;
			}
			else
			{
				m_Polar.DataLabels.Mode = DataLabelsMode.Hidden;
			}
			
			m_ChartControl.Refresh( );
		}

		private void RadianLineFormatCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		    // Cases follow the items degrees and radians and set the matching angle label token.
		    switch( this.RadianLineFormatCombo.SelectedIndex )
		    {
				case 0:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleLabelsFormat = "<degree>";
					break;

				case 1:
					( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).AngleLabelsFormat = "<radian>";
					break;
		    }

		    m_ChartControl.Refresh( );
		}

		private void DataLabelsFormatCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Indices 0, 1 and 2 follow the items value, angle in degrees and angle in radians.
			switch( this.DataLabelsFormatCombo.SelectedIndex )
			{
				case 0:
					m_Polar.DataLabels.Format = "<value>";
					break;

				case 1:
					m_Polar.DataLabels.Format = "<angle_in_degrees>";
					break;

				case 2:
					m_Polar.DataLabels.Format = "<angle_in_radians>";
					break;
			}

			m_ChartControl.Refresh( );
		}

		/// <summary>
		/// When checked, the series also connects the last point back to the first.
		/// </summary>
		private void CloseContourCheck_CheckedChanged(object sender, System.EventArgs e)
		{
		    m_Polar.CloseContour = this.CloseContourCheck.Checked;
		    m_ChartControl.Refresh( );
		}

		private void AutoDepthCheck_CheckedChanged(object sender, System.EventArgs e)
		{
		    m_Polar.Markers.AutoDepth	= this.AutoDepthCheck.Checked;
		    m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Max and min are set together so the radial scale begins and ends on tick values, or on
		/// neither.
		/// </summary>
		private void AxisRoundToTickCheck_CheckedChanged(object sender, System.EventArgs e)
		{
		    ( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).NumericScale.RoundToTickMax = this.AxisRoundToTickCheck.Checked;
		    ( (PolarAxis) m_Chart.Axis( StandardAxis.ValueAxis ) ).NumericScale.RoundToTickMin = this.AxisRoundToTickCheck.Checked;
		    m_ChartControl.Refresh( );
		}

		/// <summary>
		/// When checked, the series margins grow so the markers fit inside the polar area.
		/// </summary>
		private void InflateMarginsCheck_CheckedChanged(object sender, System.EventArgs e)
		{
		    m_Polar.InflateMargins = this.InflateMarginsCheck.Checked;
		    m_ChartControl.Refresh( );
		}


		#endregion
	}
}
