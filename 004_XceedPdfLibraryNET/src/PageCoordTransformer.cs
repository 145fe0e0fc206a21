/*
 * Converts points, rectangles and matrices between PDF user space and a y-down page space derived
 * from a media box. The forward transform and its inverse are built lazily on first use and cached
 * until Update receives a different media box. One object serves both interfaces, and AsPageSpace
 * and AsUserSpace simply return it.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Provides the default means of transforming PDF coordinates to page (drawing) coordinates.
	/// </summary>
	internal sealed class PageCoordTransformer
		: IPageSpace, IUserSpace
	{
		/// <summary>
		/// Negates Y. It is both the basis reported through IPageSpace and the last step of the
		/// forward transform.
		/// </summary>
		private static readonly Matrix PageSpaceBasis = Matrix.Identity.SetScaleY(-1);

		private PdfRectangle m_mediaBox;
		private Matrix m_userSpaceToPageSpaceTransform;
		private Matrix m_pageSpaceToUserSpaceTransform;

		internal PageCoordTransformer(PdfRectangle mediaBox)
		{
			m_mediaBox = mediaBox;
		}

		private Matrix PageSpaceToUserSpaceTransform =>
			m_pageSpaceToUserSpaceTransform ?? (m_pageSpaceToUserSpaceTransform =
				UserSpaceToPageSpaceTransform.Invert());

		/// <summary>
		/// Moves the media box's top-left corner to the origin and flips Y. For a box at (0,0)
		/// sized 612 by 792, the user point (0,792) becomes (0,0), and (0,0) becomes (0,792).
		/// </summary>
		private Matrix UserSpaceToPageSpaceTransform => m_userSpaceToPageSpaceTransform ?? (m_userSpaceToPageSpaceTransform =
			// PDF 32000-1:2008 - 8.3.2.3.
			Matrix.
				Translate(-m_mediaBox.X, -m_mediaBox.Y - m_mediaBox.Height).
				Multiply(PageSpaceBasis));

		Matrix IPageSpace.Basis => PageSpaceBasis;

		Matrix IUserSpace.Basis => Matrix.Identity;

		public Point FromUserSpace(Point pdfPoint)
		{
			return Round(UserSpaceToPageSpaceTransform.Multiply(pdfPoint));
		}

		public Rectangle FromUserSpace(PdfRectangle pdfRectangle)
		{
			IPageSpace pageSpace = AsPageSpace();

			Point point1 = pageSpace.FromUserSpace(pdfRectangle.TopLeft);
			Point point2 = pageSpace.FromUserSpace(pdfRectangle.BottomRight);

			return new Rectangle(point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y);
		}

		public Matrix FromUserSpace(Matrix pdfMatrix)
		{
			if (pdfMatrix == null)
				throw new ArgumentNullException(nameof(pdfMatrix));

			return pdfMatrix.Multiply(UserSpaceToPageSpaceTransform);
		}

		public Point FromPageSpace(Point pagePoint)
		{
			return Round(PageSpaceToUserSpaceTransform.Multiply(pagePoint));
		}

		public PdfRectangle FromPageSpace(Rectangle pageRectangle)
		{
			IUserSpace userSpace = AsUserSpace();

			Point point1 = userSpace.FromPageSpace(pageRectangle.BottomLeft);
			Point point2 = userSpace.FromPageSpace(pageRectangle.TopRight);

			return new PdfRectangle(point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y);
		}

		public Matrix FromPageSpace(Matrix pageMatrix)
		{
			if (pageMatrix == null)
				throw new ArgumentNullException(nameof(pageMatrix));

			return pageMatrix.Multiply(PageSpaceToUserSpaceTransform);
		}

		internal IPageSpace AsPageSpace()
		{
			return this;
		}

		internal IUserSpace AsUserSpace()
		{
			return this;
		}

		internal void Update(PdfRectangle mediaBox)
		{
			// An equal box keeps the cached transforms. Otherwise both are cleared and rebuilt on
			// next use.
			if (m_mediaBox == mediaBox)
				return;

			m_mediaBox = mediaBox;
			m_pageSpaceToUserSpaceTransform = default;
			m_userSpaceToPageSpaceTransform = default;
		}

		/// <summary>
		/// Trims floating-point noise from matrix products; for example, 791.9999999999 becomes
		/// 792. Matrix results are not rounded.
		/// </summary>
		private static Point Round(Point point)
		{
			const int decimals = 6;

			return new Point(Math.Round(point.X, decimals),
							 Math.Round(point.Y, decimals));
		}
	}
}
