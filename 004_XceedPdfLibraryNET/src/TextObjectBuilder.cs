/*
 * Collects the operators between a begin-text and an end-text operator into one TextObject. Create
 * applies the opening operator to a graphics state and keeps the resource provider, page space,
 * context reference and enclosing marked-content scope. Process is then given each following
 * operator. While the result is Continue, it passes the operator to the base builder's
 * VisitOperator, and the On… overrides below update the graphics state, record text segments and
 * marked-content points in TextSegments, or switch Result. An end-text operator turns Result into
 * Build, and a nested begin-text or an inline image turns it into Abandon. Build returns the
 * finished object once Process has reported Build.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// Instances are single-use. Result never returns to Continue once it leaves it, and after that
	/// no operator is visited again.
	/// </summary>
	internal sealed class TextObjectBuilder
		: GraphicsObjectBuilder, IIncrementalGraphicsObjectBuilder
	{
		/// <summary>
		/// Pairs the state that Process reports with the text object it carries. Continue and
		/// Abandon never carry one. Build and Ignore carry the object made at end-text, which may
		/// be null.
		/// </summary>
		private readonly struct BuildResult
		{
			private BuildResult(
				IncrementalGraphicsObjectBuilderProcessResult state,
				TextObject textObject)
			{
				State = state;
				TextObject = textObject;
			}

			internal static readonly BuildResult Abandon =
				new BuildResult(
					IncrementalGraphicsObjectBuilderProcessResult.Abandon,
					null);

			internal static readonly BuildResult Continue =
				new BuildResult(
					IncrementalGraphicsObjectBuilderProcessResult.Continue,
					null);

			internal IncrementalGraphicsObjectBuilderProcessResult State { get; }
			internal TextObject TextObject { get; }

			internal static BuildResult Build(TextObject textObject = null) =>
				new BuildResult(
					IncrementalGraphicsObjectBuilderProcessResult.Build,
					textObject);

			internal static BuildResult Ignore(TextObject textObject) =>
				new BuildResult(
					IncrementalGraphicsObjectBuilderProcessResult.Ignore,
					textObject);
		}

		/// <summary>
		/// Starts at Continue. The overrides replace it when the text object ends or can no longer
		/// be built.
		/// </summary>
		private BuildResult Result { get; set; } = BuildResult.Continue;

		private IndirectObjectReference Context { get; }

		/// <summary>
		/// Set by either show-text override even when no text style can be resolved. Once it is
		/// true, later matrix concatenations are dropped.
		/// </summary>
		private bool IsTextShown { get; set; } = false;
		private IPageSpace PageSpace { get; }
		private IResourceProvider ResourceProvider { get; }

		/// <summary>
		/// Holds text segments and marked-content points in stream order. At end-text the list is
		/// wrapped as the TextObject's items rather than copied.
		/// </summary>
		private List<ITextItem> TextSegments { get; } = new List<ITextItem>();

		/// <summary>
		/// The scope that encloses the whole text object; it may be null. It becomes the
		/// TextObject's scope and is the floor that end-marked-content may not pop past.
		/// </summary>
		private MarkedContentScope MarkedContentScope { get; }

		/// <summary>
		/// Innermost open scope. Begin-marked-content pushes a child of it, end-marked-content
		/// moves to its parent, and each segment or point records it.
		/// </summary>
		private MarkedContentScope CurrentScope { get; set; }

		private TextObjectBuilder(
			IResourceProvider resourceProvider,
			IPageSpace pageSpace,
			IndirectObjectReference context,
			IGraphicsState state,
			MarkedContentScope markedContentScope) : base(state)
		{
			ResourceProvider = resourceProvider;
			PageSpace = pageSpace;
			Context = context;
			MarkedContentScope = markedContentScope;

			CurrentScope = markedContentScope;
		}

		/// <summary>
		/// Throws on any null argument except the scope, which defaults to none. The begin-text
		/// operator is applied before construction, so the builder starts from the state that
		/// results rather than the caller's state.
		/// </summary>
		internal static TextObjectBuilder Create(
			IResourceProvider resourceProvider,
			IPageSpace pageSpace,
			IndirectObjectReference context,
			IGraphicsState state,
			BeginTextOperator op,
			MarkedContentScope markedContentScope = default)
		{
			if (resourceProvider == null)
				throw new ArgumentNullException(nameof(resourceProvider));
			if (pageSpace == null)
				throw new ArgumentNullException(nameof(pageSpace));
			if (context == null)
				throw new ArgumentNullException(nameof(context));
			if (state == null)
				throw new ArgumentNullException(nameof(state));
			if (op == null)
				throw new ArgumentNullException(nameof(op));

			return new TextObjectBuilder(
				resourceProvider,
				pageSpace,
				context,
				state.Apply(op),
				markedContentScope);
		}

		/// <summary>
		/// Reports the state after handling op. Trace for the operators Tf, Tj, ET, then x: Tf and
		/// Tj return Continue, ET returns Build, and x returns Ignore without being visited. Every
		/// later call keeps returning Ignore, and after Abandon every call returns Abandon.
		/// </summary>
		public IncrementalGraphicsObjectBuilderProcessResult Process(PageContentOperator op)
		{
			switch (Result.State)
			{
				case IncrementalGraphicsObjectBuilderProcessResult.Continue:
					// Visiting may change Result, so the shared case below reads it only
					// afterwards. This is how an end-text operator makes this same call return
					// Build.
					VisitOperator(op);

					goto case IncrementalGraphicsObjectBuilderProcessResult.Ignore;

				case IncrementalGraphicsObjectBuilderProcessResult.Build:
					// Next time we process, change state to Ignore
					Result = BuildResult.Ignore(Result.TextObject);

					goto case IncrementalGraphicsObjectBuilderProcessResult.Ignore;

				case IncrementalGraphicsObjectBuilderProcessResult.Ignore:
				case IncrementalGraphicsObjectBuilderProcessResult.Abandon:
				case IncrementalGraphicsObjectBuilderProcessResult.Recover:
					return Result.State;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Returns the object captured at end-text, which is null when nothing was recorded.
		/// Calling it while still Continue, or after Abandon, throws InvalidOperationException.
		/// </summary>
		public TextObject Build()
		{
			var state = Result.State;

			if (state == IncrementalGraphicsObjectBuilderProcessResult.Build ||
				state == IncrementalGraphicsObjectBuilderProcessResult.Ignore ||
				state == IncrementalGraphicsObjectBuilderProcessResult.Recover)
			{
				return Result.TextObject;
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Line, color and text-style operators are applied to the state as they arrive, and the
		/// build goes on. Only the graphics-state-parameter and color-space forms also take the
		/// resource provider and Context.
		/// </summary>
		protected override IGraphicsState OnPathLineCapStyleOperator(PathLineCapStyleOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnPathLineDashPatternOperator(PathLineDashPatternOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnPathLineJoinStyleOperator(PathLineJoinStyleOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnPathLineMiterLimitOperator(PathLineMiterLimitOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnPathStrokeWidthOperator(PathStrokeWidthOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnGraphicsStateParameterOperator(GraphicsStateParameterOperator op, IGraphicsState state) =>
			state.Apply(op, ResourceProvider, Context);

		protected override IGraphicsState OnColorFillCMYK(ColorFillCMYK op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorFillColorSpace(ColorFillColorSpace op, IGraphicsState state) =>
			state.Apply(op, ResourceProvider, Context);

		protected override IGraphicsState OnColorFillFromColorSpace(ColorFillFromColorSpace op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorFillFromColorSpaceComplex(ColorFillFromColorSpaceComplex op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorFillGray(ColorFillGray op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorFillRGB(ColorFillRGB op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorStrokeCMYK(ColorStrokeCMYK op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorStrokeColorSpace(ColorStrokeColorSpace op, IGraphicsState state) =>
			state.Apply(op, ResourceProvider, Context);

		protected override IGraphicsState OnColorStrokeFromColorSpace(ColorStrokeFromColorSpace op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorStrokeFromColorSpaceComplex(ColorStrokeFromColorSpaceComplex op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorStrokeGray(ColorStrokeGray op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnColorStrokeRGB(ColorStrokeRGB op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnCharacterSpacingOperator(CharacterSpacingOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnHorizontalScalingOperator(HorizontalScalingOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnTextFontAndSizeOperator(TextFontAndSizeOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnTextLeadingOperator(TextLeadingOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnTextRenderingModeOperator(TextRenderingModeOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnTextRiseOperator(TextRiseOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnWordSpacingOperator(WordSpacingOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnMoveToNextLineShowTextOperator(MoveToNextLineShowTextOperator op, IGraphicsState state)
		{
			// Moves to the next line first and then shows the string from that line's start.
			// Reusing the two overrides keeps segment recording and matrix advance identical to
			// sending the operators separately.
			var nextState = OnMoveToNextLineOperator(MoveToNextLineOperator.Instance, state);

			return OnShowTextOperator(
				new ShowTextOperator(op.CharacterCodes),
				nextState);
		}

		protected override IGraphicsState OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator(
			MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op,
			IGraphicsState state)
		{
			// Word spacing and then character spacing are set before the move and show. The shown
			// string is therefore laid out with the new spacings, and the state keeps them
			// afterwards.
			var stateMinusWordSpacing = OnWordSpacingOperator(
				new WordSpacingOperator(op.WordSpacing),
				state);
			var stateMinusCharacterSpacing = OnCharacterSpacingOperator(
				new CharacterSpacingOperator(op.CharacterSpacing),
				stateMinusWordSpacing);

			return OnMoveToNextLineShowTextOperator(
				new MoveToNextLineShowTextOperator(op.CharacterCodes),
				stateMinusCharacterSpacing);
		}

		protected override IGraphicsState OnShowTextOperator(
			ShowTextOperator op,
			IGraphicsState state)
		{
			// Set before the style check, so even a string that is not recorded still blocks later
			// matrix concatenation.
			IsTextShown = true;

			// When no text style resolves, nothing is recorded and the text matrix does not
			// advance.
			if (!state.TryGetTextStyle(ResourceProvider, Context, out var textStyle))
				return IgnoreOperator(state);

			var textSegment = new TextStringObject(op.CharacterCodes);
			// The segment keeps the line and text matrices in force before the string, which is
			// where the string starts.
			var textItem = new TextSegmentObject(
				state.TextLineMatrix,
				state.TextMatrix,
				textStyle,
				CurrentScope,
				new ReadOnlyCollection<TextStringObject>(
					new[] { textSegment }));
			TextSegments.Add(textItem);

			// Advances the text matrix past the string, so the next show operator starts where
			// this one ended.
			return ApplyTextStringObject(textSegment, textStyle, state);
		}

		protected override IGraphicsState OnShowTextWithPositioningOperator(
			ShowTextWithPositioningOperator op,
			IGraphicsState state)
		{
			IsTextShown = true;

			if (!state.TryGetTextStyle(ResourceProvider, Context, out var textStyle))
				return IgnoreOperator(state);

			// newState advances through each string in turn while state keeps the starting
			// matrices. For example, two strings produce one segment holding both, positioned at
			// the start, and the returned text matrix lies past both.
			IGraphicsState newState = state;
			var textStrings = new List<TextStringObject>();

			foreach (var textString in op.TextStrings)
			{
				textStrings.Add(textString);
				newState = ApplyTextStringObject(textString, textStyle, newState);
			}

			var textSegment = new TextSegmentObject(
				state.TextLineMatrix,
				state.TextMatrix,
				textStyle,
				CurrentScope,
				new ReadOnlyCollection<TextStringObject>(textStrings));
			TextSegments.Add(textSegment);

			return newState;
		}

		protected override IGraphicsState OnMoveTextPositionAndSetLeadingOperator(MoveTextPositionAndSetLeadingOperator op, IGraphicsState state)
			=> state.Apply(op);

		protected override IGraphicsState OnMoveTextPositionOperator(MoveTextPositionOperator op, IGraphicsState state)
			=> state.Apply(op);

		protected override IGraphicsState OnMoveToNextLineOperator(MoveToNextLineOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnTextMatrixOperator(TextMatrixOperator op, IGraphicsState state) =>
			state.Apply(op);

		protected override IGraphicsState OnBeginMarkedContentOperator(BeginMarkedContentOperator op, IGraphicsState state)
		{
			// Pushes a scope without properties whose parent is the current one. The graphics
			// state is returned unchanged.
			CurrentScope = MarkedContentScope.Create(
				op.Name,
				default,
				CurrentScope);

			return state;
		}

		protected override IGraphicsState OnBeginPropertiesMarkedContentOperator(BeginPropertiesMarkedContentOperator op, IGraphicsState state)
		{
			// Same as the plain form, except the scope's properties are resolved through the
			// resource provider and Context.
			CurrentScope = MarkedContentScope.Create(
				op.Name,
				op.Properties,
				ResourceProvider,
				Context,
				CurrentScope);

			return state;
		}

		protected override IGraphicsState OnEndMarkedContentOperator(
			EndMarkedContentOperator op,
			IGraphicsState state)
		{
			// Popping the starting scope would close a sequence that was opened outside this text
			// object, so it is rejected as invalid data. With a null starting scope, an end that
			// has nothing open also arrives here.
			if (CurrentScope == MarkedContentScope)
				throw new InvalidDataException("Marked content sequence crosses text object.");

			CurrentScope = CurrentScope.Parent;

			return state;
		}

		protected override IGraphicsState OnMarkedContentPointOperator(
			MarkedContentPointOperator op,
			IGraphicsState state)
		{
			// Points are not scopes. They join the text items in stream order, tagged with the
			// current scope, and CurrentScope stays as it is.
			var point = new MarkedContentPoint(
				op.Name,
				default,
				CurrentScope);

			TextSegments.Add(point);

			return state;
		}

		protected override IGraphicsState OnPropertiesMarkedContentPointOperator(
			PropertiesMarkedContentPointOperator op,
			IGraphicsState state)
		{
			// Unlike the begin-properties form, the point's properties are stored as given and are
			// not resolved through the resource provider.
			var point = new MarkedContentPoint(
				op.Name,
				op.Properties,
				CurrentScope);

			TextSegments.Add(point);

			return state;
		}

		/// <summary>
		/// A second begin-text before end-text means this object cannot be completed, so from now
		/// on Process reports Abandon.
		/// </summary>
		protected override IGraphicsState OnBeginTextOperator(BeginTextOperator op, IGraphicsState state) =>
			AbandonBuild(state);

		protected override IGraphicsState OnConcatenateMatrixOperator(ConcatenateMatrixOperator op, IGraphicsState state)
		{
			// Concatenation is applied only until text has been shown. After that it is dropped,
			// so the transformation stored at end-text is the one in force when the first show
			// operator arrived.
			if (IsTextShown)
				return IgnoreOperator(state);

			return state.Apply(op);
		}

		/// <summary>
		/// Unlike the path operators below, which are dropped, this operator goes to
		/// ThrowUnexpectedOperator.
		/// </summary>
		protected override IGraphicsState OnDrawObjectOperator(DrawObjectOperator op, IGraphicsState state) =>
			ThrowUnexpectedOperator(op); // Not a text operator

		protected override IGraphicsState OnEndTextOperator(EndTextOperator op, IGraphicsState state)
		{
			// Every scope opened inside the text object must be closed by now.
			if (CurrentScope != MarkedContentScope)
				throw new InvalidDataException("Marked content sequence crosses text object.");

			var textItems = TextSegments;
			// With no segments or points, the result is still Build but carries null, and Build()
			// then returns null.
			if (textItems.Count > 0)
			{
				// The current transformation is converted to page space through PageSpace. The
				// clipping path and the starting scope are taken as they stand at this point.
				var textObject = new TextObject(
					state.CurrentTransformationMatrix.ToPageSpace(PageSpace),
					MarkedContentScope,
					state.CurrentClippingPath,
					new ReadOnlyCollection<ITextItem>(textItems));
				Result = BuildResult.Build(textObject);
			}
			else
			{
				Result = BuildResult.Build(null);
			}

			return state;
		}

		/// <summary>
		/// Path construction, painting, clipping, and save and restore operators leave the state as
		/// it is, and the build continues.
		/// </summary>
		protected override IGraphicsState OnPathBezierCurveWithDualControlPointOperator(PathBezierCurveWithDualControlPointOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathBezierCurveWithEndControlPointOperator(PathBezierCurveWithEndControlPointOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathBezierCurveWithStartControlPointOperator(PathBezierCurveWithStartControlPointOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathClippingOperator(PathClippingOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathCloseAndStrokeOperator(PathCloseAndStrokeOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathCloseFillAndStrokeOperator(PathCloseFillAndStrokeOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathCloseOperator(PathCloseOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathFillAndStrokeOperator(PathFillAndStrokeOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathFillOperator(PathFillOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathLineToOperator(PathLineToOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathMoveToOperator(PathMoveToOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathNoStrokeNoFillOperator(PathNoStrokeNoFillOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathRectOperator(PathRectOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnPathStrokeOperator(PathStrokeOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnRestoreGraphicStateOperator(RestoreGraphicStateOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		protected override IGraphicsState OnSaveGraphicStateOperator(SaveGraphicStateOperator op, IGraphicsState state) =>
			IgnoreOperator(state);

		/// <summary>
		/// An inline image inside the text object abandons the build, just as a nested begin-text
		/// does.
		/// </summary>
		protected override IGraphicsState OnInlineImageOperator(InlineImageOperator op, IGraphicsState state) =>
			AbandonBuild(state);

		/// <summary>
		/// Lays the string out with the style, starting from the current text matrix, and keeps
		/// only the text matrix that the layout returns. Throws if state is null.
		/// </summary>
		private static IGraphicsState ApplyTextStringObject(
			TextStringObject textString,
			TextStyle textStyle,
			IGraphicsState state)
		{
			if (state == null)
				throw new ArgumentNullException(nameof(state));

			var renderResult = TextRenderer.LayoutTextString(
				textString,
				textStyle,
				state.TextMatrix);
			Matrix newTextMatrix = renderResult.TextMatrix;

			return state.SetTextMatrix(newTextMatrix);
		}

		/// <summary>
		/// Only changes Result. Process reads it once the visit returns.
		/// </summary>
		private IGraphicsState AbandonBuild(IGraphicsState state)
		{
			Result = BuildResult.Abandon;

			return state;
		}

		/// <summary>
		/// Returns the state untouched and leaves Result alone, so processing continues.
		/// </summary>
		private IGraphicsState IgnoreOperator(IGraphicsState state) => state;

		/// <summary>
		/// Routes the interface call to Build, so interface callers get the same state check.
		/// </summary>
		IGraphicsObject IIncrementalGraphicsObjectBuilder.Build() => Build();
	}
}
