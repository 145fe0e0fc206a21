/*
 * Routes each page content operator to a handler written for its exact type and carries one
 * graphics state value from each call to the next. A caller passes an operator to VisitOperator,
 * which hands it the builder's private OperatorVisitor. Each Visit method of that visitor calls
 * RunOperator with the operator and the matching abstract On handler. RunOperator gives the
 * handler the builder's current State and stores the handler's return value as the new State.
 * Derived builders supply every handler and choose which operators fit their context, refusing the
 * others through ThrowUnexpectedOperator. State is the only value shared between calls, so
 * operators must be fed in content order for each handler to start from the state the previous one
 * left.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Abstract base whose subclasses implement one handler per operator kind. The base owns the
  /// state and the dispatch, and the visitor is private, so a subclass cannot reach it and only
  /// sees operators through its handlers.
  /// </summary>
  internal abstract class GraphicsObjectBuilder
  {
    /// <summary>
    /// Rejects a null initial state because the first handler receives State as its input. The
    /// visitor is built while this base constructor runs, before any derived constructor body. It
    /// only stores the reference, so no derived code is called at this point.
    /// </summary>
    protected GraphicsObjectBuilder ( IGraphicsState state )
    {
      if ( state == null )
        throw new ArgumentNullException ( "state" );

      this.State   = state;
      // One visitor per builder, created once and reused for every operator, so dispatching an
      // operator does not allocate a new visitor.
      this.Visitor = new OperatorVisitor ( this );
    }

    #region Public Properties

    /// <summary>
    /// Holds the state left by the last handled operator. The setter is private, but the nested
    /// OperatorVisitor can still assign it, and that is how each handler's result is stored.
    /// Subclasses can read State but change it only by returning a value from a handler.
    /// </summary>
    public IGraphicsState State { get; private set; }

    #endregion

    #region Private Members

    /// <summary>
    /// Set once in the constructor and never replaced. It connects an operator's Accept call to the
    /// On handlers.
    /// </summary>
    private IPageContentOperatorVisitor Visitor { get; }

    /// <summary>
    /// The step-through attribute makes the debugger pass over this method when stepping in, so
    /// stepping from a caller continues into the handler code.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    protected void VisitOperator ( PageContentOperator op )
    {
      // A null operator is refused before Accept is reached, so the error names the op argument
      // and no call is attempted on a null reference.
      if ( op == null )
        throw new ArgumentNullException ( "op" );

      // The visitor's Visit methods run the matching handler and store its result in State.
      // VisitOperator itself returns nothing, so callers read the new state from State once this
      // call returns.
      op.Accept ( this.Visitor );
    }

    /// <summary>
    /// Declared to return IGraphicsState only so a handler can write return
    /// ThrowUnexpectedOperator(op); it always throws and never returns. The message uses the static
    /// type T, not the runtime type. A variable declared as ShowTextOperator names that type, while
    /// the same object held in a PageContentOperator variable names the base type.
    /// </summary>
    protected IGraphicsState ThrowUnexpectedOperator<T> ( T op )
        where T : PageContentOperator
    {
      throw new InvalidOperationException ( "Unexpected operator " + typeof ( T ).FullName + " in the current context." );
    }
    #endregion

    #region Operator Callbacks
    /// <summary>
    /// Each handler takes the operator and the state left by the previous handler. Whatever it
    /// returns is stored without any check and passed to the next handler, whether that is the same
    /// object, a new one or null. Returning the given state unchanged leaves State as it was.
    /// </summary>
    protected abstract IGraphicsState OnBeginMarkedContentOperator ( BeginMarkedContentOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnBeginPropertiesMarkedContentOperator ( BeginPropertiesMarkedContentOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnBeginTextOperator ( BeginTextOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnCharacterSpacingOperator ( CharacterSpacingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillCMYK ( ColorFillCMYK op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillColorSpace ( ColorFillColorSpace op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillFromColorSpace ( ColorFillFromColorSpace op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillFromColorSpaceComplex ( ColorFillFromColorSpaceComplex op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillGray ( ColorFillGray op, IGraphicsState state );
    protected abstract IGraphicsState OnColorFillRGB ( ColorFillRGB op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeCMYK ( ColorStrokeCMYK op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeColorSpace ( ColorStrokeColorSpace op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeFromColorSpace ( ColorStrokeFromColorSpace op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeFromColorSpaceComplex ( ColorStrokeFromColorSpaceComplex op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeGray ( ColorStrokeGray op, IGraphicsState state );
    protected abstract IGraphicsState OnColorStrokeRGB ( ColorStrokeRGB op, IGraphicsState state );
    protected abstract IGraphicsState OnConcatenateMatrixOperator ( ConcatenateMatrixOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnDrawObjectOperator ( DrawObjectOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnEndMarkedContentOperator ( EndMarkedContentOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnEndTextOperator ( EndTextOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnGraphicsStateParameterOperator ( GraphicsStateParameterOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnHorizontalScalingOperator ( HorizontalScalingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnInlineImageOperator ( InlineImageOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMarkedContentPointOperator ( MarkedContentPointOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMoveTextPositionAndSetLeadingOperator ( MoveTextPositionAndSetLeadingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMoveTextPositionOperator ( MoveTextPositionOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMoveToNextLineOperator ( MoveToNextLineOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMoveToNextLineShowTextOperator ( MoveToNextLineShowTextOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator ( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathBezierCurveWithDualControlPointOperator ( PathBezierCurveWithDualControlPointOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathBezierCurveWithEndControlPointOperator ( PathBezierCurveWithEndControlPointOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathBezierCurveWithStartControlPointOperator ( PathBezierCurveWithStartControlPointOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathClippingOperator ( PathClippingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathCloseAndStrokeOperator ( PathCloseAndStrokeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathCloseFillAndStrokeOperator ( PathCloseFillAndStrokeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathCloseOperator ( PathCloseOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathFillAndStrokeOperator ( PathFillAndStrokeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathFillOperator ( PathFillOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathLineCapStyleOperator ( PathLineCapStyleOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathLineDashPatternOperator ( PathLineDashPatternOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathLineJoinStyleOperator ( PathLineJoinStyleOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathLineMiterLimitOperator ( PathLineMiterLimitOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathLineToOperator ( PathLineToOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathMoveToOperator ( PathMoveToOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathNoStrokeNoFillOperator ( PathNoStrokeNoFillOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathRectOperator ( PathRectOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathStrokeOperator ( PathStrokeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPathStrokeWidthOperator ( PathStrokeWidthOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnPropertiesMarkedContentPointOperator ( PropertiesMarkedContentPointOperator op, IGraphicsState state );
    /// <summary>
    /// Saving and restoring go through a handler like every other operator. The builder holds a
    /// single State value and no stack, so any saved states must be carried inside the value these
    /// handlers return.
    /// </summary>
    protected abstract IGraphicsState OnRestoreGraphicStateOperator ( RestoreGraphicStateOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnSaveGraphicStateOperator ( SaveGraphicStateOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnShowTextOperator ( ShowTextOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnShowTextWithPositioningOperator ( ShowTextWithPositioningOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnTextFontAndSizeOperator ( TextFontAndSizeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnTextLeadingOperator ( TextLeadingOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnTextMatrixOperator ( TextMatrixOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnTextRenderingModeOperator ( TextRenderingModeOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnTextRiseOperator ( TextRiseOperator op, IGraphicsState state );
    protected abstract IGraphicsState OnWordSpacingOperator ( WordSpacingOperator op, IGraphicsState state );
    #endregion

    #region Visitor Adapter
    /// <summary>
    /// Adapter that implements the visitor interface on the builder's behalf. It is private and
    /// sealed, so the only way in is VisitOperator. Its Visit methods are explicit interface
    /// implementations, callable only through an IPageContentOperatorVisitor reference. A method
    /// added to that interface must be implemented here before the code compiles.
    /// </summary>
    private sealed class OperatorVisitor : IPageContentOperatorVisitor
    {
      /// <summary>
      /// The builder reference is not null-checked. The class is private to the builder, and the
      /// only creation shown is in the builder's constructor, which passes itself.
      /// </summary>
      internal OperatorVisitor(GraphicsObjectBuilder builder) 
      { 
        this.Builder = builder; 
      }

      /// <summary>
      /// Used both to read the builder's State and to write the handler's result back into it.
      /// </summary>
      private GraphicsObjectBuilder Builder { get; }

      /// <summary>
      /// Shared step for every Visit method. The generic T takes the exact type of the operator
      /// passed in, and runner must accept that same type. Pairing an operator with a handler
      /// written for an unrelated operator type therefore fails to compile.
      /// </summary>
      private void RunOperator<T>(T op, Func<T, IGraphicsState, IGraphicsState> runner)
          where T : PageContentOperator
      {
        #region Validate Arguments
        // In the Visit methods below, runner is always a method group bound to Builder and so is
        // never null. A null op can still arrive if a caller invokes a Visit method directly
        // through the interface.
        if (op == null)
          throw new ArgumentNullException(nameof(op));

        if (runner == null)
          throw new ArgumentNullException(nameof(runner));
        #endregion

        // Reads the current state, runs the handler and then stores its result, in that order.
        // Because the assignment waits for the handler to finish, a handler that throws leaves the
        // previous State in place, and a later operator still starts from it.
        this.Builder.State = runner(op, this.Builder.State);
      }

      #region IPageContentOperatorVisitor Members
      /// <summary>
      /// Every Visit method below has the same shape: it passes its operator and the like-named On
      /// handler to RunOperator. Each carries the step-through attribute, so stepping goes from the
      /// caller straight into the handler.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginMarkedContentOperator ( BeginMarkedContentOperator op )
      {
        this.RunOperator ( op, this.Builder.OnBeginMarkedContentOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginPropertiesMarkedContentOperator ( BeginPropertiesMarkedContentOperator op )
      {
        this.RunOperator ( op, this.Builder.OnBeginPropertiesMarkedContentOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitBeginTextOperator ( BeginTextOperator op )
      {
        this.RunOperator ( op, this.Builder.OnBeginTextOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitCharacterSpacingOperator ( CharacterSpacingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnCharacterSpacingOperator );
      }

      /// <summary>
      /// Fill and stroke colour operators come in two parallel sets of six, and each Visit method
      /// maps to the handler with the same name. A fill operator therefore never reaches a stroke
      /// handler, and the other way round.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillCMYK ( ColorFillCMYK op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillCMYK );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillColorSpace ( ColorFillColorSpace op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillColorSpace );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillFromColorSpace ( ColorFillFromColorSpace op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillFromColorSpace );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillFromColorSpaceComplex ( ColorFillFromColorSpaceComplex op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillFromColorSpaceComplex );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillGray ( ColorFillGray op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillGray );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorFillRGB ( ColorFillRGB op )
      {
        this.RunOperator ( op, this.Builder.OnColorFillRGB );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeCMYK ( ColorStrokeCMYK op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeCMYK );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeColorSpace ( ColorStrokeColorSpace op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeColorSpace );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpace ( ColorStrokeFromColorSpace op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeFromColorSpace );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpaceComplex ( ColorStrokeFromColorSpaceComplex op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeFromColorSpaceComplex );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeGray ( ColorStrokeGray op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeGray );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitColorStrokeRGB ( ColorStrokeRGB op )
      {
        this.RunOperator ( op, this.Builder.OnColorStrokeRGB );
      }

      /// <summary>
      /// The visitor dispatches matrix concatenation like any other operator and keeps no matrix of
      /// its own. Any change to the transform exists only in the state this handler returns.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitConcatenateMatrixOperator ( ConcatenateMatrixOperator op )
      {
        this.RunOperator ( op, this.Builder.OnConcatenateMatrixOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitDrawObjectOperator ( DrawObjectOperator op )
      {
        this.RunOperator ( op, this.Builder.OnDrawObjectOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitEndMarkedContentOperator ( EndMarkedContentOperator op )
      {
        this.RunOperator ( op, this.Builder.OnEndMarkedContentOperator );
      }

      /// <summary>
      /// Begin and end operators, for text here and for marked content above, are dispatched one at
      /// a time. The visitor does no pairing check, so if an end must follow a begin, the handlers
      /// have to track that in the state they pass along.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitEndTextOperator ( EndTextOperator op )
      {
        this.RunOperator ( op, this.Builder.OnEndTextOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitGraphicsStateParameterOperator ( GraphicsStateParameterOperator op )
      {
        this.RunOperator ( op, this.Builder.OnGraphicsStateParameterOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitHorizontalScalingOperator ( HorizontalScalingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnHorizontalScalingOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitInlineImageOperator ( InlineImageOperator op )
      {
        this.RunOperator ( op, this.Builder.OnInlineImageOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMarkedContentPointOperator ( MarkedContentPointOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMarkedContentPointOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveTextPositionAndSetLeadingOperator ( MoveTextPositionAndSetLeadingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMoveTextPositionAndSetLeadingOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveTextPositionOperator ( MoveTextPositionOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMoveTextPositionOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineOperator ( MoveToNextLineOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMoveToNextLineOperator );
      }

      /// <summary>
      /// Combined operators that move to the next line and show text reach one handler as a single
      /// operator. The visitor does not split them into the separate move and show handlers.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextOperator ( MoveToNextLineShowTextOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMoveToNextLineShowTextOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator ( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnMoveToNextLineShowTextWithCharacterAndWordSpacingOperator );
      }

      /// <summary>
      /// Curve, line, rectangle, close, clip and paint operators below each reach their own
      /// handler. The visitor keeps no current path, so any path under construction lives only in
      /// the state passed between these handlers.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithDualControlPointOperator ( PathBezierCurveWithDualControlPointOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathBezierCurveWithDualControlPointOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithEndControlPointOperator ( PathBezierCurveWithEndControlPointOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathBezierCurveWithEndControlPointOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathBezierCurveWithStartControlPointOperator ( PathBezierCurveWithStartControlPointOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathBezierCurveWithStartControlPointOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathClippingOperator ( PathClippingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathClippingOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseAndStrokeOperator ( PathCloseAndStrokeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathCloseAndStrokeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseFillAndStrokeOperator ( PathCloseFillAndStrokeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathCloseFillAndStrokeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathCloseOperator ( PathCloseOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathCloseOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathFillAndStrokeOperator ( PathFillAndStrokeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathFillAndStrokeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathFillOperator ( PathFillOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathFillOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineCapStyleOperator ( PathLineCapStyleOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathLineCapStyleOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineDashPatternOperator ( PathLineDashPatternOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathLineDashPatternOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineJoinStyleOperator ( PathLineJoinStyleOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathLineJoinStyleOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineMiterLimitOperator ( PathLineMiterLimitOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathLineMiterLimitOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathLineToOperator ( PathLineToOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathLineToOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathMoveToOperator ( PathMoveToOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathMoveToOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathNoStrokeNoFillOperator ( PathNoStrokeNoFillOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathNoStrokeNoFillOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathRectOperator ( PathRectOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathRectOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathStrokeOperator ( PathStrokeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathStrokeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPathStrokeWidthOperator ( PathStrokeWidthOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPathStrokeWidthOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitPropertiesMarkedContentPointOperator ( PropertiesMarkedContentPointOperator op )
      {
        this.RunOperator ( op, this.Builder.OnPropertiesMarkedContentPointOperator );
      }

      /// <summary>
      /// Restore is dispatched exactly like save, with no check here that a save came first. Any
      /// imbalance is left to the handlers.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitRestoreGraphicStateOperator ( RestoreGraphicStateOperator op )
      {
        this.RunOperator ( op, this.Builder.OnRestoreGraphicStateOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitSaveGraphicStateOperator ( SaveGraphicStateOperator op )
      {
        this.RunOperator ( op, this.Builder.OnSaveGraphicStateOperator );
      }

      /// <summary>
      /// Plain and positioned text showing have separate handlers. Whatever a handler needs for
      /// showing text, such as the font, spacing and leading set earlier, must come from the state
      /// it receives.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitShowTextOperator ( ShowTextOperator op )
      {
        this.RunOperator ( op, this.Builder.OnShowTextOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitShowTextWithPositioningOperator ( ShowTextWithPositioningOperator op )
      {
        this.RunOperator ( op, this.Builder.OnShowTextWithPositioningOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextFontAndSizeOperator ( TextFontAndSizeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnTextFontAndSizeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextLeadingOperator ( TextLeadingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnTextLeadingOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextMatrixOperator ( TextMatrixOperator op )
      {
        this.RunOperator ( op, this.Builder.OnTextMatrixOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextRenderingModeOperator ( TextRenderingModeOperator op )
      {
        this.RunOperator ( op, this.Builder.OnTextRenderingModeOperator );
      }

      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitTextRiseOperator ( TextRiseOperator op )
      {
        this.RunOperator ( op, this.Builder.OnTextRiseOperator );
      }

      /// <summary>
      /// Last mapping of the interface. There are 59 Visit methods and 59 abstract handlers,
      /// matched one for one by name, so each handler is reached from exactly one operator type.
      /// </summary>
      [System.Diagnostics.DebuggerStepThrough]
      void IPageContentOperatorVisitor.VisitWordSpacingOperator ( WordSpacingOperator op )
      {
        this.RunOperator ( op, this.Builder.OnWordSpacingOperator );
      }

      #endregion
    }
    #endregion
  }
}
