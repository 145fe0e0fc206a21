/*
 * Appends PDF graphics-state, text-state and pen operators to an operator list owned by the
 * caller. Opacity is written as a named ExtGState entry placed in a resources dictionary the
 * caller supplies, and a counter the caller holds produces its name. Text styling sets every
 * text-state parameter, then the pen and brush paints, then a rendering mode chosen from which of
 * the two are present.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal static class FormXObjectContentWriter
	{
		internal static void AppendOpacityOperator(IList<PageContentOperator> operators, IDictionary<NameToken, IToken> externalGraphicsStateResources, ref Int32 graphicsStateIndex, Double? fillAlpha, Double? strokeAlpha)
		{
			if (operators == null)
				throw new ArgumentNullException("operators");

			if (externalGraphicsStateResources == null)
				throw new ArgumentNullException("externalGraphicsStateResources");

			// Alpha values close to 1 are dropped because full opacity is the default; when both
			// end up null, no state is added and the counter stays unchanged.
			if (fillAlpha != null && MathUtils.AreClose(fillAlpha.Value, 1))
				fillAlpha = null;

			if (strokeAlpha != null && MathUtils.AreClose(strokeAlpha.Value, 1))
				strokeAlpha = null;

			if (fillAlpha == null && strokeAlpha == null)
				return;

			Dictionary<NameToken, IToken> graphicsStateParameterDictionaryEntries = new Dictionary<NameToken, IToken>();

			if (fillAlpha != null)
				graphicsStateParameterDictionaryEntries[NameToken.FillAlpha] = new NumberToken(fillAlpha.Value);

			if (strokeAlpha != null)
				graphicsStateParameterDictionaryEntries[NameToken.StrokeAlpha] = new NumberToken(strokeAlpha.Value);

			// Example: a counter at 0 yields GS0 and becomes 1, so the next call adds GS1 to the
			// same dictionary.
			String graphicsStateParameterResourceName = "GS" + (graphicsStateIndex++);
			externalGraphicsStateResources[new NameToken(graphicsStateParameterResourceName)] = new DictionaryToken(graphicsStateParameterDictionaryEntries);
			operators.Add(new GraphicsStateParameterOperator(graphicsStateParameterResourceName));
		}

		internal static void AppendTextStyleOperators(IList<PageContentOperator> operators, String fontPdfMappingName, TextStyle textStyle)
		{
			if (operators == null)
				throw new ArgumentNullException("operators");

			if (textStyle == null)
				throw new ArgumentNullException("textStyle");

			operators.Add(new TextFontAndSizeOperator(fontPdfMappingName, textStyle.FontSize));
			operators.Add(new WordSpacingOperator(textStyle.WordSpacing));
			operators.Add(new CharacterSpacingOperator(textStyle.CharacterSpacing));
			operators.Add(new HorizontalScalingOperator(textStyle.HorizontalScaling));
			operators.Add(new TextLeadingOperator(textStyle.Leading));
			operators.Add(new TextRiseOperator(textStyle.TextRise));

			Pen pen = textStyle.Pen;
			Brush brush = textStyle.Brush;

			if (pen != null)
				AppendPenOperators(operators, pen);

			if (brush != null)
				PaintHelper.AppendFillOperators(operators, brush.Paint);

			// Pen and brush together give FillAndStroke, a pen or a brush alone gives Stroke or
			// Fill, and neither gives Invisible, so the text is still placed but not painted.
			if (pen != null && brush != null)
				operators.Add(new TextRenderingModeOperator(TextRenderingMode.FillAndStroke));
			else if (pen != null)
				operators.Add(new TextRenderingModeOperator(TextRenderingMode.Stroke));
			else if (brush != null)
				operators.Add(new TextRenderingModeOperator(TextRenderingMode.Fill));
			else
				operators.Add(new TextRenderingModeOperator(TextRenderingMode.Invisible));
		}

		internal static void AppendPenOperators(IList<PageContentOperator> operators, Pen pen)
		{
			if (operators == null)
				throw new ArgumentNullException("operators");

			if (pen == null)
				throw new ArgumentNullException("pen");

			// Width, stroke paint, dash, cap, join and miter limit are all set on every call, so
			// nothing from an earlier pen remains in effect.
			operators.Add(new PathStrokeWidthOperator(pen.Thickness));
			PaintHelper.AppendStrokeOperators(operators, pen.Paint);
			operators.Add(new PathLineDashPatternOperator(pen.LineDashPattern));
			operators.Add(new PathLineCapStyleOperator(pen.LineCapStyle));
			operators.Add(new PathLineJoinStyleOperator(pen.LineJoinStyle));
			operators.Add(new PathLineMiterLimitOperator(pen.MiterLimit));
		}
	}
}
