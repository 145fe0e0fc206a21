/*
 * A sample control that puts one bar series on the inherited chart control and lets the user
 * switch how bar fills and borders are chosen: series-wide, per data point, or predefined. The
 * Load handler styles the chart, adds five bars that each carry their own fill and border, and
 * binds two grid controls to the chart so per-point fills and line properties can be edited. Two
 * tab controls turn their selected index into the series' fill mode and line mode. Buttons open
 * editors for the series fill and border, and a numeric box refills the series with random values.
 * Each handler ends with a Refresh so its change is drawn.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;
using Xceed.Chart.Standard;
using Xceed.Chart.UIControls;
using Xceed.Chart.Utilities;

#endregion

namespace Xceed.Chart.Samples.Explorer.SeriesAttributes
{
	public class SeriesAttribsAppearanceUC : ExampleBaseUC
	{
		internal override string GetDescription( )
		{
			return
			"Data point fill effects and borders can be specified in several modes.\r\n" +
			"- Series: In this mode all series data points are displayed in a uniform series-defined manner. For example, the bar series have two properties (BarFillEffect and BarBorder), which control the appearance of the bars. The series can also implement built-in logic and use the appearance of the data points to express it. This is the case of the stock chart, which paints the data points with user-specified \"up\" and \"down\" fill effects (controlled by the UpFillEffect and DownFillEffect properties of the stock series object).\r\n" +
			"- Data Points: In this mode the appearance of the data points is defined by user-specified arrays of fill effects and line properties. This allows the user to specify an individual filling and border for each data point. If the count of the fill effect or border array is less than the data point count, the control will cycle through the available fill effects or borders, respectively. If the fill effect or border array is empty, a default fill effect or border will be used.\r\n" +
			"- Predefined: In this mode the control uses predefined colors for the filling and borders of the data points. No user action is required. This can be very helpful if you just want to display your data points in different colors, but do not want to bother to specify them exactly.";
		}

		/// <summary>
		/// Left empty, so this sample adds nothing to the toolbar.
		/// </summary>
		internal override void GetToolbarConfig( ToolbarConfig tbc )
		{

		}


		public SeriesAttribsAppearanceUC( )
		{
			InitializeComponent( );
		}

		#region Dispose

		/// <summary>
		/// Designer components are released only when disposing is true; the base class is always
		/// called so it can release its own resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose( );
				}
			}
			base.Dispose( disposing );
		}

		#endregion Dispose

		#region Component Designer generated code

		private void InitializeComponent( )
		{
			this.BarColor = new System.Windows.Forms.Button();
			this.colorDlg = new System.Windows.Forms.ColorDialog();
			this.label2 = new System.Windows.Forms.Label();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.FillGrid = new Xceed.Chart.UIControls.ChartGridControl();
			this.FillDataView = new System.Data.DataView();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.FillTabControl = new System.Windows.Forms.TabControl();
			this.Color = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.LineTabControl = new System.Windows.Forms.TabControl();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.BarBorderColor = new System.Windows.Forms.Button();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.LineGrid = new Xceed.Chart.UIControls.ChartGridControl();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.button7 = new System.Windows.Forms.Button();
			this.button8 = new System.Windows.Forms.Button();
			this.LineDataView = new System.Data.DataView();
			this.BarCount = new System.Windows.Forms.NumericUpDown();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.FillDataView)).BeginInit();
			this.FillTabControl.SuspendLayout();
			this.LineTabControl.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.LineDataView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.BarCount)).BeginInit();
			this.SuspendLayout();
			// 
			// BarColor
			// 
			this.BarColor.Location = new System.Drawing.Point(8, 8);
			this.BarColor.Name = "BarColor";
			this.BarColor.Size = new System.Drawing.Size(151, 23);
			this.BarColor.TabIndex = 2;
			this.BarColor.Text = "Bar Fill Effect...";
			this.BarColor.Click += new System.EventHandler(this.BarColor_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 393);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(124, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Bar Count:";
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.BarColor);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(167, 158);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Series";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.FillGrid);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(167, 158);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Data Points";
			// 
			// FillGrid
			// 
			this.FillGrid.BindToChart = true;
			this.FillGrid.ChartControl = null;
			this.FillGrid.ChartGridButtonsMask = ChartGridButtonsMask.Apply;
			this.FillGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FillGrid.Location = new System.Drawing.Point(0, 0);
			this.FillGrid.Name = "FillGrid";
			this.FillGrid.Size = new System.Drawing.Size(167, 158);
			this.FillGrid.TabIndex = 1;
			this.FillGrid.ToolbarVisible = false;
			// 
			// tabPage3
			// 
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(167, 158);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Predefined";
			// 
			// FillTabControl
			// 
			this.FillTabControl.Controls.Add(this.tabPage1);
			this.FillTabControl.Controls.Add(this.tabPage2);
			this.FillTabControl.Controls.Add(this.tabPage3);
			this.FillTabControl.ItemSize = new System.Drawing.Size(58, 18);
			this.FillTabControl.Location = new System.Drawing.Point(8, 9);
			this.FillTabControl.Name = "FillTabControl";
			this.FillTabControl.SelectedIndex = 0;
			this.FillTabControl.Size = new System.Drawing.Size(175, 184);
			this.FillTabControl.TabIndex = 8;
			this.FillTabControl.SelectedIndexChanged += new System.EventHandler(this.FillTabControl_SelectedIndexChanged);
			// 
			// Color
			// 
			this.Color.Text = "Fill Color";
			this.Color.Width = 100;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Border Colors";
			this.columnHeader3.Width = 100;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Fill Colors";
			this.columnHeader4.Width = 100;
			// 
			// LineTabControl
			// 
			this.LineTabControl.Controls.Add(this.tabPage4);
			this.LineTabControl.Controls.Add(this.tabPage5);
			this.LineTabControl.Controls.Add(this.tabPage6);
			this.LineTabControl.ItemSize = new System.Drawing.Size(58, 18);
			this.LineTabControl.Location = new System.Drawing.Point(8, 200);
			this.LineTabControl.Name = "LineTabControl";
			this.LineTabControl.SelectedIndex = 0;
			this.LineTabControl.Size = new System.Drawing.Size(175, 184);
			this.LineTabControl.TabIndex = 10;
			this.LineTabControl.SelectedIndexChanged += new System.EventHandler(this.LineTabControl_SelectedIndexChanged);
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.BarBorderColor);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(167, 158);
			this.tabPage4.TabIndex = 0;
			this.tabPage4.Text = "Series";
			// 
			// BarBorderColor
			// 
			this.BarBorderColor.Location = new System.Drawing.Point(8, 8);
			this.BarBorderColor.Name = "BarBorderColor";
			this.BarBorderColor.Size = new System.Drawing.Size(151, 23);
			this.BarBorderColor.TabIndex = 3;
			this.BarBorderColor.Text = "Bar Border...";
			this.BarBorderColor.Click += new System.EventHandler(this.BarBorderColor_Click_1);
			// 
			// tabPage5
			// 
			this.tabPage5.Controls.Add(this.LineGrid);
			this.tabPage5.Location = new System.Drawing.Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(167, 158);
			this.tabPage5.TabIndex = 1;
			this.tabPage5.Text = "Data Points";
			this.tabPage5.Visible = false;
			// 
			// LineGrid
			// 
			this.LineGrid.BindToChart = true;
			this.LineGrid.ChartControl = null;
			this.LineGrid.ChartGridButtonsMask = ChartGridButtonsMask.Apply;
			this.LineGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.LineGrid.Location = new System.Drawing.Point(0, 0);
			this.LineGrid.Name = "LineGrid";
			this.LineGrid.Size = new System.Drawing.Size(167, 158);
			this.LineGrid.TabIndex = 2;
			this.LineGrid.ToolbarVisible = false;
			// 
			// tabPage6
			// 
			this.tabPage6.Location = new System.Drawing.Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new System.Drawing.Size(167, 158);
			this.tabPage6.TabIndex = 2;
			this.tabPage6.Text = "Predefined";
			this.tabPage6.Visible = false;
			// 
			// button7
			// 
			this.button7.Location = new System.Drawing.Point(248, 64);
			this.button7.Name = "button7";
			this.button7.Size = new System.Drawing.Size(88, 48);
			this.button7.TabIndex = 1;
			this.button7.Text = "Default Border Color...";
			// 
			// button8
			// 
			this.button8.Location = new System.Drawing.Point(248, 8);
			this.button8.Name = "button8";
			this.button8.Size = new System.Drawing.Size(88, 48);
			this.button8.TabIndex = 0;
			this.button8.Text = "Default Fill Color...";
			// 
			// BarCount
			// 
			this.BarCount.Location = new System.Drawing.Point(12, 411);
			this.BarCount.Name = "BarCount";
			this.BarCount.Size = new System.Drawing.Size(72, 20);
			this.BarCount.TabIndex = 12;
			this.BarCount.ValueChanged += new System.EventHandler(this.BarCount_ValueChanged);
			// 
			// SeriesAttribsAppearanceUC
			// 
			this.Controls.Add(this.LineTabControl);
			this.Controls.Add(this.FillTabControl);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.BarCount);
			this.Name = "SeriesAttribsAppearanceUC";
			this.Size = new System.Drawing.Size(191, 443);
			this.Load += new System.EventHandler(this.SeriesAttribsAppearanceUC_Load);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.FillDataView)).EndInit();
			this.FillTabControl.ResumeLayout(false);
			this.LineTabControl.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.LineDataView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.BarCount)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Sets m_Chart and m_Bar, which every other handler dereferences, so those handlers depend
		/// on this having run first.
		/// </summary>
		private void SeriesAttribsAppearanceUC_Load( object sender, System.EventArgs e )
		{
			m_ChartControl.Settings.RenderDevice = RenderDevice.GDI;

			m_ChartControl.Background.FillEffect.SetGradient( GradientStyle.Horizontal, GradientVariant.Variant1, System.Drawing.Color.LightSteelBlue, System.Drawing.Color.White );

			// Display a label at the top of the control
			ChartLabel header = m_ChartControl.Labels.AddHeader( "Series Appearance" );
			header.TextProps.Backplane.Visible = true;
			header.TextProps.Backplane.Style = BackplaneStyle.SmoothEdge;
			header.TextProps.Backplane.Shadow.Type = ShadowType.Solid;
			header.TextProps.Backplane.FillEffect.SetGradient( GradientStyle.Horizontal, GradientVariant.Variant1, System.Drawing.Color.White, System.Drawing.Color.LightSteelBlue );
			header.TextProps.Backplane.Inflate = new SizeF( 2, 0 );
			header.TextProps.HorzAlign = HorzAlign.Center;
			header.TextProps.VertAlign = VertAlign.Center;
			header.HorizontalMargin = 2;
			header.VerticalMargin = 2;

			// configure the first chart
			m_Chart = m_ChartControl.Charts[ 0 ];

			// hide non necessary axes and grids
			m_Chart.Axis( StandardAxis.Depth ).Visible = false;
			m_Chart.Axis( StandardAxis.PrimaryX ).InnerTickLine.Width = 0;

			m_Bar = ( BarSeries )m_Chart.Series.Add( SeriesType.Bar );
			m_Bar.DataLabels.Mode = DataLabelsMode.None;
			m_Bar.Legend.Mode = SeriesLegendMode.None;
			m_Bar.Name = "Bar";
			// Each point gets its own fill and border; these are what the DataPoints modes show,
			// while the Series mode uses BarFillEffect and BarBorder instead.
			m_Bar.Add( 10, "Apples", new FillEffect( System.Drawing.Color.Red ), new LineProperties( 1, System.Drawing.Color.Red, 0xFFFF, 1 ) );
			m_Bar.Add( 20, "Oranges", new FillEffect( System.Drawing.Color.Orange ), new LineProperties( 1, System.Drawing.Color.Red, 0xFF18, 1 ) );
			m_Bar.Add( 30, "Bananas", new FillEffect( System.Drawing.Color.Yellow ), new LineProperties( 1, System.Drawing.Color.Red, 0xFF66, 1 ) );
			m_Bar.Add( 25, "Pears", new FillEffect( System.Drawing.Color.Green ), new LineProperties( 1, System.Drawing.Color.Red, 0x3333, 1 ) );
			m_Bar.Add( 29, "Plums", new FillEffect( System.Drawing.Color.Blue ), new LineProperties( 1, System.Drawing.Color.Red, 0xFFFF, 1 ) );

			// The box starts at 0, so setting it to 5 raises ValueChanged, and
			// BarCount_ValueChanged calls FillRandom(5). Because Minimum and Maximum are not set,
			// the box keeps the NumericUpDown defaults, so the count ranges from 0 to 100.
			BarCount.Value = m_Bar.Values.Count;

			// The chart must be assigned before UpdateFromChart, which loads the grid from it. The
			// masks limit the grid to fill-effect columns and leave out tooltips.
			this.FillGrid.ChartControl = m_ChartControl;
			this.FillGrid.DataSeriesGrid.IncludedSeries = DataSeriesMask.FillEffects;
			this.FillGrid.DataSeriesGrid.ExcludedSeries = DataSeriesMask.ToolTip;
			this.FillGrid.DataSeriesGrid.CaptionVisible = false;
			this.FillGrid.UpdateFromChart( );

			this.LineGrid.ChartControl = m_ChartControl;
			this.LineGrid.ChartControl = this.m_ChartControl;
			// Same setup as FillGrid, except the grid shows line properties (borders) instead of
			// fills.
			this.LineGrid.DataSeriesGrid.IncludedSeries = DataSeriesMask.LineProps;
			this.LineGrid.DataSeriesGrid.ExcludedSeries = DataSeriesMask.ToolTip;
			this.LineGrid.DataSeriesGrid.CaptionVisible = false;
			this.LineGrid.UpdateFromChart( );
		}

		/// <summary>
		/// ShowEditor returns true only when the user accepts the edit, so a cancelled editor
		/// causes no redraw.
		/// </summary>
		private void BarColor_Click( object sender, System.EventArgs e )
		{
			if( m_Bar.BarFillEffect.ShowEditor( ) )
				m_ChartControl.Refresh( );
		}

		private void BarBorderColor_Click_1( object sender, System.EventArgs e )
		{
			if( m_Bar.BarBorder.ShowEditor( ) )
				m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Returns without changing anything if the text is not an integer. Tick and label spacing
		/// use integer division: for n = 12 there is a tick and label every 2 points, and for n
		/// below 5 the spacing becomes 0.
		/// </summary>
		private void BarCount_TextChanged( object sender, System.EventArgs e )
		{
			int n = 0;

			try
			{
				n = int.Parse( this.BarCount.Text );
			}
			catch
			{
				return;
			}

			m_Bar.Values.FillRandom( n );

			AxisScaleDimension ax = this.m_Chart.Axis( StandardAxis.PrimaryX ).DimensionScale;
			ax.NumberOfDataPointsBetweenTicks = n / 5;
			ax.NumberOfDataPointsBetweenLabels = n / 5;

			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// The indices follow the tab order: Series, Data Points, Predefined. Any other index
		/// leaves the fill mode unchanged, but the chart is still refreshed.
		/// </summary>
		private void FillTabControl_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			switch( this.FillTabControl.SelectedIndex )
			{
				case 0:
					this.m_Bar.Appearance.FillMode = AppearanceFillMode.Series;
					break;
				case 1:
					this.m_Bar.Appearance.FillMode = AppearanceFillMode.DataPoints;
					break;
				case 2:
					this.m_Bar.Appearance.FillMode = AppearanceFillMode.Predefined;
					break;
			}

			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Seeds the shared dialog with the current border color. Cancelling returns before the
		/// series is touched, and only the color of the border is replaced.
		/// </summary>
		private void BarBorderColor_Click( object sender, System.EventArgs e )
		{
			this.colorDlg.Color = this.m_Bar.BarBorder.Color;

			if( this.colorDlg.ShowDialog( ) == DialogResult.Cancel )
				return;

			m_Bar.BarBorder.Color = this.colorDlg.Color;
			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// According to the description text, this default fill is used when the per-point fill
		/// array is empty.
		/// </summary>
		private void DefaultFillColor_Click( object sender, System.EventArgs e )
		{
			if( m_Bar.Appearance.DefaultFillEffect.ShowEditor( ) )
				m_ChartControl.Refresh( );
		}

		/// <summary>
		/// According to the description text, this default border is used when the per-point border
		/// array is empty.
		/// </summary>
		private void DefaultBorderColor_Click( object sender, System.EventArgs e )
		{
			if( m_Bar.Appearance.DefaultLineProps.ShowEditor( ) )
				m_ChartControl.Refresh( );
		}

		private void UseDefaultColor_CheckedChanged( object sender, System.EventArgs e )
		{
			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Same dialog pattern as BarBorderColor_Click, applied to the color of the default line
		/// properties.
		/// </summary>
		private void PDefaultBorderColor_Click( object sender, System.EventArgs e )
		{
			this.colorDlg.Color = this.m_Bar.Appearance.DefaultLineProps.Color;

			if( this.colorDlg.ShowDialog( ) == DialogResult.Cancel )
				return;

			m_Bar.Appearance.DefaultLineProps.Color = this.colorDlg.Color;
			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Changes only the color of the default fill effect and leaves its other settings as they
		/// are.
		/// </summary>
		private void PDefaultFillColor_Click( object sender, System.EventArgs e )
		{
			this.colorDlg.Color = this.m_Bar.Appearance.DefaultFillEffect.Color;

			if( this.colorDlg.ShowDialog( ) == DialogResult.Cancel )
				return;

			m_Bar.Appearance.DefaultFillEffect.Color = this.colorDlg.Color;
			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Mirrors FillTabControl_SelectedIndexChanged, but sets the border (line) mode from the
		/// lower tab control.
		/// </summary>
		private void LineTabControl_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			switch( this.LineTabControl.SelectedIndex )
			{
				case 0:
					this.m_Bar.Appearance.LineMode = AppearanceLineMode.Series;
					break;
				case 1:
					this.m_Bar.Appearance.LineMode = AppearanceLineMode.DataPoints;
					break;
				case 2:
					this.m_Bar.Appearance.LineMode = AppearanceLineMode.Predefined;
					break;
			}

			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Casts the decimal value to int. Unlike BarCount_TextChanged, this does not adjust the X
		/// axis tick or label spacing.
		/// </summary>
		private void BarCount_ValueChanged( object sender, System.EventArgs e )
		{
			m_Bar.Values.FillRandom( ( int )this.BarCount.Value );
			this.m_ChartControl.Refresh( );
		}

		/// <summary>
		/// Set in Load to the first chart of the control, and to the bar series added there.
		/// </summary>
		private Xceed.Chart.Core.Chart m_Chart;
		private Xceed.Chart.Core.BarSeries m_Bar;

		private ChartGridControl FillGrid;
		private ChartGridControl LineGrid;
		/// <summary>
		/// Shared by the dialog-based handlers, each of which preloads it with the current color
		/// before showing it.
		/// </summary>
		private ColorDialog colorDlg;
		private System.Windows.Forms.Label label2;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private TabPage tabPage4;
		private TabPage tabPage5;
		private TabPage tabPage6;
		private TabControl FillTabControl;
		private TabControl LineTabControl;
		private ColumnHeader Color;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private System.Windows.Forms.Button button7;
		private System.Windows.Forms.Button button8;
		private Button BarColor;
		private Button BarBorderColor;
		private NumericUpDown BarCount;
		private DataView LineDataView;
		private DataView FillDataView;
		private System.ComponentModel.Container components;
	}
}
