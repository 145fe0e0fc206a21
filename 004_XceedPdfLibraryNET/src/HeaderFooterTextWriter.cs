/*
 * Turns one header or footer string into PDF text operators on a shared HeaderFooterWriteContext,
 * and can also measure it or extract its characters with the same geometry. Each entry point
 * measures the text width, builds bounds at the origin, and lets the context turn those bounds
 * plus the content's alignment and offset into a final position. AppendTo then registers the font
 * and opacity with the context and appends a text object wrapped in a save/restore pair.
 * GetBoundsAtOffsetZero and GetCharacters repeat the measuring steps without adding operators, so
 * their results match what AppendTo draws.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal static class HeaderFooterTextWriter
	{
		internal static PdfRectangle AppendTo(HeaderFooterWriteContext context, HeaderFooterContent content, String text, TextStyle textStyle)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			if (content == null)
				throw new ArgumentNullException("content");

			// A null style falls back to the document's default, so callers may pass none.
			textStyle = textStyle ?? TextStyle.GetDefault(context.Page.Document);

			Double textWidth = FormXObjectGeometry.CalculateTextWidth(text, textStyle);
			// These origin bounds only feed alignment; the bounds are rebuilt at the resolved
			// offset for the return value.
			PdfRectangle boundsAtOffsetZero = FormXObjectGeometry.CalculateTextBounds(Point.Origin, textWidth, textStyle);

			Point resolvedOffset = context.ResolveOffset(content, boundsAtOffsetZero);
			PdfRectangle resolvedBounds = FormXObjectGeometry.CalculateTextBounds(resolvedOffset, textWidth, textStyle);

			String fontPdfMappingName;
			Font font = context.RegisterFont(textStyle.Font, out fontPdfMappingName);

			Matrix textMatrix = FormXObjectGeometry.CreateTextMatrix(resolvedOffset, textWidth, textStyle);
			TextStringObject textStringObject = TextStringObject.Create(font, text);

			// The save/restore pair keeps the opacity state and colours set here from carrying
			// into later operators in the same stream.
			context.Operators.Add(SaveGraphicStateOperator.Instance);
			context.AppendOpacity(textStyle.Brush?.Opacity, textStyle.Pen?.Opacity);
			context.Operators.Add(BeginTextOperator.Instance);
			FormXObjectContentWriter.AppendTextStyleOperators(context.Operators, fontPdfMappingName, textStyle);
			context.Operators.Add(new TextMatrixOperator(textMatrix));
			context.Operators.Add(ShowTextOperator.Create(textStringObject.CharacterCodes));
			context.Operators.Add(EndTextOperator.Instance);
			context.Operators.Add(RestoreGraphicStateOperator.Instance);

			return resolvedBounds;
		}

		internal static PdfRectangle GetBoundsAtOffsetZero(PdfDocument document, String text, TextStyle textStyle)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			textStyle = textStyle ?? TextStyle.GetDefault(document);

			Double textWidth = FormXObjectGeometry.CalculateTextWidth(text, textStyle);
			return FormXObjectGeometry.CalculateTextBounds(Point.Origin, textWidth, textStyle);
		}

		internal static List<PageCharacter> GetCharacters(HeaderFooterWriteContext context, HeaderFooterContent content, String text, TextStyle textStyle)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			textStyle = textStyle ?? TextStyle.GetDefault(context.Page.Document);

			Double textWidth = FormXObjectGeometry.CalculateTextWidth(text, textStyle);
			PdfRectangle boundsAtOffsetZero = FormXObjectGeometry.CalculateTextBounds(Point.Origin, textWidth, textStyle);
			Point resolvedOffset = context.ResolveOffset(content, boundsAtOffsetZero);
			Matrix textMatrix = FormXObjectGeometry.CreateTextMatrix(resolvedOffset, textWidth, textStyle);

			return FormXObjectContentExtractor.GetCharacters(text, textStyle, textMatrix, Matrix.Identity, FormXObjectGeometry.LocalSpace);
		}
	}
}
