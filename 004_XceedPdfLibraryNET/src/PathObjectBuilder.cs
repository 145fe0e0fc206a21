/*
 * Collects the path-construction instructions of a page's content stream into a path in page
 * coordinates, and turns it into a PathObject when a painting instruction ends the path. The
 * PathObject carries a pen, brush, filling rule, marked-content scope and clipping. A builder is
 * started through one of the Create factories with a move-to or rectangle instruction, and the
 * caller then feeds each following instruction to Process, which dispatches to the On... handlers
 * while the state is Continue. Construction handlers transform points by the current matrix, map
 * them into page space and grow CurrentSubpath, which is pushed into CurrentPath at a new move-to,
 * a rectangle or a painting step. Painting switches the state to Build, after which Build()
 * returns the object; other drawing instructions switch to Abandon, and marked-content
 * instructions throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Incremental builder driven one instruction at a time: Result holds its progress and the
  /// finished object, while CurrentPath, CurrentSubpath and PendingClippingRule hold the path under
  /// construction between calls.
  /// </summary>
  internal sealed class PathObjectBuilder
    : GraphicsObjectBuilder
    , IIncrementalGraphicsObjectBuilder
  {
    #region Internal Enums

    /// <summary>
    /// Pairs the state reported to the caller with the object produced; only Build and Ignore
    /// results carry an object, and that object can be null when nothing is painted.
    /// </summary>
    private readonly struct BuildResult
    {
      private BuildResult(IncrementalGraphicsObjectBuilderProcessResult state, PathObject pathObject)
      {
        State = state;
        PathObject = pathObject;
      }

      internal static readonly BuildResult Abandon = new BuildResult(IncrementalGraphicsObjectBuilderProcessResult.Abandon, null);
      internal static readonly BuildResult Continue = new BuildResult(IncrementalGraphicsObjectBuilderProcessResult.Continue, null);
      /// <summary>
      /// Called without an argument, it marks a finished path that yields no object, as for an
      /// empty path or one painted with neither pen nor brush.
      /// </summary>
      internal static BuildResult Build(PathObject pathObject = null) => new BuildResult(IncrementalGraphicsObjectBuilderProcessResult.Build, pathObject);
      internal static BuildResult Ignore(PathObject pathObject) => new BuildResult(IncrementalGraphicsObjectBuilderProcessResult.Ignore, pathObject);

      internal IncrementalGraphicsObjectBuilderProcessResult State { get; }

      internal PathObject PathObject { get; }
    }

    #endregion Internal Enums

    #region Private Fields

    /// <summary>
    /// Starts at Continue so that the first Process call visits its instruction; nothing in this
    /// class sets it back to Continue.
    /// </summary>
    private BuildResult Result { get; set; } = BuildResult.Continue;

    #endregion Private Fields

    #region Private Constructors

    /// <summary>
    /// Only pageSpace is checked for null; the graphics state goes to the base class, which exposes
    /// it as State, and the marked-content scope is stored as given for the finished object.
    /// </summary>
    private PathObjectBuilder(IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope)
      : base(state)
    {
      if (pageSpace == null) throw new ArgumentNullException("pageSpace");

      PageSpace = pageSpace;
      MarkedContentScope = markedContentScope;
    }

    #endregion Private Constructors

    #region Private Properties

    /// <summary>
    /// Subpaths finished so far; null until the first push, and reset to null by BuildPathObject.
    /// </summary>
    private Path CurrentPath { get; set; }

    /// <summary>
    /// Subpath being extended; each construction handler replaces it with the subpath returned by
    /// the Subpath method it calls. It is null until a move-to or rectangle sets it.
    /// </summary>
    private Subpath CurrentSubpath { get; set; }

    private IPageSpace PageSpace { get; }

    private MarkedContentScope MarkedContentScope { get; }

    /// <summary>
    /// Filling rule of a clipping instruction that waits for the painting instruction ending the
    /// path; null means no clip is pending.
    /// </summary>
    private FillingRule? PendingClippingRule { get; set; }

    #endregion Private Properties

    #region Public Methods and Operators

    [DebuggerStepThrough]
    public IncrementalGraphicsObjectBuilderProcessResult Process(PageContentOperator op)
    {
      // Result is read before the visit because VisitOperator can replace it; the returned state
      // is read again afterwards.
      var result = Result;
      switch (result.State)
      {
        case IncrementalGraphicsObjectBuilderProcessResult.Continue:
          // Dispatches to the matching On... handler below, which can move Result to Build or
          // Abandon, or throw for marked content.
          VisitOperator(op);
          return Result.State;

        // The first instruction after the painting one is not visited; the builder moves to Ignore
        // and carries the finished object over, so Build() still returns it.
        case IncrementalGraphicsObjectBuilderProcessResult.Build:
          Result = BuildResult.Ignore(result.PathObject);
          return Result.State;

        // Final states: the instruction is not visited and the state is returned unchanged.
        // Recover is never set in this class.
        case IncrementalGraphicsObjectBuilderProcessResult.Ignore:
        case IncrementalGraphicsObjectBuilderProcessResult.Abandon:
        case IncrementalGraphicsObjectBuilderProcessResult.Recover:
          return Result.State;

        default:
          throw new NotSupportedException();
      }
    }

    public PathObject Build()
    {
      // Returns the object for Build, Ignore or Recover, which can be null when nothing was
      // painted; asking while still Continue or after Abandon throws InvalidOperationException.
      var state = Result.State;
      switch (state)
      {
        case IncrementalGraphicsObjectBuilderProcessResult.Build:
        case IncrementalGraphicsObjectBuilderProcessResult.Ignore:
        case IncrementalGraphicsObjectBuilderProcessResult.Recover:
          return Result.PathObject;
      }

      throw new InvalidOperationException();
    }

    #endregion Public Methods and Operators

    #region Protected Methods

    protected override IGraphicsState OnPathBezierCurveWithDualControlPointOperator(PathBezierCurveWithDualControlPointOperator op, IGraphicsState state)
    {
      // Throws when no current point exists. If the subpath was closed, it is pushed, so the curve
      // starts a new subpath at the closed subpath's start point.
      EnsureCurrentSubpathExists();
      PushCurrentSubpathIfClosed();

      // Each control and end point is transformed by the current matrix and then mapped into page
      // space.
      var ctm = State.CurrentTransformationMatrix;

      // The current point (x0, y0) need not be explicitly specified.
      // http://archive.adobe.com/devrelorigin/pdfs/PDF16Ref.pdf

      CurrentSubpath = CurrentSubpath.BezierCurveTo(
        ctm.Multiply(op.Point1).ToPageSpace(PageSpace),
        ctm.Multiply(op.Point2).ToPageSpace(PageSpace),
        ctm.Multiply(op.Point3).ToPageSpace(PageSpace));

      return state;
    }

    protected override IGraphicsState OnPathBezierCurveWithEndControlPointOperator(PathBezierCurveWithEndControlPointOperator op, IGraphicsState state)
    {
      EnsureCurrentSubpathExists();
      PushCurrentSubpathIfClosed();

      var ctm = State.CurrentTransformationMatrix;
      // Only Point2 and Point3 are read, through the two-argument BezierCurveTo overload; Point1
      // of the instruction is not used.
      CurrentSubpath = CurrentSubpath.BezierCurveTo(ctm.Multiply(op.Point2).ToPageSpace(PageSpace), ctm.Multiply(op.Point3).ToPageSpace(PageSpace));
      return state;
    }

    protected override IGraphicsState OnPathBezierCurveWithStartControlPointOperator(PathBezierCurveWithStartControlPointOperator op, IGraphicsState state)
    {
      EnsureCurrentSubpathExists();
      PushCurrentSubpathIfClosed();

      var ctm = State.CurrentTransformationMatrix;
      // Point3 is passed both as the second control point and as the end point.
      CurrentSubpath = CurrentSubpath.BezierCurveTo(
        ctm.Multiply(op.Point1).ToPageSpace(PageSpace),
        ctm.Multiply(op.Point3).ToPageSpace(PageSpace),
        ctm.Multiply(op.Point3).ToPageSpace(PageSpace));

      return state;
    }

    protected override IGraphicsState OnPathClippingOperator(PathClippingOperator op, IGraphicsState state)
    {
      // Only records the rule; the clip is intersected after the painting instruction builds the
      // path. A second clipping instruction before painting overwrites the first.
      PendingClippingRule = op.FillingRule;
      return state;
    }

    protected override IGraphicsState OnPathCloseOperator(PathCloseOperator op, IGraphicsState state)
    {
      // Throws without a current point; Close returns the closed subpath, which the next curve,
      // move-to, rectangle or painting instruction pushes into the path.
      CurrentSubpath = EnsureCurrentSubpathExists().Close();
      return state;
    }

    protected override IGraphicsState OnPathLineToOperator(PathLineToOperator op, IGraphicsState state)
    {
      // As in the curve handlers, a closed subpath is pushed first, so the line starts a new
      // subpath at the closed subpath's start point.
      var position = State.CurrentTransformationMatrix.Multiply(op.Position).ToPageSpace(PageSpace);
      PushCurrentSubpathIfClosed();

      CurrentSubpath = EnsureCurrentSubpathExists().LineTo(position);
      return state;
    }

    protected override IGraphicsState OnPathMoveToOperator(PathMoveToOperator op, IGraphicsState state)
    {
      // Finishes the subpath in progress before starting a new one at the transformed point; with
      // no subpath yet, the push does nothing.
      PushCurrentSubpath();

      var position = State.CurrentTransformationMatrix.Multiply(op.Position).ToPageSpace(PageSpace);
      CurrentSubpath = Subpath.StartAt(position);
      return state;
    }

    protected override IGraphicsState OnPathRectOperator(PathRectOperator op, IGraphicsState state)
    {
      // A rectangle forms its own subpath, so the one in progress is pushed first.
      PushCurrentSubpath();

      var ctm = State.CurrentTransformationMatrix;
      var rect = op.Rect;

      // With an identity matrix and a rect with Left 10, Bottom 20, Width 30 and Height 40, the
      // corners before page mapping are (10,20), (40,20), (40,60) and (10,60).
      var bottomLeft = ctm.Multiply(new Point(rect.Left, rect.Bottom)).ToPageSpace(PageSpace);
      var bottomRight = ctm.Multiply(new Point(rect.Left + rect.Width, rect.Bottom)).ToPageSpace(PageSpace);
      var topRight = ctm.Multiply(new Point(rect.Left + rect.Width, rect.Bottom + rect.Height)).ToPageSpace(PageSpace);
      var topLeft = ctm.Multiply(new Point(rect.Left, rect.Bottom + rect.Height)).ToPageSpace(PageSpace);

      // Bounds come from the mapped top-left and bottom-right corners only.
      var bounds = new Rectangle(topLeft, bottomRight);
      // Exact equality of the mapped coordinates decides the shape: if edges stay horizontal and
      // vertical after the matrix and page mapping, a rectangle segment is used; a rotation or
      // skew generally yields a four-corner quad.
      if (bottomLeft.Y == bottomRight.Y && topRight.Y == topLeft.Y && bottomLeft.X == topLeft.X && bottomRight.X == topRight.X)
      {
        CurrentSubpath = Subpath.Rectangle(bounds);
      }
      else
      {
        CurrentSubpath = Subpath.Quad(topLeft, topRight, bottomRight, bottomLeft, bounds);
      }
      // Pushed at once, so the rectangle is already in CurrentPath and CurrentSubpath restarts at
      // its start point for the next instruction.
      PushCurrentSubpath();

      return state;
    }

    protected override IGraphicsState OnPathCloseAndStrokeOperator(PathCloseAndStrokeOperator op, IGraphicsState state)
    {
      // Runs the close handler and then the stroke handler with singleton instances, so the
      // combined instruction follows the same steps as the two separate ones.
      state = OnPathCloseOperator(PathCloseOperator.Instance, state);
      return OnPathStrokeOperator(PathStrokeOperator.Instance, state);
    }

    protected override IGraphicsState OnPathCloseFillAndStrokeOperator(PathCloseFillAndStrokeOperator op, IGraphicsState state)
    {
      state = OnPathCloseOperator(PathCloseOperator.Instance, state);
      // The combined instruction's filling rule is carried into a new fill-and-stroke instruction.
      return OnPathFillAndStrokeOperator(PathFillAndStrokeOperator.Create(op.FillingRule), state);
    }

    protected override IGraphicsState OnPathFillAndStrokeOperator(PathFillAndStrokeOperator op, IGraphicsState state)
    {
      return BuildPathObject(stroke: true, fillingRule: op.FillingRule, state);
    }

    protected override IGraphicsState OnPathFillOperator(PathFillOperator op, IGraphicsState state)
    {
      return BuildPathObject(stroke: false, fillingRule: op.FillingRule, state);
    }

    protected override IGraphicsState OnPathNoStrokeNoFillOperator(PathNoStrokeNoFillOperator op, IGraphicsState state)
    {
      // Ends the path without painting: neither pen nor brush is taken, so only a pending clip has
      // an effect.
      return BuildPathObject(stroke: false, fillingRule: FillingRule.None, state);
    }

    protected override IGraphicsState OnPathStrokeOperator(PathStrokeOperator op, IGraphicsState state)
    {
      return BuildPathObject(stroke: true, fillingRule: FillingRule.None, state);
    }

    /// <summary>
    /// Marked-content instructions inside a path throw InvalidDataException instead of abandoning
    /// the build.
    /// </summary>
    protected override IGraphicsState OnBeginMarkedContentOperator(BeginMarkedContentOperator op, IGraphicsState state) => ThrowUnexpectedMarkedContentOperator();

    protected override IGraphicsState OnBeginPropertiesMarkedContentOperator(BeginPropertiesMarkedContentOperator op, IGraphicsState state) => ThrowUnexpectedMarkedContentOperator();

    /// <summary>
    /// The instructions from here on that call AbandonBuild end the attempt: Result becomes Abandon
    /// and no object can be built.
    /// </summary>
    protected override IGraphicsState OnBeginTextOperator(BeginTextOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnCharacterSpacingOperator(CharacterSpacingOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillCMYK(ColorFillCMYK op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillColorSpace(ColorFillColorSpace op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillFromColorSpace(ColorFillFromColorSpace op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillFromColorSpaceComplex(ColorFillFromColorSpaceComplex op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillGray(ColorFillGray op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorFillRGB(ColorFillRGB op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeCMYK(ColorStrokeCMYK op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeColorSpace(ColorStrokeColorSpace op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeFromColorSpace(ColorStrokeFromColorSpace op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeFromColorSpaceComplex(ColorStrokeFromColorSpaceComplex op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeGray(ColorStrokeGray op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnColorStrokeRGB(ColorStrokeRGB op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnConcatenateMatrixOperator(ConcatenateMatrixOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnDrawObjectOperator(DrawObjectOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnEndMarkedContentOperator(EndMarkedContentOperator op, IGraphicsState state) => ThrowUnexpectedMarkedContentOperator();

    protected override IGraphicsState OnEndTextOperator(EndTextOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnGraphicsStateParameterOperator(GraphicsStateParameterOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnHorizontalScalingOperator(HorizontalScalingOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnInlineImageOperator(InlineImageOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnMarkedContentPointOperator(MarkedContentPointOperator op, IGraphicsState state) => ThrowUnexpectedMarkedContentOperator();

    protected override IGraphicsState OnMoveTextPositionAndSetLeadingOperator(MoveTextPositionAndSetLeadingOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnMoveTextPositionOperator(MoveTextPositionOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnMoveToNextLineOperator(MoveToNextLineOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnMoveToNextLineShowTextOperator(MoveToNextLineShowTextOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator(MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPathLineCapStyleOperator(PathLineCapStyleOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPathLineDashPatternOperator(PathLineDashPatternOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPathLineJoinStyleOperator(PathLineJoinStyleOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPathLineMiterLimitOperator(PathLineMiterLimitOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPathStrokeWidthOperator(PathStrokeWidthOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnPropertiesMarkedContentPointOperator(PropertiesMarkedContentPointOperator op, IGraphicsState state) => ThrowUnexpectedMarkedContentOperator();

    protected override IGraphicsState OnRestoreGraphicStateOperator(RestoreGraphicStateOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnSaveGraphicStateOperator(SaveGraphicStateOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnShowTextOperator(ShowTextOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnShowTextWithPositioningOperator(ShowTextWithPositioningOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnTextFontAndSizeOperator(TextFontAndSizeOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnTextLeadingOperator(TextLeadingOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnTextMatrixOperator(TextMatrixOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnTextRenderingModeOperator(TextRenderingModeOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnTextRiseOperator(TextRiseOperator op, IGraphicsState state) => AbandonBuild(state);

    protected override IGraphicsState OnWordSpacingOperator(WordSpacingOperator op, IGraphicsState state) => AbandonBuild(state);

    #endregion Protected Methods

    #region Internal Methods

    /// <summary>
    /// Factory for a path that opens with a move-to; the instruction is processed at once, so the
    /// returned builder already holds a current subpath.
    /// </summary>
    internal static PathObjectBuilder Create(IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, PathMoveToOperator op)
    {
      if (op == null) throw new ArgumentNullException("op");

      var builder = new PathObjectBuilder(pageSpace, state, markedContentScope);
      builder.Process(op);
      return builder;
    }

    /// <summary>
    /// Factory for a path that opens with a rectangle, which is already pushed into CurrentPath
    /// when this returns.
    /// </summary>
    internal static PathObjectBuilder Create(IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, PathRectOperator op)
    {
      if (op == null) throw new ArgumentNullException("op");

      var builder = new PathObjectBuilder(pageSpace, state, markedContentScope);
      builder.Process(op);
      return builder;
    }

    /// <summary>
    /// Subpaths are linked from the newest node back through Previous, so pushing them on a stack
    /// and enumerating it yields the oldest first. For nodes A, B and C with C newest, the pushes
    /// are C, B, A and the result runs A, B, C.
    /// </summary>
    private static IEnumerable<Subpath> ExtractSubpaths(Path.SubpathNode subpathNode)
    {
      var stack = new Stack<Subpath>();
      for (var node = subpathNode; node != null; node = node.Previous)
      {
        stack.Push(node.Value);
      }
      return stack;
    }

    /// <summary>
    /// Same reversal for segments: walking Previous from the newest segment gives a sequence from
    /// the subpath's first segment to its last.
    /// </summary>
    private static IEnumerable<Segment> ExtractSegments(Segment segment)
    {
      var stack = new Stack<Segment>();
      for (var segmentToUse = segment; segmentToUse != null; segmentToUse = segmentToUse.Previous)
      {
        stack.Push(segmentToUse);
      }
      return stack;
    }

    private static ReadOnlyCollection<SubpathObject> CreateSubpathObjects(Path.SubpathNode subpathNode)
    {
      // Each subpath keeps its closed flag, and its segments are reached from CurrentSegment, the
      // newest one, which is walked backward into order.
      return new ReadOnlyCollection<SubpathObject>(ExtractSubpaths(subpathNode)
        .Select(item => new SubpathObject(item.IsClosed, CreateSegmentObjects(item.CurrentSegment)))
        .ToList());
    }

    private static ReadOnlyCollection<SegmentObject> CreateSegmentObjects(Segment firstSegment)
    {
      // Maps each internal segment kind to its public object; an unrecognised kind throws
      // NotSupportedException.
      return new ReadOnlyCollection<SegmentObject>(ExtractSegments(firstSegment)
        .Select(item =>
        {
          if (item is Segment.LineSegment line) return new LineSegmentObject(line.From, line.To);
          // The cast gives the lambda the common return type SegmentObject, since the branches
          // return different concrete types.
          if (item is Segment.RectangleSegment rectangle) return (SegmentObject)new RectangleSegmentObject(rectangle.Bounds);
          if (item is Segment.QuadraticSegment quad) return new QuadraticSegmentObject(quad.TopLeft, quad.TopRight, quad.BottomRight, quad.BottomLeft, quad.Bounds);
          if (item is Segment.CubicBezierCurveSegment bezier) return new CubicBezierCurveSegmentObject(bezier.StartPoint, bezier.ControlPoint1, bezier.ControlPoint2, bezier.EndPoint);
          if (item is Segment.QuadraticBezierCurveSegment quadraticBezier) return new QuadraticBezierCurveSegmentObject(quadraticBezier.StartPoint, quadraticBezier.ControlPoint, quadraticBezier.EndPoint);
          throw new NotSupportedException();
        })
        .ToList());
    }

    /// <summary>
    /// Explicit interface member returning the same object as Build(), with the same throwing
    /// rules.
    /// </summary>
    IGraphicsObject IIncrementalGraphicsObjectBuilder.Build() => Build();

    #endregion Internal Methods

    #region Private Methods

    /// <summary>
    /// Appends the subpath to the path, creating it from Path.Empty on the first push. It then
    /// restarts CurrentSubpath at the pushed subpath's start point so later instructions keep a
    /// current point. It does nothing when there is no subpath.
    /// </summary>
    private void PushCurrentSubpath()
    {
      var subpath = CurrentSubpath;
      if (subpath == null) return;

      CurrentPath = (CurrentPath ?? Path.Empty).AddSubpath(subpath);
      CurrentSubpath = Subpath.StartAt(subpath.StartPoint);
    }

    private void PushCurrentSubpathIfClosed()
    {
      // Only a subpath marked closed is pushed; an open one keeps growing.
      if (CurrentSubpath?.IsClosed == true) PushCurrentSubpath();
    }

    private IGraphicsState BuildPathObject(bool stroke, FillingRule fillingRule, IGraphicsState state)
    {
      // The subpath in progress is pushed first so it is part of the painted path.
      PushCurrentSubpath();

      // Throws when nothing was ever pushed into the path.
      var path = EnsureCurrentPathExists();

      var newState = state;

      if (!path.IsEmpty)
      {
        // The pen is read from the graphics state only for stroking instructions, and the brush
        // only when a filling rule is given, so the unused one stays null.
        var pen = stroke ? State.GetPen() : null;
        var brush = fillingRule == FillingRule.None ? null : State.GetFillBrush();

        var subpathObjects = CreateSubpathObjects(path.CurrentSubpathNode);
        // With neither pen nor brush, as for the no-paint instruction, no object is produced but
        // the state still moves to Build.
        if (pen != null || brush != null)
        {
          // The clip stored in the object is the one in force before this path's own clipping
          // instruction, which only affects what follows.
          Result = BuildResult.Build(new PathObject(pen, brush, fillingRule, MarkedContentScope, state.CurrentClippingPath, subpathObjects));
        }
        else
        {
          Result = BuildResult.Build();
        }

        // The pending clip is applied after the object is built, and the resulting state is
        // returned to the visitor.
        newState = ApplyPendingClippingPath(state, subpathObjects);
      }
      else
      {
        // An empty path produces nothing and drops any pending clip.
        PendingClippingRule = default(FillingRule?);
        Result = BuildResult.Build();
      }

      // Cleared so that no path data outlives the painting step.
      CurrentPath = null;
      CurrentSubpath = null;

      return newState;
    }

    private IGraphicsState ApplyPendingClippingPath(IGraphicsState state, ReadOnlyCollection<SubpathObject> subpathObjects)
    {
      // Intersects the current clip, or ClippingPath.Empty when none is set, with the subpaths
      // under the pending rule. The rule is cleared first, so it is applied once.
      var pendingClippingRule = PendingClippingRule;
      if (pendingClippingRule == null) return state;

      PendingClippingRule = default(FillingRule?);
      var intersection = (state.CurrentClippingPath ?? ClippingPath.Empty).Intersect(pendingClippingRule.Value, subpathObjects);
      return state.SetCurrentClippingPath(intersection);
    }

    private IGraphicsState AbandonBuild(IGraphicsState state)
    {
      // The collected path is not cleared; Build() now throws, since Abandon carries no object.
      Result = BuildResult.Abandon;
      return state;
    }

    private static IGraphicsState ThrowUnexpectedMarkedContentOperator()
    {
      throw new InvalidDataException("Marked content operator is not allowed in path construction.");
    }

    private Subpath EnsureCurrentSubpathExists()
    {
      // A null subpath means no move-to or rectangle has set a current point.
      return CurrentSubpath ?? throw new InvalidOperationException("The current point is undefined.");
    }

    private Path EnsureCurrentPathExists()
    {
      // Null here means no subpath was pushed before painting.
      return CurrentPath ?? throw new InvalidOperationException("The current path is undefined.");
    }

    #endregion Private Methods
  }
}
