/*
 * Turns a page's content stream operators, fed one at a time, into collected page content while
 * tracking the graphics state and the nesting of marked content sections. Each operator enters
 * through Process, is dispatched by the nested visitor to the matching virtual On handler, and the
 * state that handler returns becomes the shared State for the next operator. Path and text
 * operators are routed through at most one incremental builder at a time; when that builder
 * finishes, its object is filed into the typed result lists, while drawn external objects and
 * inline images are filed directly. Callers feed every operator in order through Process and then
 * call EndContentStream to check that each opened marked content section was closed.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Diagnostics;
  using System.IO;

  /// <summary>
  /// Derived classes override the On handlers to change how single operators are treated. A handler
  /// receives the state in force before its operator and returns the state after it; the visitor
  /// assigns that return value to State, so a handler that set State itself would have it
  /// overwritten.
  /// </summary>
  internal abstract class PageContentOperatorProcessorBase
  {
    /// <summary>
    /// Document and page may be null here: Document is only used through a null-conditional call,
    /// and Page is only passed on to the external object selector. The marked content scope is not
    /// checked either; whatever is passed, null included, becomes both the starting and the bottom
    /// scope, and marked content ends are counted relative to it.
    /// </summary>
    protected PageContentOperatorProcessorBase(
      PdfDocument document,
      IResourceProvider resourceProvider,
      IPageSpace pageSpace,
      IndirectObjectReference context,
      IGraphicsState state,
      MarkedContentScope markedContentScope,
      Page page)
    {
      this.Document = document;
      this.ResourceProvider = resourceProvider == null ? throw new ArgumentNullException(nameof(resourceProvider)) : resourceProvider;
      this.PageSpace = pageSpace == null ? throw new ArgumentNullException(nameof(pageSpace)) : pageSpace;
      this.Context = context == null ? throw new ArgumentNullException(nameof(context)) : context;
      this.State = state == null ? throw new ArgumentNullException(nameof(state)) : state;
      this.Page = page;
      this.CurrentScope = markedContentScope;
      this.InitialScope = markedContentScope;
      // The read-only views wrap the private lists rather than copy them, so items added later
      // show through. The lists already exist at this point because property initializers run
      // before the constructor body.
      this.HeaderFragments = new ReadOnlyCollection<Header>(this.HeaderCollection);
      this.FooterFragments = new ReadOnlyCollection<Footer>(this.FooterCollection);
      this.Images = new ReadOnlyCollection<Image>(this.ImageCollection);
      this.InlineImages = new ReadOnlyCollection<InlineImage>(this.InlineImageCollection);
      this.PathObjects = new ReadOnlyCollection<PathObject>(this.PathObjectCollection);
      this.TextObjects = new ReadOnlyCollection<TextObject>(this.TextObjectCollection);
      this.Watermarks = new ReadOnlyCollection<Watermark>(this.WatermarkCollection);
      this.ContentItems = new ReadOnlyCollection<IContentItem>(this.ContentItemCollection);
      // Process reaches the On handlers only through this visitor, which keeps a reference to this
      // instance.
      this.Visitor = new OperatorVisitor(this);
    }

    protected IndirectObjectReference Context { get; }
    protected PdfDocument Document { get; }
    protected MarkedContentScope InitialScope { get; }
    protected IPageSpace PageSpace { get; }
    protected IResourceProvider ResourceProvider { get; }
    /// <summary>
    /// Set while a path or text object is being assembled, and cleared by
    /// TryRunOnCurrentObjectBuilder once the builder reports Build, Ignore, Recover or Abandon.
    /// While it is set, every operator is offered to it first.
    /// </summary>
    protected IIncrementalGraphicsObjectBuilder CurrentObjectBuilder { get; private set; }
    protected Page Page { get; }

    /// <summary>
    /// Holds every collected item, marked content points included, in the order they were added;
    /// each typed view below holds one subset of it.
    /// </summary>
    internal ReadOnlyCollection<IContentItem> ContentItems { get; }
    internal ReadOnlyCollection<Header> HeaderFragments { get; }
    internal ReadOnlyCollection<Footer> FooterFragments { get; }
    internal ReadOnlyCollection<Image> Images { get; }
    internal ReadOnlyCollection<InlineImage> InlineImages { get; }
    internal ReadOnlyCollection<PathObject> PathObjects { get; }
    internal ReadOnlyCollection<TextObject> TextObjects { get; }
    internal ReadOnlyCollection<Watermark> Watermarks { get; }
    /// <summary>
    /// Written by the visitor after each operator with the handler's return value. After a builder
    /// has handled an operator, this is the builder's own State.
    /// </summary>
    internal IGraphicsState State { get; private protected set; }

    private List<IContentItem> ContentItemCollection { get; } = new List<IContentItem>();
    private List<Header> HeaderCollection { get; } = new List<Header>();
    private List<Footer> FooterCollection { get; } = new List<Footer>();
    private List<Image> ImageCollection { get; } = new List<Image>();
    private List<InlineImage> InlineImageCollection { get; } = new List<InlineImage>();
    private List<PathObject> PathObjectCollection { get; } = new List<PathObject>();
    private List<TextObject> TextObjectCollection { get; } = new List<TextObject>();
    private List<Watermark> WatermarkCollection { get; } = new List<Watermark>();
    /// <summary>
    /// Innermost open marked content section. Each begin operator makes a new scope whose parent is
    /// the old one, and each end operator moves back to that parent.
    /// </summary>
    private MarkedContentScope CurrentScope { get; set; }
    private OperatorVisitor Visitor { get; }

    /// <summary>
    /// When a builder is active and reports Continue or Build, the builder's state is returned as
    /// is. Otherwise the operator is applied to the state, which is already the builder's state if
    /// a builder just finished with Ignore or Recover. Every graphics and text state setter below
    /// follows this same pattern.
    /// </summary>
    protected virtual IGraphicsState OnPathLineCapStyleOperator(PathLineCapStyleOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnPathLineDashPatternOperator(PathLineDashPatternOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnPathLineJoinStyleOperator(PathLineJoinStyleOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnPathLineMiterLimitOperator(PathLineMiterLimitOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnPathStrokeWidthOperator(PathStrokeWidthOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    /// <summary>
    /// This setter and the two color space setters also receive the resource provider and context,
    /// since their operands name page resources rather than carry the values themselves.
    /// </summary>
    protected virtual IGraphicsState OnGraphicsStateParameterOperator(GraphicsStateParameterOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op, this.ResourceProvider, this.Context);

    protected virtual IGraphicsState OnConcatenateMatrixOperator(ConcatenateMatrixOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    /// <summary>
    /// Save and restore take the same path, so while a builder is active it decides first whether
    /// they belong to the object being assembled.
    /// </summary>
    protected virtual IGraphicsState OnRestoreGraphicStateOperator(RestoreGraphicStateOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnSaveGraphicStateOperator(SaveGraphicStateOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorFillCMYK(ColorFillCMYK op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorFillColorSpace(ColorFillColorSpace op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op, this.ResourceProvider, this.Context);

    protected virtual IGraphicsState OnColorFillFromColorSpace(ColorFillFromColorSpace op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorFillFromColorSpaceComplex(ColorFillFromColorSpaceComplex op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorFillGray(ColorFillGray op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorFillRGB(ColorFillRGB op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorStrokeCMYK(ColorStrokeCMYK op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorStrokeColorSpace(ColorStrokeColorSpace op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op, this.ResourceProvider, this.Context);

    protected virtual IGraphicsState OnColorStrokeFromColorSpace(ColorStrokeFromColorSpace op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorStrokeFromColorSpaceComplex(
      ColorStrokeFromColorSpaceComplex op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorStrokeGray(ColorStrokeGray op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnColorStrokeRGB(ColorStrokeRGB op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnCharacterSpacingOperator(CharacterSpacingOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnHorizontalScalingOperator(HorizontalScalingOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnTextFontAndSizeOperator(TextFontAndSizeOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnTextLeadingOperator(TextLeadingOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnTextRenderingModeOperator(TextRenderingModeOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnTextRiseOperator(TextRiseOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    protected virtual IGraphicsState OnWordSpacingOperator(WordSpacingOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : state.Apply(op);

    /// <summary>
    /// If an active builder consumes the operator, the scope is left unchanged here.
    /// </summary>
    protected virtual IGraphicsState OnBeginMarkedContentOperator(
      BeginMarkedContentOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      // Pushes a scope without properties whose parent is the current scope.
      this.CurrentScope = MarkedContentScope.Create(op.Name, null, this.CurrentScope);
      return state;
    }

    protected virtual IGraphicsState OnBeginPropertiesMarkedContentOperator(
      BeginPropertiesMarkedContentOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;

      // The properties operand is passed together with the resource provider and context, which
      // lets Create look up a property list given by name.
      this.CurrentScope = MarkedContentScope.Create(
        op.Name,
        op.Properties,
        this.ResourceProvider,
        this.Context,
        this.CurrentScope);

      return state;
    }

    protected virtual IGraphicsState OnEndMarkedContentOperator(
      EndMarkedContentOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      // Comparing with the initial scope rather than with null makes any end operator that would
      // pop below the starting scope an error, even when processing started inside an outer
      // section. Example: starting at scope S, a begin followed by an end returns to S; a second
      // end throws.
      if (this.CurrentScope == this.InitialScope) throw new InvalidDataException("Unmatched EMC operator.");
      this.CurrentScope = this.CurrentScope.Parent;
      return state;
    }

    protected virtual IGraphicsState OnMarkedContentPointOperator(
      MarkedContentPointOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      // Points open no scope; they are recorded as items tagged with the current scope, and
      // AddContentItem keeps no typed list for them, so they appear only in ContentItems.
      this.AddContentItem(new MarkedContentPoint(op.Name, null, this.CurrentScope));
      return state;
    }

    protected virtual IGraphicsState OnPropertiesMarkedContentPointOperator(
      PropertiesMarkedContentPointOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      this.AddContentItem(new MarkedContentPoint(op.Name, op.Properties, this.CurrentScope));
      return state;
    }

    protected virtual IGraphicsState OnBeginTextOperator(BeginTextOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      if (this.CurrentObjectBuilder != null) throw new InvalidOperationException("A graphics object builder is already set.");
      // The handler returns the new builder's state so that later operators see it. Example: if a
      // path builder is active when text begins and it reports Recover, the path is built and
      // added, the builder is cleared, and this line starts the text builder for the same
      // operator.
      this.CurrentObjectBuilder = TextObjectBuilder.Create(this.ResourceProvider, this.PageSpace, this.Context, state, op, this.CurrentScope);
      return this.CurrentObjectBuilder.State;
    }

    protected virtual IGraphicsState OnInlineImageOperator(InlineImageOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      // The current transformation matrix places the image's unit square on the page, so its
      // translation and scale entries give the image box; rotation or skew entries are not used
      // for the box. Example: scale 200 by 100 with translation (50, 700) gives a box from 50,
      // 700, 200 and 100, then converted to page space.
      var imageSpaceControlPoints = state.CurrentTransformationMatrix;
      var zeroOnePageSpaceBoundingBox = new PdfRectangle(
        imageSpaceControlPoints.TranslateX,
        imageSpaceControlPoints.TranslateY,
        imageSpaceControlPoints.ScaleX,
          imageSpaceControlPoints.ScaleY).ToPageSpace(this.PageSpace);

      string altText = null;
      // With no document, altText stays null. The lookup's returned flag is not used, so altText
      // is whatever the lookup leaves in the out parameter.
      this.Document?.TryGetTaggedPdfAlternateDescription(this.Context, this.CurrentScope, out altText);

      // Inline images are finished in one step: clip path and fill alpha are read from the state
      // now, and the state is returned unchanged.
      this.AddInlineImage(
        new InlineImage(
          zeroOnePageSpaceBoundingBox,
          imageSpaceControlPoints.ToPageSpace(this.PageSpace),
          op.Dictionary,
          op.Data,
          this.CurrentScope,
          state.CurrentClippingPath,
          state.FillAlpha,
          altText));
      return state;
    }

    protected virtual IGraphicsState OnDrawObjectOperator(DrawObjectOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      if (this.CurrentObjectBuilder != null) throw new InvalidOperationException("A graphics object builder is already set.");

      // If the selector finds no builder for the named object, the operator is dropped and the
      // state is returned unchanged.
      if (!ExternalObjectBuilderSelector.TrySelect(
        this.ResourceProvider, this.PageSpace, this.Context, state, this.CurrentScope, this.Page, op, out var currentBuilder)) return state;

      // The external object is built at once instead of being kept as CurrentObjectBuilder. Its
      // items go through AddContentItem, which files each by type and throws NotSupportedException
      // on a type it doesn't handle, and the state left after the object replaces the current one.
      currentBuilder.Build();
      foreach (var item in currentBuilder.ContentItems) this.AddContentItem(item);
      return currentBuilder.State;
    }

    /// <summary>
    /// End of text has to be taken by an active builder. With no builder, or one that reports
    /// Ignore, Recover or Abandon, it throws through ThrowUnexpectedOperator.
    /// </summary>
    protected virtual IGraphicsState OnEndTextOperator(EndTextOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrThrowUnexpected(op, state);

    /// <summary>
    /// Text positioning and showing operators only have an effect inside an active builder; with
    /// none they are dropped and the state passes through unchanged.
    /// </summary>
    protected virtual IGraphicsState OnMoveTextPositionAndSetLeadingOperator(MoveTextPositionAndSetLeadingOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnMoveTextPositionOperator(MoveTextPositionOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnMoveToNextLineOperator(MoveToNextLineOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnMoveToNextLineShowTextOperator(MoveToNextLineShowTextOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator(
      MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    /// <summary>
    /// Curve, line, close, clip and painting operators are likewise dropped when no builder is
    /// running; only move-to and rectangle can start a path.
    /// </summary>
    protected virtual IGraphicsState OnPathBezierCurveWithDualControlPointOperator(
      PathBezierCurveWithDualControlPointOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathBezierCurveWithEndControlPointOperator(PathBezierCurveWithEndControlPointOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathBezierCurveWithStartControlPointOperator(PathBezierCurveWithStartControlPointOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathClippingOperator(PathClippingOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathCloseAndStrokeOperator(PathCloseAndStrokeOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathCloseFillAndStrokeOperator(PathCloseFillAndStrokeOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathCloseOperator(PathCloseOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathFillAndStrokeOperator(PathFillAndStrokeOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathFillOperator(PathFillOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathLineToOperator(PathLineToOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathMoveToOperator(PathMoveToOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      if (this.CurrentObjectBuilder != null) throw new InvalidOperationException("A graphics object builder is already set.");
      // Move-to starts a path builder that takes this operator as its first step. If an earlier
      // builder ended with Ignore or Recover it was cleared above, so the new path begins with
      // this same operator.
      this.CurrentObjectBuilder = PathObjectBuilder.Create(this.PageSpace, state, this.CurrentScope, op);
      return this.CurrentObjectBuilder.State;
    }

    protected virtual IGraphicsState OnPathNoStrokeNoFillOperator(PathNoStrokeNoFillOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnPathRectOperator(PathRectOperator op, IGraphicsState state)
    {
      if (this.TryRunOnCurrentObjectBuilder(op, ref state)) return state;
      if (this.CurrentObjectBuilder != null) throw new InvalidOperationException("A graphics object builder is already set.");
      // Rectangle starts a path in the same way as move-to, passing the rectangle operator as the
      // first step.
      this.CurrentObjectBuilder = PathObjectBuilder.Create(this.PageSpace, state, this.CurrentScope, op);
      return this.CurrentObjectBuilder.State;
    }

    protected virtual IGraphicsState OnPathStrokeOperator(PathStrokeOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnShowTextOperator(ShowTextOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnShowTextWithPositioningOperator(ShowTextWithPositioningOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    protected virtual IGraphicsState OnTextMatrixOperator(TextMatrixOperator op, IGraphicsState state) =>
      this.RunOnCurrentObjectBuilderOrIgnore(op, state);

    /// <summary>
    /// Adds an content item.
    /// </summary>
    /// <param name="image">The <see cref="Image"/> object.</param>
    protected void AddImage(Image image)
    {
      // Each typed adder checks null only to report its own parameter name; AddContentItem does
      // the filing.
      if (image == null) throw new ArgumentNullException(nameof(image));
      this.AddContentItem(image);
    }

    /// <summary>
    /// Adds an content item.
    /// </summary>
    /// <param name="inlineImage">The <see cref="InlineImage"/> object.</param>
    protected void AddInlineImage(InlineImage inlineImage)
    {
      if (inlineImage == null) throw new ArgumentNullException(nameof(inlineImage));
      this.AddContentItem(inlineImage);
    }

    /// <summary>
    /// Adds an content item.
    /// </summary>
    /// <param name="pathObject">The <see cref="PathObject"/> object.</param>
    protected void AddPathObject(PathObject pathObject)
    {
      if (pathObject == null) throw new ArgumentNullException(nameof(pathObject));
      this.AddContentItem(pathObject);
    }

    /// <summary>
    /// Adds an content item.
    /// </summary>
    /// <param name="textObject">The <see cref="TextObject"/> object.</param>
    protected void AddTextObject(TextObject textObject)
    {
      if (textObject == null) throw new ArgumentNullException(nameof(textObject));
      this.AddContentItem(textObject);
    }

    /// <summary>
    /// Adds an content item.
    /// </summary>
    /// <param name="watermark">The <see cref="Watermark"/> object.</param>
    protected void AddWatermark(Watermark watermark)
    {
      if (watermark == null) throw new ArgumentNullException(nameof(watermark));
      this.AddContentItem(watermark);
    }

    /// <summary>
    /// Headers, footers, images and watermarks are never created in this class, so they reach the
    /// lists only through these adders or as items of a drawn external object.
    /// </summary>
    protected void AddHeader(Header header)
    {
      if (header == null) throw new ArgumentNullException(nameof(header));
      this.AddContentItem(header);
    }

    protected void AddFooter(Footer footer)
    {
      if (footer == null) throw new ArgumentNullException(nameof(footer));
      this.AddContentItem(footer);
    }

    /// <summary>
    /// Typed to return IGraphicsState so it can stand in a conditional expression. The name in the
    /// message comes from the type argument, so a call that passes a variable typed
    /// PageContentOperator names that base type.
    /// </summary>
    protected IGraphicsState ThrowUnexpectedOperator<T>(T op)
      where T : PageContentOperator
      => throw new InvalidOperationException($"Unexpected operator {typeof(T).FullName} in the current context.");

    /// <summary>
    /// Call once after the last operator. It checks only marked content balance: a begin with no
    /// matching end leaves the current scope one level above the initial one, and this throws.
    /// </summary>
    protected void EndContentStream()
    {
      if (this.CurrentScope != this.InitialScope)
        throw new InvalidDataException("Content stream ended with an unclosed marked content sequence.");
    }

    [DebuggerStepThrough]
    internal void Process(PageContentOperator op)
    {
      if (op == null) throw new ArgumentNullException(nameof(op));
      // Accept calls back the visitor method for the operator's concrete type, which runs the
      // matching On handler and stores its result in State.
      op.Accept(this.Visitor);
    }

    /// <summary>
    /// Returns the builder's state when the operator was consumed; otherwise the throw helper is
    /// reached.
    /// </summary>
    private IGraphicsState RunOnCurrentObjectBuilderOrThrowUnexpected(PageContentOperator op, IGraphicsState state) =>
      this.TryRunOnCurrentObjectBuilder(op, ref state) ? state : this.ThrowUnexpectedOperator(op);

    /// <summary>
    /// Returns the state the builder left even when it ended with Ignore, Recover or Abandon; in
    /// those cases the operator itself is not applied again.
    /// </summary>
    private IGraphicsState RunOnCurrentObjectBuilderOrIgnore(PageContentOperator op, IGraphicsState state)
    {
      this.TryRunOnCurrentObjectBuilder(op, ref state);
      return state;
    }

    /// <summary>
    /// Offers the operator to the active builder and reports whether it was consumed. Once Process
    /// returns, the state is replaced with the builder's state, whatever the result. Continue keeps
    /// the builder and returns true. Build, Ignore and Recover all finish the builder and add its
    /// object when one is produced, but only Build counts as consumed, so with Ignore or Recover
    /// the caller handles the same operator again with no builder. Abandon drops the builder
    /// without building and returns false.
    /// </summary>
    private bool TryRunOnCurrentObjectBuilder(PageContentOperator op, ref IGraphicsState state)
    {
      var currentBuilder = this.CurrentObjectBuilder;
      if (currentBuilder == null) return false;
      var currentBuilderProcessResult = currentBuilder.Process(op);
      state = currentBuilder.State;
      bool result;
      switch (currentBuilderProcessResult)
      {
        case IncrementalGraphicsObjectBuilderProcessResult.Continue: return true;
        case IncrementalGraphicsObjectBuilderProcessResult.Build:
        case IncrementalGraphicsObjectBuilderProcessResult.Ignore:
        case IncrementalGraphicsObjectBuilderProcessResult.Recover:
          // A null result from Build means nothing is added, while the builder is still cleared
          // below.
          result = currentBuilderProcessResult == IncrementalGraphicsObjectBuilderProcessResult.Build;
          if (currentBuilder is PathObjectBuilder pathObjectBuilder)
          {
            var pathObject = pathObjectBuilder.Build();
            if (pathObject != null) this.AddPathObject(pathObject);
          }
          else if (currentBuilder is TextObjectBuilder textObjectBuilder)
          {
            var textObject = textObjectBuilder.Build();
            if (textObject != null) this.AddTextObject(textObject);
          }
          else throw new NotSupportedException();
          break;
        case IncrementalGraphicsObjectBuilderProcessResult.Abandon:
          result = false;
          break;
        default: throw new NotSupportedException();
      }
      // Cleared for every finished result, so the next start operator can create a fresh builder.
      this.CurrentObjectBuilder = null;
      return result;
    }

    /// <summary>
    /// Each item goes into its type's list and then into the combined list, so ContentItems keeps
    /// arrival order across types. Cases are tested in order and the first match wins; an unknown
    /// type throws before either list is touched.
    /// </summary>
    private void AddContentItem(IContentItem contentItem)
    {
      if (contentItem == null) throw new ArgumentNullException(nameof(contentItem));
      switch (contentItem)
      {
        case Header header:
          this.HeaderCollection.Add(header);
          break;
        case Footer footer:
          this.FooterCollection.Add(footer);
          break;
        case Image image:
          this.ImageCollection.Add(image);
          break;
        case InlineImage inlineImage:
          this.InlineImageCollection.Add(inlineImage);
          break;
        case PathObject pathObject:
          this.PathObjectCollection.Add(pathObject);
          break;
        case TextObject textObject:
          this.TextObjectCollection.Add(textObject);
          break;
        case Watermark watermark:
          this.WatermarkCollection.Add(watermark);
          break;
        // Marked content points join only the combined list.
        case MarkedContentPoint _:
          break;
        default: throw new NotSupportedException();
      }
      this.ContentItemCollection.Add(contentItem);
    }

    /// <summary>
    /// Bridges each operator's Accept call to the owner's handler. Being nested, it can call the
    /// protected handlers and use the private protected State setter. Each method group binds to
    /// the owner's virtual handler, so an override in a derived class is what runs.
    /// </summary>
    private sealed class OperatorVisitor : IPageContentOperatorVisitor
    {
      internal OperatorVisitor(PageContentOperatorProcessorBase owner)
        => this.Owner = owner;

      private PageContentOperatorProcessorBase Owner { get; }

      /// <summary>
      /// Shared by every visit method, so the null checks and the write-back of State happen in one
      /// place.
      /// </summary>
      private void RunOperator<T>(T op, Func<T, IGraphicsState, IGraphicsState> runner)
        where T : PageContentOperator
      {
        if (op == null) throw new ArgumentNullException(nameof(op));
        if (runner == null) throw new ArgumentNullException(nameof(runner));
        // If the handler throws, State is not assigned and keeps its value from before the
        // operator, though scope or builder changes made before the throw remain.
        this.Owner.State = runner(op, this.Owner.State);
      }

      /// <summary>
      /// Each visit method only chooses the handler; the work is in RunOperator and the On methods.
      /// </summary>
      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginMarkedContentOperator(BeginMarkedContentOperator op) =>
        this.RunOperator(op, this.Owner.OnBeginMarkedContentOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginPropertiesMarkedContentOperator(BeginPropertiesMarkedContentOperator op) =>
        this.RunOperator(op, this.Owner.OnBeginPropertiesMarkedContentOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginTextOperator(BeginTextOperator op) =>
        this.RunOperator(op, this.Owner.OnBeginTextOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitCharacterSpacingOperator(CharacterSpacingOperator op) =>
        this.RunOperator(op, this.Owner.OnCharacterSpacingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillCMYK(ColorFillCMYK op) =>
        this.RunOperator(op, this.Owner.OnColorFillCMYK);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillColorSpace(ColorFillColorSpace op) =>
        this.RunOperator(op, this.Owner.OnColorFillColorSpace);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillFromColorSpace(ColorFillFromColorSpace op) =>
        this.RunOperator(op, this.Owner.OnColorFillFromColorSpace);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillFromColorSpaceComplex(ColorFillFromColorSpaceComplex op) =>
        this.RunOperator(op, this.Owner.OnColorFillFromColorSpaceComplex);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillGray(ColorFillGray op) =>
        this.RunOperator(op, this.Owner.OnColorFillGray);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillRGB(ColorFillRGB op) =>
        this.RunOperator(op, this.Owner.OnColorFillRGB);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeCMYK(ColorStrokeCMYK op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeCMYK);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeColorSpace(ColorStrokeColorSpace op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeColorSpace);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpace(ColorStrokeFromColorSpace op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeFromColorSpace);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpaceComplex(
        ColorStrokeFromColorSpaceComplex op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeFromColorSpaceComplex);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeGray(ColorStrokeGray op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeGray);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeRGB(ColorStrokeRGB op) =>
        this.RunOperator(op, this.Owner.OnColorStrokeRGB);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitConcatenateMatrixOperator(ConcatenateMatrixOperator op) =>
        this.RunOperator(op, this.Owner.OnConcatenateMatrixOperator);

      /// <summary>
      /// Drawing an external object runs through the same write-back, so the state left by the
      /// drawn object becomes State.
      /// </summary>
      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitDrawObjectOperator(DrawObjectOperator op) =>
        this.RunOperator(op, this.Owner.OnDrawObjectOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitEndMarkedContentOperator(EndMarkedContentOperator op) =>
        this.RunOperator(op, this.Owner.OnEndMarkedContentOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitEndTextOperator(EndTextOperator op) =>
        this.RunOperator(op, this.Owner.OnEndTextOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitGraphicsStateParameterOperator(GraphicsStateParameterOperator op) =>
        this.RunOperator(op, this.Owner.OnGraphicsStateParameterOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitHorizontalScalingOperator(HorizontalScalingOperator op) =>
        this.RunOperator(op, this.Owner.OnHorizontalScalingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitInlineImageOperator(InlineImageOperator op) =>
        this.RunOperator(op, this.Owner.OnInlineImageOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMarkedContentPointOperator(MarkedContentPointOperator op) =>
        this.RunOperator(op, this.Owner.OnMarkedContentPointOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveTextPositionAndSetLeadingOperator(MoveTextPositionAndSetLeadingOperator op) =>
        this.RunOperator(op, this.Owner.OnMoveTextPositionAndSetLeadingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveTextPositionOperator(MoveTextPositionOperator op) =>
        this.RunOperator(op, this.Owner.OnMoveTextPositionOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineOperator(MoveToNextLineOperator op) =>
        this.RunOperator(op, this.Owner.OnMoveToNextLineOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextOperator(MoveToNextLineShowTextOperator op) =>
        this.RunOperator(op, this.Owner.OnMoveToNextLineShowTextOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator(
        MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op) =>
        this.RunOperator(op, this.Owner.OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithDualControlPointOperator(
        PathBezierCurveWithDualControlPointOperator op) =>
        this.RunOperator(op, this.Owner.OnPathBezierCurveWithDualControlPointOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithEndControlPointOperator(
        PathBezierCurveWithEndControlPointOperator op) =>
        this.RunOperator(op, this.Owner.OnPathBezierCurveWithEndControlPointOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithStartControlPointOperator(
        PathBezierCurveWithStartControlPointOperator op) =>
        this.RunOperator(op, this.Owner.OnPathBezierCurveWithStartControlPointOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathClippingOperator(PathClippingOperator op) =>
        this.RunOperator(op, this.Owner.OnPathClippingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseAndStrokeOperator(PathCloseAndStrokeOperator op) =>
        this.RunOperator(op, this.Owner.OnPathCloseAndStrokeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseFillAndStrokeOperator(PathCloseFillAndStrokeOperator op) =>
        this.RunOperator(op, this.Owner.OnPathCloseFillAndStrokeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseOperator(PathCloseOperator op) =>
        this.RunOperator(op, this.Owner.OnPathCloseOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathFillAndStrokeOperator(PathFillAndStrokeOperator op) =>
        this.RunOperator(op, this.Owner.OnPathFillAndStrokeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathFillOperator(PathFillOperator op) =>
        this.RunOperator(op, this.Owner.OnPathFillOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineCapStyleOperator(PathLineCapStyleOperator op) =>
        this.RunOperator(op, this.Owner.OnPathLineCapStyleOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineDashPatternOperator(PathLineDashPatternOperator op) =>
        this.RunOperator(op, this.Owner.OnPathLineDashPatternOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineJoinStyleOperator(PathLineJoinStyleOperator op) =>
        this.RunOperator(op, this.Owner.OnPathLineJoinStyleOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineMiterLimitOperator(PathLineMiterLimitOperator op) =>
        this.RunOperator(op, this.Owner.OnPathLineMiterLimitOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineToOperator(PathLineToOperator op) =>
        this.RunOperator(op, this.Owner.OnPathLineToOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathMoveToOperator(PathMoveToOperator op) =>
        this.RunOperator(op, this.Owner.OnPathMoveToOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathNoStrokeNoFillOperator(PathNoStrokeNoFillOperator op) =>
        this.RunOperator(op, this.Owner.OnPathNoStrokeNoFillOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathRectOperator(PathRectOperator op) =>
        this.RunOperator(op, this.Owner.OnPathRectOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathStrokeOperator(PathStrokeOperator op) =>
        this.RunOperator(op, this.Owner.OnPathStrokeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathStrokeWidthOperator(PathStrokeWidthOperator op) =>
        this.RunOperator(op, this.Owner.OnPathStrokeWidthOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPropertiesMarkedContentPointOperator(PropertiesMarkedContentPointOperator op) =>
        this.RunOperator(op, this.Owner.OnPropertiesMarkedContentPointOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitRestoreGraphicStateOperator(RestoreGraphicStateOperator op) =>
        this.RunOperator(op, this.Owner.OnRestoreGraphicStateOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitSaveGraphicStateOperator(SaveGraphicStateOperator op) =>
        this.RunOperator(op, this.Owner.OnSaveGraphicStateOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitShowTextOperator(ShowTextOperator op) =>
        this.RunOperator(op, this.Owner.OnShowTextOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitShowTextWithPositioningOperator(ShowTextWithPositioningOperator op) =>
        this.RunOperator(op, this.Owner.OnShowTextWithPositioningOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextFontAndSizeOperator(TextFontAndSizeOperator op) =>
        this.RunOperator(op, this.Owner.OnTextFontAndSizeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextLeadingOperator(TextLeadingOperator op) =>
        this.RunOperator(op, this.Owner.OnTextLeadingOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextMatrixOperator(TextMatrixOperator op) =>
        this.RunOperator(op, this.Owner.OnTextMatrixOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextRenderingModeOperator(TextRenderingModeOperator op) =>
        this.RunOperator(op, this.Owner.OnTextRenderingModeOperator);

      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextRiseOperator(TextRiseOperator op) =>
        this.RunOperator(op, this.Owner.OnTextRiseOperator);

      /// <summary>
      /// Like the other setters, word spacing is offered to an active builder first and otherwise
      /// applied to the state.
      /// </summary>
      [DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitWordSpacingOperator(WordSpacingOperator op) =>
        this.RunOperator(op, this.Owner.OnWordSpacingOperator);
    }
  }
}
