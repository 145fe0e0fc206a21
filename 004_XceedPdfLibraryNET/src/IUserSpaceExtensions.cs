/*
 * Each method checks that the IUserSpace is not null, throwing ArgumentNullException otherwise,
 * and delegates to its FromPageSpace overload for points, rectangles or matrices.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal static class IUserSpaceExtensions
	{
		internal static Point ToUserSpace(this Point pagePoint, IUserSpace userSpace)
		{
			return CheckUserSpace(userSpace).FromPageSpace(pagePoint);
		}

		internal static PdfRectangle ToUserSpace(this Rectangle pageRectangle, IUserSpace userSpace)
		{
			return CheckUserSpace(userSpace).FromPageSpace(pageRectangle);
		}

		internal static Matrix ToUserSpace(this Matrix pageMatrix, IUserSpace userSpace)
		{
			return CheckUserSpace(userSpace).FromPageSpace(pageMatrix);
		}

		private static IUserSpace CheckUserSpace(IUserSpace userSpace) => userSpace ??
			throw new ArgumentNullException(nameof(userSpace));
	}
}
