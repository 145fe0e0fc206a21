/*
 * A panel of buttons, each opening one of the chart control's built-in editors or its wizard.
 * InitializeComponent builds three group boxes (control-wide editors, active-chart editors, X axis
 * elements) plus two large image buttons, and wires each Click to a handler. Load makes chart 0
 * active. The chart-level handlers fetch that chart through GetActiveChart and do nothing when
 * none is active. Handlers whose editor returns a bool repaint only on true; the light model,
 * view, background and settings handlers always repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.Chart.Samples.Explorer.VisualInterface
{
	public class VisualEditor : ExampleBaseUC
	{
		private System.Windows.Forms.Button EditCharts;
        private System.Windows.Forms.Button EditLegends;
        private System.Windows.Forms.Button EditWatermarks;
        private System.Windows.Forms.Button EditLabels;
        private System.Windows.Forms.Button EditInteractivity;
        private System.Windows.Forms.Button EditSeries;
        private System.Windows.Forms.Button EditAxes;
        private System.Windows.Forms.Button EditWalls;
		private System.Windows.Forms.Button EditConstLines;
		private System.Windows.Forms.Button EditStripes;
		private System.Windows.Forms.Button EditAxisLabels;
		private System.Windows.Forms.Button WizardButton;
		private System.Windows.Forms.Button ShowEditor;
		private System.Windows.Forms.Button LightModelButton;
		private System.Windows.Forms.Button Chart3DViewButton;
		private System.Windows.Forms.Button EditBackground;
		private System.Windows.Forms.Button EditSettingsButton;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		/// <summary>
		/// Only Dispose reads this field. InitializeComponent never assigns it, so it stays null
		/// and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// the abstract members of ExampleBaseUC
		internal override string GetDescription()
		{
			return "This example demonstrates the built-in editors of Xceed Chart for .NET.";
		}
		/// <summary>
		/// Adds nothing to tbc, so this example configures no toolbar options.
		/// </summary>
		internal override void GetToolbarConfig( ToolbarConfig tbc )
		{
        }

		// the contructors 
        public VisualEditor()
        {
			InitializeComponent();
		}

		/// <summary>
		/// The component container is released only on explicit disposal, while base.Dispose runs
		/// in both cases.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
        
		/// <summary>
		/// All layouts are suspended before the children are added and resumed at the end, so
		/// positioning is applied once. The two large buttons load their images from this type's
		/// resources, which must hold "WizardButton.Image" and "ShowEditor.Image".
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(VisualEditor));
            this.EditCharts = new System.Windows.Forms.Button();
            this.EditLegends = new System.Windows.Forms.Button();
            this.EditWatermarks = new System.Windows.Forms.Button();
            this.EditLabels = new System.Windows.Forms.Button();
            this.EditInteractivity = new System.Windows.Forms.Button();
            this.EditSeries = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.EditSettingsButton = new System.Windows.Forms.Button();
            this.EditBackground = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.Chart3DViewButton = new System.Windows.Forms.Button();
            this.LightModelButton = new System.Windows.Forms.Button();
            this.EditAxes = new System.Windows.Forms.Button();
            this.EditWalls = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.EditAxisLabels = new System.Windows.Forms.Button();
            this.EditStripes = new System.Windows.Forms.Button();
            this.EditConstLines = new System.Windows.Forms.Button();
            this.WizardButton = new System.Windows.Forms.Button();
            this.ShowEditor = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // EditCharts
            // 
            this.EditCharts.Location = new System.Drawing.Point(8, 20);
            this.EditCharts.Name = "EditCharts";
            this.EditCharts.Size = new System.Drawing.Size(84, 23);
            this.EditCharts.TabIndex = 0;
            this.EditCharts.Text = "Charts...";
            this.EditCharts.Click += new System.EventHandler(this.EditCharts_Click);
            // 
            // EditLegends
            // 
            this.EditLegends.Location = new System.Drawing.Point(8, 45);
            this.EditLegends.Name = "EditLegends";
            this.EditLegends.Size = new System.Drawing.Size(84, 23);
            this.EditLegends.TabIndex = 1;
            this.EditLegends.Text = "Legends...";
            this.EditLegends.Click += new System.EventHandler(this.EditLegends_Click);
            // 
            // EditWatermarks
            // 
            this.EditWatermarks.Location = new System.Drawing.Point(8, 70);
            this.EditWatermarks.Name = "EditWatermarks";
            this.EditWatermarks.Size = new System.Drawing.Size(84, 23);
            this.EditWatermarks.TabIndex = 2;
            this.EditWatermarks.Text = "Watermarks...";
            this.EditWatermarks.Click += new System.EventHandler(this.EditWatermarks_Click);
            // 
            // EditLabels
            // 
            this.EditLabels.Location = new System.Drawing.Point(8, 95);
            this.EditLabels.Name = "EditLabels";
            this.EditLabels.Size = new System.Drawing.Size(84, 23);
            this.EditLabels.TabIndex = 3;
            this.EditLabels.Text = "Labels...";
            this.EditLabels.Click += new System.EventHandler(this.EditLabels_Click);
            // 
            // EditInteractivity
            // 
            this.EditInteractivity.Location = new System.Drawing.Point(8, 170);
            this.EditInteractivity.Name = "EditInteractivity";
            this.EditInteractivity.Size = new System.Drawing.Size(84, 23);
            this.EditInteractivity.TabIndex = 4;
            this.EditInteractivity.Text = "Interactivity...";
            this.EditInteractivity.Click += new System.EventHandler(this.EditInteractivity_Click);
            // 
            // EditSeries
            // 
            this.EditSeries.Location = new System.Drawing.Point(10, 20);
            this.EditSeries.Name = "EditSeries";
            this.EditSeries.Size = new System.Drawing.Size(84, 23);
            this.EditSeries.TabIndex = 5;
            this.EditSeries.Text = "Series...";
            this.EditSeries.Click += new System.EventHandler(this.EditSeries_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.EditWatermarks);
            this.groupBox1.Controls.Add(this.EditCharts);
            this.groupBox1.Controls.Add(this.EditLegends);
            this.groupBox1.Controls.Add(this.EditInteractivity);
            this.groupBox1.Controls.Add(this.EditLabels);
            this.groupBox1.Controls.Add(this.EditSettingsButton);
            this.groupBox1.Controls.Add(this.EditBackground);
            this.groupBox1.Location = new System.Drawing.Point(8, 152);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(102, 201);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Control Editors";
            // 
            // EditSettingsButton
            // 
            this.EditSettingsButton.Location = new System.Drawing.Point(8, 145);
            this.EditSettingsButton.Name = "EditSettingsButton";
            this.EditSettingsButton.Size = new System.Drawing.Size(84, 23);
            this.EditSettingsButton.TabIndex = 13;
            this.EditSettingsButton.Text = "Settings...";
            this.EditSettingsButton.Click += new System.EventHandler(this.EditSettingsButton_Click);
            // 
            // EditBackground
            // 
            this.EditBackground.Location = new System.Drawing.Point(8, 120);
            this.EditBackground.Name = "EditBackground";
            this.EditBackground.Size = new System.Drawing.Size(84, 23);
            this.EditBackground.TabIndex = 12;
            this.EditBackground.Text = "Background...";
            this.EditBackground.Click += new System.EventHandler(this.EditBackground_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.Chart3DViewButton);
            this.groupBox2.Controls.Add(this.LightModelButton);
            this.groupBox2.Controls.Add(this.EditSeries);
            this.groupBox2.Controls.Add(this.EditAxes);
            this.groupBox2.Controls.Add(this.EditWalls);
            this.groupBox2.Location = new System.Drawing.Point(118, 152);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(102, 152);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Active Chart";
            // 
            // Chart3DViewButton
            // 
            this.Chart3DViewButton.Location = new System.Drawing.Point(10, 120);
            this.Chart3DViewButton.Name = "Chart3DViewButton";
            this.Chart3DViewButton.Size = new System.Drawing.Size(84, 23);
            this.Chart3DViewButton.TabIndex = 2;
            this.Chart3DViewButton.Text = "View...";
            this.Chart3DViewButton.Click += new System.EventHandler(this.Chart3DViewButton_Click);
            // 
            // LightModelButton
            // 
            this.LightModelButton.Location = new System.Drawing.Point(10, 95);
            this.LightModelButton.Name = "LightModelButton";
            this.LightModelButton.Size = new System.Drawing.Size(84, 23);
            this.LightModelButton.TabIndex = 1;
            this.LightModelButton.Text = "Light Model...";
            this.LightModelButton.Click += new System.EventHandler(this.LightModelButton_Click);
            // 
            // EditAxes
            // 
            this.EditAxes.Location = new System.Drawing.Point(10, 45);
            this.EditAxes.Name = "EditAxes";
            this.EditAxes.Size = new System.Drawing.Size(84, 23);
            this.EditAxes.TabIndex = 8;
            this.EditAxes.Text = "Axes...";
            this.EditAxes.Click += new System.EventHandler(this.EditAxes_Click);
            // 
            // EditWalls
            // 
            this.EditWalls.Location = new System.Drawing.Point(10, 70);
            this.EditWalls.Name = "EditWalls";
            this.EditWalls.Size = new System.Drawing.Size(84, 23);
            this.EditWalls.TabIndex = 0;
            this.EditWalls.Text = "Walls...";
            this.EditWalls.Click += new System.EventHandler(this.EditWalls_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.EditAxisLabels);
            this.groupBox3.Controls.Add(this.EditStripes);
            this.groupBox3.Controls.Add(this.EditConstLines);
            this.groupBox3.Location = new System.Drawing.Point(8, 361);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(102, 106);
            this.groupBox3.TabIndex = 9;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Axis Elements";
            // 
            // EditAxisLabels
            // 
            this.EditAxisLabels.Location = new System.Drawing.Point(8, 75);
            this.EditAxisLabels.Name = "EditAxisLabels";
            this.EditAxisLabels.Size = new System.Drawing.Size(84, 23);
            this.EditAxisLabels.TabIndex = 2;
            this.EditAxisLabels.Text = "Labels...";
            this.EditAxisLabels.Click += new System.EventHandler(this.EditAxisLabels_Click);
            // 
            // EditStripes
            // 
            this.EditStripes.Location = new System.Drawing.Point(8, 49);
            this.EditStripes.Name = "EditStripes";
            this.EditStripes.Size = new System.Drawing.Size(84, 23);
            this.EditStripes.TabIndex = 1;
            this.EditStripes.Text = "Stripes...";
            this.EditStripes.Click += new System.EventHandler(this.EditStripes_Click);
            // 
            // EditConstLines
            // 
            this.EditConstLines.Location = new System.Drawing.Point(8, 21);
            this.EditConstLines.Name = "EditConstLines";
            this.EditConstLines.Size = new System.Drawing.Size(84, 23);
            this.EditConstLines.TabIndex = 0;
            this.EditConstLines.Text = "Const Lines...";
            this.EditConstLines.Click += new System.EventHandler(this.EditConstLines_Click);
            // 
            // WizardButton
            // 
            this.WizardButton.BackColor = System.Drawing.Color.White;
            this.WizardButton.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.WizardButton.ForeColor = System.Drawing.Color.Navy;
            this.WizardButton.Image = ((System.Drawing.Image)(resources.GetObject("WizardButton.Image")));
            this.WizardButton.Location = new System.Drawing.Point(8, 8);
            this.WizardButton.Name = "WizardButton";
            this.WizardButton.Size = new System.Drawing.Size(102, 137);
            this.WizardButton.TabIndex = 10;
            this.WizardButton.Text = "Chart Wizard";
            this.WizardButton.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.WizardButton.Click += new System.EventHandler(this.WizardButton_Click);
            // 
            // ShowEditor
            // 
            this.ShowEditor.BackColor = System.Drawing.Color.White;
            this.ShowEditor.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.ShowEditor.ForeColor = System.Drawing.Color.Navy;
            this.ShowEditor.Image = ((System.Drawing.Image)(resources.GetObject("ShowEditor.Image")));
            this.ShowEditor.Location = new System.Drawing.Point(118, 8);
            this.ShowEditor.Name = "ShowEditor";
            this.ShowEditor.Size = new System.Drawing.Size(101, 137);
            this.ShowEditor.TabIndex = 11;
            this.ShowEditor.Text = "Chart Editor";
            this.ShowEditor.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ShowEditor.Click += new System.EventHandler(this.ShowEditor_Click);
            // 
            // VisualEditor
            // 
            this.Controls.Add(this.ShowEditor);
            this.Controls.Add(this.WizardButton);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Name = "VisualEditor";
            this.Size = new System.Drawing.Size(228, 475);
            this.Load += new System.EventHandler(this.VisualEditor_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		private void EditCharts_Click(object sender, System.EventArgs e)
		{
			// show editors for charts
			m_ChartControl.ShowChartsEditor();
		}

		private void EditLegends_Click(object sender, System.EventArgs e)
		{
			// show editors for legends
			m_ChartControl.ShowLegendsEditor();
		}

		private void EditWatermarks_Click(object sender, System.EventArgs e)
		{
			// show editor for watermarks
			m_ChartControl.ShowWatermarksEditor();
		}

		private void EditLabels_Click(object sender, System.EventArgs e)
		{
			// show editors for labels
			m_ChartControl.ShowLabelsEditor();
		}

		private void EditInteractivity_Click(object sender, System.EventArgs e)
		{
            m_ChartControl.ShowInteractivityOperationsEditor();
		}

		/// <summary>
		/// ActiveChart holds an index into Charts, with -1 meaning no chart is selected. For
		/// example, after Load sets 0 this returns Charts[0], and with -1 it returns null.
		/// </summary>
		private Xceed.Chart.Core.Chart GetActiveChart()
		{
			if (m_ChartControl.Charts.ActiveChart == -1)
				return null;

			return m_ChartControl.Charts[m_ChartControl.Charts.ActiveChart];
		}

		private void EditSeries_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for series
			if(objChart.ShowSeriesEditor())
			{
				// The editor's bool result gates the repaint, so a false return leaves the control
				// unrefreshed.
				m_ChartControl.Refresh();
			}
		}

		private void EditAxes_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for axes
			if( objChart.ShowAxesEditor() )
				m_ChartControl.Refresh();
		}

		private void EditWalls_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for walls
			if( objChart.ShowWallsEditor() )
				m_ChartControl.Refresh();
		}


		private void EditConstLines_Click(object sender, System.EventArgs e)
		{
			// This handler and the next two all act on the X axis only (StandardAxis.AxisX),
			// whatever other axes the chart has.
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for const lines
			if( objChart.Axis( Xceed.Chart.Core.StandardAxis.AxisX ).ShowAxisConstLinesEditor() )
				m_ChartControl.Refresh();
		}

		private void EditStripes_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for stripes
			if( objChart.Axis( Xceed.Chart.Core.StandardAxis.AxisX ).ShowAxisStripesEditor() )
				m_ChartControl.Refresh();
		}

		private void EditAxisLabels_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for axis labels
			if( objChart.Axis( Xceed.Chart.Core.StandardAxis.AxisX ).ShowAxisLabelsEditor() )
				m_ChartControl.Refresh();
		}

		private void WizardButton_Click(object sender, System.EventArgs e)
		{
			// The dialog result is ignored and no Refresh follows, unlike the other handlers.
			m_ChartControl.Wizard.ShowDialog();
		}

		private void ShowEditor_Click(object sender, System.EventArgs e)
		{
            m_ChartControl.ShowEditor();
		}

		private void VisualEditor_Load(object sender, System.EventArgs e)
		{
			// Selecting chart 0 on load gives the Active Chart and Axis Elements buttons a chart
			// for GetActiveChart to return.
			m_ChartControl.Charts.ActiveChart = 0;
		}

		private void LightModelButton_Click(object sender, System.EventArgs e)
		{
			// LightModel.ShowEditor's result is not checked, so the control refreshes after every
			// dialog.
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;
			
			// show editors for light model
			objChart.LightModel.ShowEditor();

			// refresh the control
			m_ChartControl.Refresh();
		}

		private void Chart3DViewButton_Click(object sender, System.EventArgs e)
		{
			Xceed.Chart.Core.Chart objChart = GetActiveChart();
			if (objChart == null)
				return;

			// show editors for 3d view
			objChart.View.ShowEditor();

			// refresh the control
			m_ChartControl.Refresh();
		}

		/// <summary>
		/// Background belongs to the control itself, so no active chart lookup is needed.
		/// </summary>
		private void EditBackground_Click(object sender, System.EventArgs e)
		{
			// show editors for background element of the control
			m_ChartControl.Background.ShowEditor();
			
			// refresh the control
			m_ChartControl.Refresh();
		}

		/// <summary>
		/// Refresh runs whatever ShowSettingsEditor returns.
		/// </summary>
		private void EditSettingsButton_Click(object sender, System.EventArgs e)
		{
			// show editor for the settings of the control
			m_ChartControl.ShowSettingsEditor();
			
			// refresh the control
			m_ChartControl.Refresh();
		}
	}
}
