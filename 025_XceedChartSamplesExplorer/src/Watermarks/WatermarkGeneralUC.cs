/*
 * A sample page that lets the user add image watermarks to a pie chart, pick one from a list and
 * edit its margins, alignment, transparency, stacking and size. The list box and the chart
 * control's Watermarks collection are kept in step index for index, so the selected list index
 * names the watermark being edited. UpdateControlsFromWatermark copies the selected watermark into
 * the controls, and UpdateWatermarkFromControls writes every control back and refreshes the chart.
 * A shared m_bUpdating flag stops one direction from setting off the other, and the alignment
 * combos are filled in Load, which must happen before any watermark's values are shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Xceed.Chart;
using Xceed.Chart.Core;
using Xceed.Chart.Standard;
using Xceed.Chart.GraphicsCore;

namespace Xceed.Chart.Samples.Explorer.Watermarks
{
	public class WatermarkGeneralUC : ExampleBaseUC
	{
		private System.Windows.Forms.HScrollBar HorizontalMarginScrollBar;
		private System.Windows.Forms.HScrollBar VerticalMarginScrollBar;
		private System.Windows.Forms.HScrollBar TransparencyScrollBar;
		private System.Windows.Forms.Label HorizontalMarginLabel;
		private System.Windows.Forms.Label VerticalMarginLabel;
		private System.Windows.Forms.Label HorizontalAlignLabel;
		private System.Windows.Forms.Label VerticalAlignLabel;
		private System.Windows.Forms.Label TransparencyLabel;
		private System.Windows.Forms.Button AddWarermarkButton;
		private System.Windows.Forms.Button DeleteWatermakButton;
		private System.Windows.Forms.ComboBox HorizontalAlignComboBox;
		private System.Windows.Forms.ComboBox VerticalAlignComboBox;
		private System.Windows.Forms.ListBox WatermarksListBox;
		private System.Windows.Forms.CheckBox AlwaysOnTopCheckBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox UseCustomDimensionsCheckBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.HScrollBar HeightScrollBar;
		private System.Windows.Forms.HScrollBar WidthScrollBar;
		private System.Windows.Forms.Button FillEffectButton;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button BorderButton;

		///<summary>
		///Required designer variable.
		///</summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Guard shared by the two sync methods; while true, either one returns at once, so change
		/// events raised by setting controls from code are not written back into the watermark.
		/// </summary>
		bool m_bUpdating;

		/// <summary>
		/// Returns the explanation text for this example; the doubled quotes are verbatim-string
		/// escapes for literal quote marks.
		/// </summary>
		internal override string GetDescription()
		{
			return @"Watermarks are images displayed by the control on top of or beneath the Z-order. The user can control the position of the watermark using the HorizontalMargin, VerticalMargin, HorizontalAlign, and VerticalAlign properties. The first two define the position of the watermark relative to the control dimensions, whereas the HorizontalAlign and VerticalAlign properties specify how the watermark will align to the defined margin. The Color property defines a color that can be merged with the watermark image. When you set an alpha value to this color you can achieve transparent watermarks. Use the ""Transparency"" scrollbar to control the transparency of the watermark. In this example the Color is set to White.
To add a new watermark click on the ""Add"" button and select an image file (bmp, jpg, png, gif or tga). This will add a new watermark to the chart. When you select the watermark from the list, you can modify the watermark properties using the controls on the right side of the form. To remove a watermark, simply select it from the list and press the ""Delete"" button.";
		}
		internal override void GetToolbarConfig(ToolbarConfig tbc)
		{
		}

		public WatermarkGeneralUC()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_bUpdating = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are disposed only on an explicit Dispose, not from a finalizer; the
			// base call runs in both cases.
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HorizontalMarginScrollBar = new System.Windows.Forms.HScrollBar();
			this.VerticalMarginScrollBar = new System.Windows.Forms.HScrollBar();
			this.HorizontalAlignComboBox = new System.Windows.Forms.ComboBox();
			this.VerticalAlignComboBox = new System.Windows.Forms.ComboBox();
			this.TransparencyScrollBar = new System.Windows.Forms.HScrollBar();
			this.WatermarksListBox = new System.Windows.Forms.ListBox();
			this.HorizontalMarginLabel = new System.Windows.Forms.Label();
			this.VerticalMarginLabel = new System.Windows.Forms.Label();
			this.HorizontalAlignLabel = new System.Windows.Forms.Label();
			this.VerticalAlignLabel = new System.Windows.Forms.Label();
			this.TransparencyLabel = new System.Windows.Forms.Label();
			this.AddWarermarkButton = new System.Windows.Forms.Button();
			this.DeleteWatermakButton = new System.Windows.Forms.Button();
			this.AlwaysOnTopCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.HeightScrollBar = new System.Windows.Forms.HScrollBar();
			this.WidthScrollBar = new System.Windows.Forms.HScrollBar();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.UseCustomDimensionsCheckBox = new System.Windows.Forms.CheckBox();
			this.FillEffectButton = new System.Windows.Forms.Button();
			this.BorderButton = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// HorizontalMarginScrollBar
			// 
			this.HorizontalMarginScrollBar.Location = new System.Drawing.Point(6, 41);
			this.HorizontalMarginScrollBar.Maximum = 109;
			this.HorizontalMarginScrollBar.Name = "HorizontalMarginScrollBar";
			this.HorizontalMarginScrollBar.Size = new System.Drawing.Size(161, 16);
			this.HorizontalMarginScrollBar.TabIndex = 0;
			this.HorizontalMarginScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HorizontalMarginScrollBar_Scroll);
			// 
			// VerticalMarginScrollBar
			// 
			this.VerticalMarginScrollBar.Location = new System.Drawing.Point(6, 81);
			this.VerticalMarginScrollBar.Maximum = 109;
			this.VerticalMarginScrollBar.Name = "VerticalMarginScrollBar";
			this.VerticalMarginScrollBar.Size = new System.Drawing.Size(161, 16);
			this.VerticalMarginScrollBar.TabIndex = 1;
			this.VerticalMarginScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.VerticalMarginScrollBar_Scroll);
			// 
			// HorizontalAlignComboBox
			// 
			this.HorizontalAlignComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.HorizontalAlignComboBox.Location = new System.Drawing.Point(6, 121);
			this.HorizontalAlignComboBox.Name = "HorizontalAlignComboBox";
			this.HorizontalAlignComboBox.Size = new System.Drawing.Size(161, 21);
			this.HorizontalAlignComboBox.TabIndex = 2;
			this.HorizontalAlignComboBox.SelectedIndexChanged += new System.EventHandler(this.HorizontalAlignComboBox_SelectedIndexChanged);
			// 
			// VerticalAlignComboBox
			// 
			this.VerticalAlignComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.VerticalAlignComboBox.Location = new System.Drawing.Point(6, 166);
			this.VerticalAlignComboBox.Name = "VerticalAlignComboBox";
			this.VerticalAlignComboBox.Size = new System.Drawing.Size(161, 21);
			this.VerticalAlignComboBox.TabIndex = 3;
			this.VerticalAlignComboBox.SelectedIndexChanged += new System.EventHandler(this.VerticalAlignComboBox_SelectedIndexChanged);
			// 
			// TransparencyScrollBar
			// 
			this.TransparencyScrollBar.Location = new System.Drawing.Point(8, 559);
			this.TransparencyScrollBar.Maximum = 109;
			this.TransparencyScrollBar.Name = "TransparencyScrollBar";
			this.TransparencyScrollBar.Size = new System.Drawing.Size(161, 16);
			this.TransparencyScrollBar.TabIndex = 4;
			this.TransparencyScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.TransparencyScrollBar_Scroll);
			// 
			// WatermarksListBox
			// 
			this.WatermarksListBox.Location = new System.Drawing.Point(6, 8);
			this.WatermarksListBox.Name = "WatermarksListBox";
			this.WatermarksListBox.Size = new System.Drawing.Size(175, 82);
			this.WatermarksListBox.TabIndex = 5;
			this.WatermarksListBox.SelectedIndexChanged += new System.EventHandler(this.WatermarksListBox_SelectedIndexChanged);
			// 
			// HorizontalMarginLabel
			// 
			this.HorizontalMarginLabel.Location = new System.Drawing.Point(6, 21);
			this.HorizontalMarginLabel.Name = "HorizontalMarginLabel";
			this.HorizontalMarginLabel.Size = new System.Drawing.Size(161, 16);
			this.HorizontalMarginLabel.TabIndex = 7;
			this.HorizontalMarginLabel.Text = @"Horizontal margin:";
			// 
			// VerticalMarginLabel
			// 
			this.VerticalMarginLabel.Location = new System.Drawing.Point(6, 61);
			this.VerticalMarginLabel.Name = "VerticalMarginLabel";
			this.VerticalMarginLabel.Size = new System.Drawing.Size(161, 16);
			this.VerticalMarginLabel.TabIndex = 8;
			this.VerticalMarginLabel.Text = @"Vertical margin:";
			// 
			// HorizontalAlignLabel
			// 
			this.HorizontalAlignLabel.Location = new System.Drawing.Point(6, 101);
			this.HorizontalAlignLabel.Name = "HorizontalAlignLabel";
			this.HorizontalAlignLabel.Size = new System.Drawing.Size(161, 16);
			this.HorizontalAlignLabel.TabIndex = 9;
			this.HorizontalAlignLabel.Text = @"Horizontal align:";
			// 
			// VerticalAlignLabel
			// 
			this.VerticalAlignLabel.Location = new System.Drawing.Point(6, 146);
			this.VerticalAlignLabel.Name = "VerticalAlignLabel";
			this.VerticalAlignLabel.Size = new System.Drawing.Size(161, 16);
			this.VerticalAlignLabel.TabIndex = 10;
			this.VerticalAlignLabel.Text = @"Vertical align:";
			// 
			// TransparencyLabel
			// 
			this.TransparencyLabel.Location = new System.Drawing.Point(8, 502);
			this.TransparencyLabel.Name = "TransparencyLabel";
			this.TransparencyLabel.Size = new System.Drawing.Size(161, 16);
			this.TransparencyLabel.TabIndex = 11;
			this.TransparencyLabel.Text = @"Transparency:";
			// 
			// AddWarermarkButton
			// 
			this.AddWarermarkButton.Location = new System.Drawing.Point(6, 98);
			this.AddWarermarkButton.Name = "AddWarermarkButton";
			this.AddWarermarkButton.Size = new System.Drawing.Size(81, 23);
			this.AddWarermarkButton.TabIndex = 12;
			this.AddWarermarkButton.Text = @"Add";
			this.AddWarermarkButton.Click += new System.EventHandler(this.AddWarermarkButton_Click);
			// 
			// DeleteWatermakButton
			// 
			this.DeleteWatermakButton.Location = new System.Drawing.Point(100, 98);
			this.DeleteWatermakButton.Name = "DeleteWatermakButton";
			this.DeleteWatermakButton.Size = new System.Drawing.Size(81, 23);
			this.DeleteWatermakButton.TabIndex = 13;
			this.DeleteWatermakButton.Text = @"Delete";
			this.DeleteWatermakButton.Click += new System.EventHandler(this.DeleteWatermakButton_Click);
			// 
			// AlwaysOnTopCheckBox
			// 
			this.AlwaysOnTopCheckBox.Location = new System.Drawing.Point(8, 587);
			this.AlwaysOnTopCheckBox.Name = "AlwaysOnTopCheckBox";
			this.AlwaysOnTopCheckBox.Size = new System.Drawing.Size(161, 16);
			this.AlwaysOnTopCheckBox.TabIndex = 14;
			this.AlwaysOnTopCheckBox.Text = @"Always on top";
			this.AlwaysOnTopCheckBox.CheckedChanged += new System.EventHandler(this.AlwaysOnTopCheckBox_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.VerticalAlignComboBox);
			this.groupBox1.Controls.Add(this.HorizontalMarginLabel);
			this.groupBox1.Controls.Add(this.VerticalMarginLabel);
			this.groupBox1.Controls.Add(this.HorizontalAlignLabel);
			this.groupBox1.Controls.Add(this.VerticalAlignLabel);
			this.groupBox1.Controls.Add(this.HorizontalMarginScrollBar);
			this.groupBox1.Controls.Add(this.VerticalMarginScrollBar);
			this.groupBox1.Controls.Add(this.HorizontalAlignComboBox);
			this.groupBox1.Location = new System.Drawing.Point(6, 191);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(175, 195);
			this.groupBox1.TabIndex = 15;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = @"Margins and Alignment";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.HeightScrollBar);
			this.groupBox2.Controls.Add(this.WidthScrollBar);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.UseCustomDimensionsCheckBox);
			this.groupBox2.Location = new System.Drawing.Point(6, 391);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(175, 137);
			this.groupBox2.TabIndex = 16;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = @"Dimensioins";
			// 
			// HeightScrollBar
			// 
			this.HeightScrollBar.Location = new System.Drawing.Point(6, 109);
			this.HeightScrollBar.Maximum = 109;
			this.HeightScrollBar.Name = "HeightScrollBar";
			this.HeightScrollBar.Size = new System.Drawing.Size(161, 16);
			this.HeightScrollBar.TabIndex = 4;
			this.HeightScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HeightScrollBar_Scroll);
			// 
			// WidthScrollBar
			// 
			this.WidthScrollBar.Location = new System.Drawing.Point(6, 69);
			this.WidthScrollBar.Maximum = 109;
			this.WidthScrollBar.Name = "WidthScrollBar";
			this.WidthScrollBar.Size = new System.Drawing.Size(161, 16);
			this.WidthScrollBar.TabIndex = 3;
			this.WidthScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.WidthScrollBar_Scroll);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(6, 90);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(161, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = @"Height:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(6, 49);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(161, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = @"Width:";
			// 
			// UseCustomDimensionsCheckBox
			// 
			this.UseCustomDimensionsCheckBox.Location = new System.Drawing.Point(6, 20);
			this.UseCustomDimensionsCheckBox.Name = "UseCustomDimensionsCheckBox";
			this.UseCustomDimensionsCheckBox.Size = new System.Drawing.Size(161, 24);
			this.UseCustomDimensionsCheckBox.TabIndex = 0;
			this.UseCustomDimensionsCheckBox.Text = @"Use custom dimensions";
			this.UseCustomDimensionsCheckBox.CheckedChanged += new System.EventHandler(this.UseCustomDimensionsCheckBox_CheckedChanged);
			// 
			// FillEffectButton
			// 
			this.FillEffectButton.Location = new System.Drawing.Point(6, 129);
			this.FillEffectButton.Name = "FillEffectButton";
			this.FillEffectButton.Size = new System.Drawing.Size(175, 23);
			this.FillEffectButton.TabIndex = 17;
			this.FillEffectButton.Text = @"Fill Effect...";
			this.FillEffectButton.Click += new System.EventHandler(this.FillEffectButton_Click);
			// 
			// BorderButton
			// 
			this.BorderButton.Location = new System.Drawing.Point(6, 158);
			this.BorderButton.Name = "BorderButton";
			this.BorderButton.Size = new System.Drawing.Size(175, 23);
			this.BorderButton.TabIndex = 18;
			this.BorderButton.Text = @"Border...";
			this.BorderButton.Click += new System.EventHandler(this.BorderButton_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(10, 537);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(161, 16);
			this.label3.TabIndex = 19;
			this.label3.Text = @"Transparency:";
			// 
			// WatermarkGeneralUC
			// 
			this.Controls.Add(this.label3);
			this.Controls.Add(this.BorderButton);
			this.Controls.Add(this.FillEffectButton);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.AlwaysOnTopCheckBox);
			this.Controls.Add(this.DeleteWatermakButton);
			this.Controls.Add(this.AddWarermarkButton);
			this.Controls.Add(this.TransparencyLabel);
			this.Controls.Add(this.WatermarksListBox);
			this.Controls.Add(this.TransparencyScrollBar);
			this.Name = "WatermarkGeneralUC";
			this.Size = new System.Drawing.Size(187, 625);
			this.Load += new System.EventHandler(this.WatermarkGeneralUC_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Switches the per-watermark editors together; the list, Add, Delete and Always on top are
		/// left as they are, so Always on top stays usable with nothing selected, where its change
		/// is ignored because no watermark is current.
		/// </summary>
		void EnableControls( bool bEnable )
		{
			this.FillEffectButton.Enabled = bEnable;
			this.BorderButton.Enabled = bEnable;
			this.HorizontalMarginScrollBar.Enabled = bEnable;
			this.VerticalMarginScrollBar.Enabled = bEnable;
			this.HorizontalAlignComboBox.Enabled = bEnable;
			this.VerticalAlignComboBox.Enabled = bEnable;
			this.TransparencyScrollBar.Enabled = bEnable;
			this.UseCustomDimensionsCheckBox.Enabled = bEnable;
			this.WidthScrollBar.Enabled = bEnable;
			this.HeightScrollBar.Enabled = bEnable;
		}

		/// <summary>
		/// Loads the selected watermark into the editors, or disables them when the list has no
		/// selection (index -1). Setting a Value, SelectedIndex or Checked here can raise change
		/// events; the flag makes the resulting write-back calls return without storing half-loaded
		/// values.
		/// </summary>
		void UpdateControlsFromWatermark()
		{
			int index = this.WatermarksListBox.SelectedIndex;
			if ( m_bUpdating )
				return;
			m_bUpdating = true;
			if ( index == -1 )
				EnableControls( false );
			else
			{
				EnableControls( true );
				Watermark wm = m_ChartControl.Watermarks[index];

				// Precondition: each truncated watermark value must lie within the scroll bar's
				// Minimum to Maximum range, or the Value setter throws.
				this.HorizontalMarginScrollBar.Value = (int) wm.HorizontalMargin;
				this.VerticalMarginScrollBar.Value = (int) wm.VerticalMargin;
				// Combo positions are cast straight to enum values, so the item order added in
				// Load must match the numeric order of HorzAlign and VertAlign.
				this.HorizontalAlignComboBox.SelectedIndex = (int) wm.HorzAlign;
				this.VerticalAlignComboBox.SelectedIndex = (int) wm.VertAlign;

                // Converts the fill colour's alpha (255 is opaque) into a 0 to 100 transparency
                // percentage: alpha 255 gives 0, and alpha 128 gives 127 * 100 / 255 = 49.8,
                // truncated to 49.
                this.TransparencyScrollBar.Value = (int)((255 - wm.FillEffect.Color.A) * 100 / 255.0f);
 
				this.AlwaysOnTopCheckBox.Checked = wm.AlwaysOnTop;
				this.UseCustomDimensionsCheckBox.Checked = wm.UseCustomSize;
				this.WidthScrollBar.Value = (int) wm.CustomSize.Width;
				this.HeightScrollBar.Value = (int) wm.CustomSize.Height;
			}
			m_bUpdating = false;
		}

		/// <summary>
		/// Returns the watermark at the list's selected index, or null with no selection; callers
		/// treat null as nothing to edit.
		/// </summary>
		Watermark GetCurrentWatermark()
		{
			int index = this.WatermarksListBox.SelectedIndex;
			if ( index == -1 )
				return null;
			return m_ChartControl.Watermarks[index];

		}

		/// <summary>
		/// Writes every editor value into the current watermark and redraws the chart; it does
		/// nothing without a selection or while controls are being loaded. Each editor handler
		/// calls it, so any single change rewrites all properties.
		/// </summary>
		void UpdateWatermarkFromControls()
		{
			if ( m_bUpdating )
				return;
			m_bUpdating = true;
			Watermark wm = GetCurrentWatermark();
			if ( wm != null )
			{
				EnableControls( true );

				wm.HorizontalMargin = this.HorizontalMarginScrollBar.Value;
				wm.VerticalMargin = this.VerticalMarginScrollBar.Value;
				wm.HorzAlign = (HorzAlign) this.HorizontalAlignComboBox.SelectedIndex;
				wm.VertAlign = (VertAlign) this.VerticalAlignComboBox.SelectedIndex;
				// The scroll bar value is passed directly as a percentage, the reverse of the
				// alpha-to-percent conversion used when loading.
				wm.FillEffect.SetTransparencyPercent( (float)this.TransparencyScrollBar.Value  );
				wm.AlwaysOnTop = this.AlwaysOnTopCheckBox.Checked;
				wm.UseCustomSize = this.UseCustomDimensionsCheckBox.Checked;
				wm.CustomSize = new SizeF( this.WidthScrollBar.Value, this.HeightScrollBar.Value );
				m_ChartControl.Refresh();
			}
			m_bUpdating = false;   
		}

		private void HorizontalMarginScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		private void VerticalMarginScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		/// <summary>
		/// Builds the demo: a footer title, the alignment choices, a pie series with five labelled
		/// slices in the first chart, lighting, projection and a gradient background. It needs at
		/// least one chart in the control, and the editors start disabled because the list is
		/// empty.
		/// </summary>
		private void WatermarkGeneralUC_Load(object sender, System.EventArgs e)
		{
			ChartLabel title = m_ChartControl.Labels.AddFooter( @"Watermarks General" );
			title.TextProps.Backplane.Visible = false;
			title.TextProps.Shadow.Type = ShadowType.Solid;
			title.TextProps.HorzAlign = HorzAlign.Center;
			title.TextProps.VertAlign = VertAlign.Center;
			title.HorizontalMargin = (float) 2;
			title.VerticalMargin = (float) 2;

			// This item order sets the index-to-enum mapping used by both sync methods.
			this.HorizontalAlignComboBox.Items.Add( @"Center" );
			this.HorizontalAlignComboBox.Items.Add( @"Left" );
			this.HorizontalAlignComboBox.Items.Add( @"Right" );

			this.VerticalAlignComboBox.Items.Add( @"Center" );
			this.VerticalAlignComboBox.Items.Add( @"Top" );
			this.VerticalAlignComboBox.Items.Add( @"Bottom" );

			Xceed.Chart.Core.Chart chart = m_ChartControl.Charts[0];

			PieSeries pieSeries = (PieSeries)chart.Series.Add( SeriesType.Pie );
			pieSeries.Add( (double)0, @"Toyota" );
			pieSeries.Add( (double)0, @"Peugeot" );
			pieSeries.Add( (double)0, @"Volkswagen" );
			pieSeries.Add( (double)0, @"Crysler" );
			pieSeries.Add( (double)0, @"Ford" );
			pieSeries.Values.FillRandom(5);

			pieSeries.PieStyle = PieStyle.Separated;
			pieSeries.LabelMode = PieLabelMode.PieValue;
			pieSeries.Appearance.FillMode = AppearanceFillMode.PerSeries;	
			pieSeries.Legend.Mode = SeriesLegendMode.SeriesNameAndValues;

			chart.LightModel.EnableLighting = true;
			chart.LightModel.SetPredefinedScheme( LightScheme.MetalYellow );
			chart.View.SetPredefinedProjection( PredefinedProjection.IsometricRight );

			m_ChartControl.Background.FillEffect.SetGradient( GradientStyle.Horizontal, GradientVariant.LeftToRight, Color.White, Color.Gray );

			pieSeries.DataLabels.Format = @"<value> <label>";

			EnableControls( false );
		}

		private void HorizontalAlignComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		private void VerticalAlignComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		/// <summary>
		/// Asks for an image file; on cancel the dialog is disposed and nothing is added. Otherwise
		/// the new watermark is appended to the chart and its path to the list at the same index,
		/// and selecting that last item loads its default settings into the editors.
		/// </summary>
		private void AddWarermarkButton_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "*.BMP;*.PNG;*.JPG;*.GIF; *.TGA|*.BMP;*.PNG;*.JPG;*.GIF;*.TGA|All files (*.*)|*.*";
			if ( dlg.ShowDialog() != DialogResult.OK )
			{
				dlg.Dispose();
				return;
			}

			// The watermark must be in the chart collection before the list selection changes,
			// because the selection handler looks it up by index.
			Watermark wm = new Watermark();
			wm.FillEffect.SetImage( dlg.FileName );
            m_ChartControl.Watermarks.Add( wm );
			this.WatermarksListBox.Items.Add( dlg.FileName );
			dlg.Dispose();
			this.WatermarksListBox.SelectedIndex = this.WatermarksListBox.Items.Count-1;
			UpdateControlsFromWatermark();
			m_ChartControl.Refresh();
		}

		/// <summary>
		/// Removes the selected watermark from both collections at the same index to keep them
		/// aligned. With three items, deleting index 2 selects index 1, deleting index 0 selects
		/// the new first item, and deleting the only item leaves an empty list with editors
		/// disabled.
		/// </summary>
		private void DeleteWatermakButton_Click(object sender, System.EventArgs e)
		{
			int index = this.WatermarksListBox.SelectedIndex;
			if ( index == -1 )
				return;
			m_ChartControl.Watermarks.RemoveAt( index );
			this.WatermarksListBox.Items.RemoveAt( index );
			// Selects the previous item while items remain; when it falls below zero the first
			// item is chosen.
			index--;
			if ( index < 0 )
				index = 0;
			if ( this.WatermarksListBox.Items.Count != 0 )
			{
				this.WatermarksListBox.SelectedIndex = index;
			}
			else
				EnableControls( false );
			
			m_ChartControl.Refresh();
		}

		private void WatermarksListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateControlsFromWatermark();
		}

		private void AlwaysOnTopCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		private void TransparencyScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		/// <summary>
		/// The two enable lines run even when the guard skips the write-back, so the size scroll
		/// bars follow the checkbox whenever it changes, and they override the blanket enabling
		/// done in UpdateWatermarkFromControls.
		/// </summary>
		private void UseCustomDimensionsCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateWatermarkFromControls();
			this.WidthScrollBar.Enabled = UseCustomDimensionsCheckBox.Checked;
			this.HeightScrollBar.Enabled = UseCustomDimensionsCheckBox.Checked;
		}

		private void WidthScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		private void HeightScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			UpdateWatermarkFromControls();
		}

		/// <summary>
		/// Opens the fill editor for the selected watermark and redraws only when ShowEditor
		/// returns true; with nothing selected the click does nothing.
		/// </summary>
		private void FillEffectButton_Click(object sender, System.EventArgs e)
		{
			Watermark wm = GetCurrentWatermark();
			if ( wm == null )
				return;
			if ( wm.FillEffect.ShowEditor() )
				m_ChartControl.Refresh();
		}

		/// <summary>
		/// Same pattern for the border of the watermark's frame.
		/// </summary>
		private void BorderButton_Click(object sender, System.EventArgs e)
		{
			Watermark wm = GetCurrentWatermark();
			if ( wm == null )
				return;
			if ( wm.StandardFrame.Border.ShowEditor() )
				m_ChartControl.Refresh();		
		}
	}
}
