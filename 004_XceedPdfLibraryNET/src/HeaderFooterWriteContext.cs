/*
 * Collects the operators and resources for one header or footer on a page, and turns alignment
 * settings into drawing offsets. Writers append to the shared Operators list and register fonts,
 * images and opacity states here, and each kind is recorded in its own name-to-reference
 * dictionary. CreateResources folds those dictionaries into one resources dictionary, so it
 * belongs after all drawing has been appended. Font and image names come from the document's
 * ResourceRepository, keyed by ObjectReference, so registering the same resource again reuses its
 * name.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class HeaderFooterWriteContext
	{
		internal HeaderFooterWriteContext(Page page, IndirectObjectReference objectReference, Size layoutSize, Int32 pageIndex, Int32 pageCount)
		{
			// The page index is zero-based, and at least one page must exist.
			if (pageIndex < 0)
				throw new ArgumentOutOfRangeException("pageIndex");

			if (pageCount < 1)
				throw new ArgumentOutOfRangeException("pageCount");

			Page = page ?? throw new ArgumentNullException("page");
			ObjectReference = objectReference ?? throw new ArgumentNullException("objectReference");
			LayoutSize = layoutSize;
			Operators = new List<PageContentOperator>();
			PageIndex = pageIndex;
			PageCount = pageCount;
		}

		internal Size LayoutSize { get; }
		internal Page Page { get; }
		internal Int32 PageCount { get; }
		internal Int32 PageIndex { get; }
		internal IndirectObjectReference ObjectReference { get; }
		internal IList<PageContentOperator> Operators { get; }

		/// <summary>
		/// Looks up or creates the mapping name for this font under ObjectReference, then returns
		/// the repository's font for that name, which may be a different instance from the one
		/// passed in. A font without an indirect reference gets a new one and is marked dirty so
		/// that it is written out.
		/// </summary>
		internal Font RegisterFont(Font font, out String pdfMappingName)
		{
			ResourceRepository resourceRepository = Page.Document.ResourceRepository;

			if (!resourceRepository.GetFontPdfMappingName(ObjectReference, font, out pdfMappingName))
				resourceRepository.AddFontResource(pdfMappingName, ObjectReference, font, Page.Document);

			Font actualFont = resourceRepository.GetFont(pdfMappingName, ObjectReference);

			if (actualFont.ObjectReference == null)
			{
				actualFont.ObjectReference = Page.Document.GetNewIndirectObjectReference();
				actualFont.IsDirty = true;
			}

			// Indexing rather than Add lets a repeat registration overwrite the same entry instead
			// of throwing.
			m_fontResources[new NameToken(pdfMappingName)] = new IndirectObjectReferenceToken(actualFont.ObjectReference);

			return actualFont;
		}

		internal String RegisterImage(XObject imageXObject)
		{
			ResourceRepository resourceRepository = Page.Document.ResourceRepository;
			String xObjectResourcePdfMappingName;

			if (!resourceRepository.GetXObjectPdfMappingName(ObjectReference, imageXObject, out xObjectResourcePdfMappingName))
				resourceRepository.AddXObjectResource(xObjectResourcePdfMappingName, ObjectReference, imageXObject, Page.Document);

			m_xObjectResources[new NameToken(xObjectResourcePdfMappingName)] = new IndirectObjectReferenceToken(imageXObject.ObjectReference);
			return xObjectResourcePdfMappingName;
		}

		internal void AppendOpacity(Double? fillAlpha, Double? strokeAlpha)
		{
			FormXObjectContentWriter.AppendOpacityOperator(Operators, m_graphicsStateResources, ref m_graphicsStateIndex, fillAlpha, strokeAlpha);
		}

		/// <summary>
		/// Categories with nothing registered are left out, so a context with no resources yields
		/// an empty dictionary.
		/// </summary>
		internal DictionaryToken CreateResources()
		{
			Dictionary<NameToken, IToken> resourceEntries = new Dictionary<NameToken, IToken>();

			if (m_fontResources.Count > 0)
				resourceEntries[NameToken.Font] = new DictionaryToken(m_fontResources);

			if (m_xObjectResources.Count > 0)
				resourceEntries[NameToken.XObject] = new DictionaryToken(m_xObjectResources);

			if (m_graphicsStateResources.Count > 0)
				resourceEntries[NameToken.ExtGState] = new DictionaryToken(m_graphicsStateResources);

			return new DictionaryToken(resourceEntries);
		}

		/// <summary>
		/// Example: layout width 200, bounds width 50 and Left 0 with Centered alignment give
		/// resolvedX (200 - 50) / 2 = 75, and a content Offset.X of 10 makes X 85. Subtracting Left
		/// and adding Top cancels the bounds' own displacement from the origin before the content
		/// offset is applied.
		/// </summary>
		internal Point ResolveOffset(HeaderFooterContent content, PdfRectangle boundsAtOffsetZero)
		{
			if (content == null)
				throw new ArgumentNullException("content");

			Double offsetX = boundsAtOffsetZero.Left;
			Double offsetY = -boundsAtOffsetZero.Top;
			Double resolvedX = 0;
			Double resolvedY = 0;

			switch (content.HorizontalAlignment)
			{
				case HorizontalAlignment.Left:
					break;
				case HorizontalAlignment.Centered:
					resolvedX = ((LayoutSize.Width - boundsAtOffsetZero.Width) / 2);
					break;
				case HorizontalAlignment.Right:
					resolvedX = (LayoutSize.Width - boundsAtOffsetZero.Width);
					break;
			}

			switch (content.VerticalAlignment)
			{
				case VerticalAlignment.Top:
					break;
				case VerticalAlignment.Centered:
					resolvedY = ((LayoutSize.Height - boundsAtOffsetZero.Height) / 2);
					break;
				case VerticalAlignment.Bottom:
					resolvedY = (LayoutSize.Height - boundsAtOffsetZero.Height);
					break;
			}

			return new Point((resolvedX - offsetX + content.Offset.X), (resolvedY - offsetY + content.Offset.Y));
		}

		internal void AppendClippingPath(ClippingPath clippingPath, Point resolvedOffset)
		{
			if (clippingPath == null)
				throw new ArgumentNullException("clippingPath");

			if (clippingPath.IsEmpty)
				return;

			// Shapes are emitted in local space, so the origin is first moved to the resolved
			// offset, with Y negated, and moved back after the shapes.
			Operators.Add(new ConcatenateMatrixOperator(Matrix.Translate(resolvedOffset.X, -resolvedOffset.Y)));

			foreach (ClippingPathShape clippingShape in clippingPath.Shapes)
			{
				foreach (PageContentOperator operator_ in PageContentOperatorGenerator.Deconstruct(clippingShape, FormXObjectGeometry.LocalSpace))
				{
					Operators.Add(operator_);
				}
			}

			//Restore UserSpace matrix to original...
			Operators.Add(new ConcatenateMatrixOperator(Matrix.Translate(-resolvedOffset.X, resolvedOffset.Y)));
		}

		/// <summary>
		/// Feeds the GS name counter in AppendOpacity, so each opacity state in this context gets a
		/// distinct name.
		/// </summary>
		private Int32 m_graphicsStateIndex;

		private readonly Dictionary<NameToken, IToken> m_fontResources = new Dictionary<NameToken, IToken>();
		private readonly Dictionary<NameToken, IToken> m_xObjectResources = new Dictionary<NameToken, IToken>();
		private readonly Dictionary<NameToken, IToken> m_graphicsStateResources = new Dictionary<NameToken, IToken>();
	}
}
