// Stand-in for the maker's chart renderer, part Xceed.Chart.UIControls (the data grid bound to a chart):
// a UserControl holding a DataGrid that lists the first chart's data points.
using System;
using System.Data;
using System.Windows.Forms;
using Xceed.Chart.Core;

namespace Xceed.Chart.UIControls
{
	[Flags]
	public enum ChartGridButtonsMask { None = 0, Apply = 1, Cancel = 2, Add = 4, Remove = 8 }

	[Flags]
	public enum DataSeriesMask { None = 0, Values = 1, Labels = 2, FillEffects = 4, LineProps = 8, ToolTip = 16 }

	public class DataSeriesGrid : DataGrid
	{
		public DataSeriesMask IncludedSeries = DataSeriesMask.Values | DataSeriesMask.Labels;
		public DataSeriesMask ExcludedSeries = DataSeriesMask.None;
	}

	public class ChartGridControl : UserControl
	{
		public bool BindToChart;
		public ChartControl ChartControl;
		public ChartGridButtonsMask ChartGridButtonsMask = ChartGridButtonsMask.Apply;
		public bool ToolbarVisible = true;
		public DataSeriesGrid DataSeriesGrid = new DataSeriesGrid { Dock = DockStyle.Fill };

		public ChartGridControl()
		{
			Controls.Add(DataSeriesGrid);
		}

		bool Shows(DataSeriesMask part)
		{
			return (DataSeriesGrid.IncludedSeries & part) != 0 && (DataSeriesGrid.ExcludedSeries & part) == 0;
		}

		/// <summary>Fills the grid with one row per data point of the active chart's first series.</summary>
		public void UpdateFromChart()
		{
			DataTable table = new DataTable("DataPoints");
			if (ChartControl != null && ChartControl.Charts.Count > 0 && ChartControl.Charts[ChartControl.Charts.ActiveChart].Series.Count > 0)
			{
				Series series = ChartControl.Charts[ChartControl.Charts.ActiveChart].Series[0];
				if (Shows(DataSeriesMask.Values)) table.Columns.Add("Value", typeof(double));
				if (Shows(DataSeriesMask.Labels)) table.Columns.Add("Label", typeof(string));
				if (Shows(DataSeriesMask.FillEffects)) table.Columns.Add("Fill Effect", typeof(string));
				if (Shows(DataSeriesMask.LineProps)) table.Columns.Add("Border", typeof(string));
				for (int i = 0; i < series.Values.Count; i++)
				{
					DataRow row = table.NewRow();
					if (Shows(DataSeriesMask.Values)) row["Value"] = series.Values[i];
					if (Shows(DataSeriesMask.Labels)) row["Label"] = i < series.Labels.Count ? series.Labels[i] : "";
					if (Shows(DataSeriesMask.FillEffects)) row["Fill Effect"] = i < series.FillEffects.Count ? series.FillEffects[i].Color.Name : "";
					if (Shows(DataSeriesMask.LineProps)) row["Border"] = i < series.LineProps.Count ? series.LineProps[i].Color.Name : "";
					table.Rows.Add(row);
				}
			}
			DataSeriesGrid.DataSource = table;
		}
	}
}
