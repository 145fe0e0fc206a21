// Stand-in for the maker's chart renderer, part Xceed.Chart (the chart control): a plain UserControl that
// keeps the charts, labels and settings callers set; it draws nothing and has no editors or wizard.
using System.Collections.Generic;
using System.Windows.Forms;
using Xceed.Chart.Core;
using Xceed.Chart.GraphicsCore;
using Xceed.Chart.Standard;

namespace Xceed.Chart
{
	public class ChartControl : UserControl
	{
		public ChartCollection Charts = new ChartCollection();
		public ChartLabelCollection Labels = new ChartLabelCollection();
		public List<Watermark> Watermarks = new List<Watermark>();
		public ChartBackground Background = new ChartBackground();
		public ChartSettings Settings = new ChartSettings();
		public List<InteractivityOperation> InteractivityOperations = new List<InteractivityOperation>();
		public ChartWizard Wizard = new ChartWizard();

		public ChartControl()
		{
			Charts.Add(new Core.Chart());
		}

		public bool ShowEditor() { return false; }
		public bool ShowChartsEditor() { return false; }
		public bool ShowLegendsEditor() { return false; }
		public bool ShowWatermarksEditor() { return false; }
		public bool ShowLabelsEditor() { return false; }
		public bool ShowInteractivityOperationsEditor() { return false; }
		public bool ShowSettingsEditor() { return false; }
	}

	public class ChartCollection : List<Core.Chart>
	{
		public int ActiveChart = 0;
	}

	public class ChartLabel
	{
		public string Text;
		public TextProps TextProps = new TextProps();
		public float HorizontalMargin;
		public float VerticalMargin;
	}

	public class ChartLabelCollection : List<ChartLabel>
	{
		/// <summary>Adds a label at the top centre of the control.</summary>
		public ChartLabel AddHeader(string text)
		{
			ChartLabel label = new ChartLabel { Text = text, HorizontalMargin = 50, VerticalMargin = 3 };
			label.TextProps.VertAlign = VertAlign.Top;
			Add(label);
			return label;
		}

		/// <summary>Adds a label at the bottom centre of the control.</summary>
		public ChartLabel AddFooter(string text)
		{
			ChartLabel label = new ChartLabel { Text = text, HorizontalMargin = 50, VerticalMargin = 97 };
			label.TextProps.VertAlign = VertAlign.Bottom;
			Add(label);
			return label;
		}
	}

	public class ChartBackground
	{
		public FillEffect FillEffect = new FillEffect();
		public bool ShowEditor() { return false; }
	}

	public class ChartSettings
	{
		public RenderDevice RenderDevice = RenderDevice.GDIPlus;
	}

	public class ChartWizard
	{
		public DialogResult ShowDialog() { return DialogResult.Cancel; }
	}
}
