// Stand-in for the maker's chart renderer, part Xceed.Chart.Core (charts, series, axes): keeps the values
// callers set; draws nothing and has no editors (Show*Editor return false). Only the members the samples call.
using System;
using System.Collections.Generic;
using System.Drawing;
using Xceed.Chart.GraphicsCore;
using Xceed.Chart.Standard;
using Xceed.Chart.Utilities;

namespace Xceed.Chart.Core
{
	public enum StandardAxis { PrimaryY = 0, PrimaryX = 1, SecondaryY = 2, SecondaryX = 3, Depth = 4, PolarValue = PrimaryY, ValueAxis = PrimaryY, AxisY = PrimaryY, AxisX = PrimaryX }
	public enum SeriesType { Bar, Line, Area, Pie, Point, Polar }
	public enum PointStyle { Bar, Cylinder, Cone, InvertedCone, Pyramid, InvertedPyramid, Sphere, Ellipse, Cross, DiagonalCross, Star }
	public enum PolarStyle { Line, Area }
	public enum DataLabelsMode { None, Hidden, Values, AroundExtremities, Every }
	public enum SeriesLegendMode { None, SeriesName, DataPoints, SeriesNameAndValues }
	public enum AppearanceFillMode { Series, DataPoints, Predefined, PerSeries }
	public enum AppearanceLineMode { Series, DataPoints, Predefined }
	public enum PieStyle { Flat, Separated, Torus }
	public enum PieLabelMode { Center, PieValue, Rim, Spider }
	public enum PredefinedProjection { Orthogonal, IsometricR3, IsometricRight, IsometricLeft, ChartsProjection, Perspective }
	public enum LightScheme { Default, MetalYellow, ShinyTopLeft, SoftTopLeft }
	public enum MarginMode { Fit, Stretch, Absolute }
	public enum ChartWallType { Back, Bottom, Left, Right, Front, Top }

	public class Chart
	{
		readonly Dictionary<StandardAxis, Axis> m_Axes = new Dictionary<StandardAxis, Axis>();

		public SeriesCollection Series = new SeriesCollection();
		public ChartView View = new ChartView();
		public LightModel LightModel = new LightModel();
		public float Depth = 50;
		public float Width = 50;
		public float Height = 50;
		public MarginMode MarginMode = MarginMode.Fit;
		public RectangleF Margins = new RectangleF(10, 10, 80, 80);

		/// <summary>The chart's standard axis, made on first use; the value axis is the polar value axis.</summary>
		public Axis Axis(StandardAxis axis)
		{
			Axis a;
			if (!m_Axes.TryGetValue(axis, out a))
			{
				a = axis == StandardAxis.PolarValue ? new PolarAxis() : new Axis();
				m_Axes[axis] = a;
			}
			return a;
		}

		public bool ShowSeriesEditor() { return false; }
		public bool ShowAxesEditor() { return false; }
		public bool ShowWallsEditor() { return false; }
	}

	public class ChartView
	{
		public PredefinedProjection Projection = PredefinedProjection.Orthogonal;
		public void SetPredefinedProjection(PredefinedProjection projection) { Projection = projection; }
		public bool ShowEditor() { return false; }
	}

	public class LightModel
	{
		public bool EnableLighting;
		public LightScheme Scheme = LightScheme.Default;
		public void SetPredefinedScheme(LightScheme scheme) { Scheme = scheme; }
		public bool ShowEditor() { return false; }
	}

	public class SeriesCollection : List<Series>
	{
		/// <summary>Adds a new series of the given type and returns it.</summary>
		public Series Add(SeriesType type)
		{
			Series s;
			switch (type)
			{
				case SeriesType.Bar: s = new BarSeries(); break;
				case SeriesType.Area: s = new AreaSeries(); break;
				case SeriesType.Pie: s = new PieSeries(); break;
				case SeriesType.Polar: s = new PolarSeries(); break;
				default: s = new Series(); break;
			}
			Add(s);
			return s;
		}
	}

	public class DataSeries : List<double>
	{
		public ValueFormatting ValueFormatting = new ValueFormatting();

		/// <summary>Replaces the values with count random values in 0..100.</summary>
		public void FillRandom(int count) { FillRandomRange(count, 0, 100); }

		/// <summary>Replaces the values with count random values in min..max.</summary>
		public void FillRandomRange(int count, double min, double max)
		{
			Clear();
			for (int i = 0; i < count; i++)
				Add(RandomGenerator.NextDouble(min, max));
		}
	}

	public class DataLabels
	{
		public DataLabelsMode Mode = DataLabelsMode.Every;
		public string Format = "<value>";
	}

	public class SeriesLegend
	{
		public SeriesLegendMode Mode = SeriesLegendMode.SeriesName;
	}

	public class SeriesAppearance
	{
		public AppearanceFillMode FillMode = AppearanceFillMode.Series;
		public AppearanceLineMode LineMode = AppearanceLineMode.Series;
		public FillEffect DefaultFillEffect = new FillEffect();
		public LineProperties DefaultLineProps = new LineProperties();
	}

	public class Series
	{
		public string Name = "";
		public DataSeries Values = new DataSeries();
		public List<string> Labels = new List<string>();
		public List<FillEffect> FillEffects = new List<FillEffect>();
		public List<LineProperties> LineProps = new List<LineProperties>();
		public bool InflateMargins;
		public DataLabels DataLabels = new DataLabels();
		public SeriesLegend Legend = new SeriesLegend();
		public SeriesAppearance Appearance = new SeriesAppearance();
	}

	public class BarSeries : Series
	{
		public FillEffect BarFillEffect = new FillEffect();
		public LineProperties BarBorder = new LineProperties();

		/// <summary>Adds a data point with its label, fill effect and border.</summary>
		public void Add(double value, string label, FillEffect fillEffect, LineProperties border)
		{
			Values.Add(value);
			Labels.Add(label);
			FillEffects.Add(fillEffect);
			LineProps.Add(border);
		}
	}

	public class AreaSeries : Series
	{
		public FillEffect AreaFillEffect = new FillEffect();
	}

	public class PieSeries : Series
	{
		public PieStyle PieStyle = PieStyle.Flat;
		public PieLabelMode LabelMode = PieLabelMode.Rim;

		public void Add(double value, string label)
		{
			Values.Add(value);
			Labels.Add(label);
		}
	}

	public class Markers
	{
		public bool Visible;
		public PointStyle Style = PointStyle.Bar;
		public bool AutoDepth = true;
		public float Width = 2.5f;
		public float Height = 2.5f;
		public float Depth = 2.5f;
		public FillEffect FillEffect = new FillEffect();
		public LineProperties Border = new LineProperties();
	}

	public class PolarSeries : Series
	{
		public bool CloseContour;
		public PolarStyle Style = PolarStyle.Line;
		public Markers Markers = new Markers();
		public LineProperties PolarBorder = new LineProperties();
		public FillEffect PolarFillEffect = new FillEffect();
		public DataSeries Angles = new DataSeries();

		/// <summary>Adds a data point at the given angle (degrees).</summary>
		public void AddPolar(double value, double angle)
		{
			Values.Add(value);
			Angles.Add(angle);
		}
	}

	public class AxisScaleDimension
	{
		public bool DisplayDataPointsBetweenTicks = true;
		public bool AutoLabels = true;
		public int NumberOfDataPointsBetweenTicks = 1;
		public int NumberOfDataPointsBetweenLabels = 1;
		public int MinorTickCount;
	}

	public class AxisScaleNumeric
	{
		public bool RoundToTickMax;
		public bool RoundToTickMin;
		public int MaxTickCount = 10;
	}

	public class AxisRuler
	{
		public bool Inverted;
	}

	public class AxisConstLine
	{
		public double Value;
		public LineProperties LineProperties = new LineProperties();
	}

	public class AxisConstLineCollection : List<AxisConstLine>
	{
		public AxisConstLine Add()
		{
			AxisConstLine line = new AxisConstLine();
			Add(line);
			return line;
		}
	}

	public class Axis
	{
		readonly HashSet<ChartWallType> m_MajorShowAtWalls = new HashSet<ChartWallType>();

		public List<string> Labels = new List<string>();
		public AxisScaleDimension DimensionScale = new AxisScaleDimension();
		public AxisScaleNumeric NumericScale = new AxisScaleNumeric();
		public AxisRuler Ruler = new AxisRuler();
		public bool Visible = true;
		public LineProperties InnerTickLine = new LineProperties();
		public LineProperties MajorGridLine = new LineProperties();
		public AxisConstLineCollection ConstLines = new AxisConstLineCollection();

		public void SetMajorShowAtWall(ChartWallType wall, bool show)
		{
			if (show)
				m_MajorShowAtWalls.Add(wall);
			else
				m_MajorShowAtWalls.Remove(wall);
		}

		public bool GetMajorShowAtWall(ChartWallType wall) { return m_MajorShowAtWalls.Contains(wall); }

		public bool ShowAxisConstLinesEditor() { return false; }
		public bool ShowAxisStripesEditor() { return false; }
		public bool ShowAxisLabelsEditor() { return false; }
	}

	public class PolarAxis : Axis
	{
		public double AngleStep = 15;
		public double BeginAngle;
		public string AngleLabelsFormat = "<degree>";
		public ValueFormatting AngleLabelsValueFormatting = new ValueFormatting();
	}

	/// <summary>Image shown over (or under) the chart; margins and custom size are in percent of the control.</summary>
	public class Watermark
	{
		public float HorizontalMargin = 50;
		public float VerticalMargin = 50;
		public HorzAlign HorzAlign = HorzAlign.Center;
		public VertAlign VertAlign = VertAlign.Center;
		public FillEffect FillEffect = new FillEffect();
		public bool AlwaysOnTop;
		public bool UseCustomSize;
		public SizeF CustomSize = new SizeF(50, 50);
		public StandardFrame StandardFrame = new StandardFrame();
	}

	public class InteractivityOperation { }

	public class TrackballDragOperation : InteractivityOperation { }
}
