/*
 * Extension methods that convert values into page space through a given IPageSpace, throwing
 * ArgumentNullException when it is null.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal static class IPageSpaceExtensions
	{
		internal static Point ToPageSpace(this Point pdfPoint, IPageSpace pageSpace)
		{
			return CheckPageSpace(pageSpace).FromUserSpace(pdfPoint);
		}

		internal static Rectangle ToPageSpace(this PdfRectangle pdfRectangle, IPageSpace pageSpace)
		{
			return CheckPageSpace(pageSpace).FromUserSpace(pdfRectangle);
		}

		internal static Matrix ToPageSpace(this Matrix pdfMatrix, IPageSpace pageSpace)
		{
			return CheckPageSpace(pageSpace).FromUserSpace(pdfMatrix);
		}

		/// <summary>
		/// Inverts the page space's transform of the identity matrix to get a page-to-user mapping,
		/// maps all four corners and returns their bounding box. A flipped or rotated transform
		/// therefore still yields positive width and height. With the transformer above and a 612
		/// by 792 box, page rectangle (0,0,100,50) gives Y from 742 to 792. The result is not
		/// rounded.
		/// </summary>
		internal static PdfRectangle ToUserBounds(this Rectangle pageRectangle, IPageSpace pageSpace)
		{
			if (pageSpace == null)
				throw new ArgumentNullException(nameof(pageSpace));

			Matrix invertedPageMatrix = pageSpace.FromUserSpace(Matrix.Identity)
				.
				Invert();

			Point topLeft = invertedPageMatrix.Multiply(pageRectangle.TopLeft);
			Point topRight = invertedPageMatrix.Multiply(pageRectangle.TopRight);
			Point bottomLeft = invertedPageMatrix.Multiply(pageRectangle.BottomLeft);
			Point bottomRight = invertedPageMatrix.Multiply(pageRectangle.BottomRight);

			double xMin = Math.Min(Math.Min(topLeft.X, topRight.X), Math.Min(bottomLeft.X, bottomRight.X));
			double xMax = Math.Max(Math.Max(topLeft.X, topRight.X), Math.Max(bottomLeft.X, bottomRight.X));
			double yMin = Math.Min(Math.Min(topLeft.Y, topRight.Y), Math.Min(bottomLeft.Y, bottomRight.Y));
			double yMax = Math.Max(Math.Max(topLeft.Y, topRight.Y), Math.Max(bottomLeft.Y, bottomRight.Y));
			return new PdfRectangle(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		private static IPageSpace CheckPageSpace(IPageSpace pageSpace) => pageSpace ??
			throw new ArgumentNullException(nameof(pageSpace));
	}
}
