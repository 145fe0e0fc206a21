// Stand-in for the maker's chart renderer, part Xceed.Chart.Standard (fill effects, line properties, text
// properties): keeps the values callers set; draws nothing and has no editors. Only the members the samples call.
using System;
using System.Drawing;
using Xceed.Chart.GraphicsCore;

namespace Xceed.Chart.Standard
{
	public enum HorzAlign { Center, Left, Right }
	public enum VertAlign { Center, Top, Bottom }
	public enum BackplaneStyle { Rectangle, Circle, Ellipse, SmoothEdge, CutEdge }
	public enum ValueFormat { Default, General, Number, Currency, Percentage, Scientific, Free }

	public class FillEffect
	{
		public Color Color = Color.White;
		public Color BeginColor;
		public Color EndColor;
		public GradientStyle GradientStyle;
		public GradientVariant GradientVariant;
		public string ImageFileName;

		public FillEffect() { }
		public FillEffect(Color color) { Color = color; }

		public void SetSolidColor(Color color) { Color = color; }

		public void SetGradient(GradientStyle style, GradientVariant variant, Color begin, Color end)
		{
			GradientStyle = style;
			GradientVariant = variant;
			BeginColor = begin;
			EndColor = end;
			Color = begin;
		}

		public void SetImage(string fileName) { ImageFileName = fileName; }

		/// <summary>0 = opaque, 100 = fully transparent; kept in the alpha of Color.</summary>
		public void SetTransparencyPercent(float percent)
		{
			float p = Math.Max(0f, Math.Min(100f, percent));
			Color = Color.FromArgb((int)Math.Round(255 - p * 255 / 100f), Color);
		}

		public bool ShowEditor() { return false; }
	}

	public class LineProperties
	{
		public float Width = 1;
		public Color Color = Color.Black;
		public LinePattern Pattern = LinePattern.Solid;
		public int CustomPattern = 0xFFFF;
		public int Factor = 1;

		public LineProperties() { }
		public LineProperties(float width, Color color, int pattern, int factor)
		{
			Width = width;
			Color = color;
			CustomPattern = pattern;
			Factor = factor;
		}

		public bool ShowEditor() { return false; }
	}

	public class Shadow
	{
		public ShadowType Type = ShadowType.None;
		public PointF Offset = new PointF(1, 1);
		public Color Color = Color.FromArgb(128, 0, 0, 0);
	}

	public class Backplane
	{
		public bool Visible = true;
		public BackplaneStyle Style = BackplaneStyle.Rectangle;
		public Shadow Shadow = new Shadow();
		public FillEffect FillEffect = new FillEffect();
		public SizeF Inflate;
	}

	public class TextProps
	{
		public Backplane Backplane = new Backplane();
		public Shadow Shadow = new Shadow();
		public FillEffect FillEffect = new FillEffect(Color.Black);
		public HorzAlign HorzAlign = HorzAlign.Center;
		public VertAlign VertAlign = VertAlign.Center;
	}

	public class StandardFrame
	{
		public LineProperties Border = new LineProperties();
	}

	public class ValueFormatting
	{
		public ValueFormat Format = ValueFormat.Default;
		public string CustomFormat = "";
	}
}
