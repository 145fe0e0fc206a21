/*
 * Converts path objects into PDF path construction and painting operators in a given user space.
 * Each path object contributes its pen state, its fill paint, one run of construction operators
 * per subpath, and a single painting operator chosen by whether a pen and a filling rule are
 * present. Both public entry points wrap the collected operators in one save/restore pair, added
 * only when something was emitted.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	internal static class PathObjectWriterHelper
	{
		internal static IEnumerable<PageContentOperator> GeneratePageContentOperatorsForPathObjects(IEnumerable<PathObject> pathObjects, IUserSpace userSpace)
		{
			List<PageContentOperator> operators = new List<PageContentOperator>();

			foreach (PathObject pathObject in pathObjects)
			{
				AppendPageContentOperatorsForPathObject(pathObject, userSpace, operators);
			}

			// All path objects share one save/restore pair, so stroke and fill state set by one
			// path carries into the next within this list.
			if (operators.Count > 0)
			{
				operators.Insert(0, SaveGraphicStateOperator.Instance);
				operators.Add(RestoreGraphicStateOperator.Instance);
			}

			return operators;
		}

		internal static IEnumerable<PageContentOperator> GeneratePageContentOperatorsForPathObject(PathObject pathObject, IUserSpace userSpace)
		{
			List<PageContentOperator> operators = new List<PageContentOperator>();
			AppendPageContentOperatorsForPathObject(pathObject, userSpace, operators);

			if (operators.Count > 0)
			{
				operators.Insert(0, SaveGraphicStateOperator.Instance);
				operators.Add(RestoreGraphicStateOperator.Instance);
			}

			return operators;
		}

		private static void AppendPageContentOperatorsForPathObject(PathObject pathObject, IUserSpace userSpace, List<PageContentOperator> operators)
		{
			// A path without subpaths emits nothing, not even pen or fill state.
			if (pathObject.Subpaths.Count <= 0)
				return;

			Boolean hasPen = false;
			FillingRule fillingRule = FillingRule.None;

			Pen pen = pathObject.Pen;
			if (pen != null)
			{
				hasPen = true;

				operators.Add(new PathStrokeWidthOperator(pen.Thickness));
				PaintHelper.AppendStrokeOperators(operators, pen.Paint);
				operators.Add(new PathLineDashPatternOperator(pen.LineDashPattern));
				operators.Add(new PathLineCapStyleOperator(pen.LineCapStyle));
				operators.Add(new PathLineJoinStyleOperator(pen.LineJoinStyle));
				operators.Add(new PathLineMiterLimitOperator(pen.MiterLimit));
			}

			Brush brush = pathObject.Brush;
			// Fill is used only when a brush exists and the filling rule is not None; a brush with
			// rule None leaves the path unfilled.
			if (brush != null && pathObject.FillingRule != FillingRule.None)
			{
				PaintHelper.AppendFillOperators(operators, brush.Paint);
				fillingRule = pathObject.FillingRule;
			}

			foreach (SubpathObject subpathObject in pathObject.Subpaths)
			{
				AppendPageContentOperatorsForSubpathObject(subpathObject, userSpace, operators);
			}

			// With no fill rule and no pen, the path still ends with a no-paint operator, because
			// the PDF format requires path construction to end with a painting operator.
			if (fillingRule == FillingRule.None)
			{
				if (hasPen)
					operators.Add(PathStrokeOperator.Instance);
				else
					operators.Add(PathNoStrokeNoFillOperator.Instance);
			}
			else
			{
				if (hasPen)
					operators.Add(PathFillAndStrokeOperator.Create(fillingRule));
				else
					operators.Add(PathFillOperator.Create(fillingRule));
			}
		}

		private static void AppendPageContentOperatorsForSubpathObject(SubpathObject subpathObject, IUserSpace userSpace, List<PageContentOperator> operators)
		{
			var segments = subpathObject.Segments;
			if (segments.Count > 0)
			{
				// Only the first segment opens the subpath with a move-to; later segments continue
				// from the previous end point.
				AppendPageContentOperatorsForSegmentObject(segments[0], true, userSpace, operators);

				for (Int32 i = 1; i < segments.Count; i++)
				{
					AppendPageContentOperatorsForSegmentObject(segments[i], false, userSpace, operators);
				}

				//Minor performance optimization. Don't need to re-draw last line that closed the rectangle.
				if (subpathObject.IsClosed && ((segments.Last() as RectangleSegmentObject) == null))
					operators.Add(PathCloseOperator.Instance);
			}
		}

		private static void AppendPageContentOperatorsForSegmentObject(SegmentObject segmentObject, Boolean isFirstSegment, IUserSpace userSpace, List<PageContentOperator> operators)
		{
			// Each segment's points or bounds go through ToUserSpace; an unrecognized segment type
			// throws NotSupportedException.
			switch (segmentObject)
			{
				case LineSegmentObject lineSegmentObject:
					if (isFirstSegment)
						operators.Add(new PathMoveToOperator(lineSegmentObject.From.ToUserSpace(userSpace)));
					operators.Add(new PathLineToOperator(lineSegmentObject.To.ToUserSpace(userSpace)));
					break;
				case RectangleSegmentObject rectangleSegmentObject:
					operators.Add(new PathRectOperator(rectangleSegmentObject.Bounds.ToUserSpace(userSpace)));
					break;
				case QuadraticSegmentObject quadraticSegmentObject:
					operators.Add(new PathRectOperator(quadraticSegmentObject.Bounds.ToUserSpace(userSpace)));
					break;
				case CubicBezierCurveSegmentObject cubicBezierCurveSegmentObject:
					if (isFirstSegment)
						operators.Add(new PathMoveToOperator(cubicBezierCurveSegmentObject.StartPoint.ToUserSpace(userSpace)));

					// When the second control point equals the end point, the shorter curve
					// operator is used, carrying only the first control point and the end point.
					if (cubicBezierCurveSegmentObject.ControlPoint2 == cubicBezierCurveSegmentObject.EndPoint)
						operators.Add(new PathBezierCurveWithStartControlPointOperator(cubicBezierCurveSegmentObject.ControlPoint1.ToUserSpace(userSpace), cubicBezierCurveSegmentObject.EndPoint.ToUserSpace(userSpace)));
					else
						operators.Add(new PathBezierCurveWithDualControlPointOperator(cubicBezierCurveSegmentObject.ControlPoint1.ToUserSpace(userSpace), cubicBezierCurveSegmentObject.ControlPoint2.ToUserSpace(userSpace), cubicBezierCurveSegmentObject.EndPoint.ToUserSpace(userSpace)));
					break;
				// Quadratic curves are written with their single control point and end point.
				case QuadraticBezierCurveSegmentObject quadraticBezierCurveSegmentObject:
					if (isFirstSegment)
						operators.Add(new PathMoveToOperator(quadraticBezierCurveSegmentObject.StartPoint.ToUserSpace(userSpace)));
					operators.Add(new PathBezierCurveWithEndControlPointOperator(quadraticBezierCurveSegmentObject.ControlPoint.ToUserSpace(userSpace), quadraticBezierCurveSegmentObject.EndPoint.ToUserSpace(userSpace)));
					break;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
