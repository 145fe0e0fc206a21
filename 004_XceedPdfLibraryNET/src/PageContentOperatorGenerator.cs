/*
 * Converts a sequence of page content items into a flat list of content-stream operators while
 * tracking the graphics state those operators produce. AppendContentItems walks the items in
 * order. For each item it moves between marked-content scopes, resets the clip when the item's
 * clipping path differs from the tracked one, and dispatches the item to a type-specific Append
 * method. Those methods bracket their output with save/restore and feed operators from static
 * Deconstruct iterators into Append, which routes each one through the visitor methods. The
 * visitor methods add the operator to the list and update State, and many of them drop an operator
 * whose resulting state equals the current one. When a tagged-PDF writer is supplied, text,
 * images, paths and watermarks get generated structure tags or Artifact scopes.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;

  internal sealed class PageContentOperatorGenerator : IPageContentOperatorVisitor
  {
    /// <summary>
    /// Backing list for Operators; it is only added to through AppendOperator, so every entry has
    /// passed a visitor method.
    /// </summary>
    private readonly List<PageContentOperator> m_operators = new List<PageContentOperator>();

    /// <summary>
    /// Marked-content scope left open by the operators emitted so far during AppendContentItems. It
    /// is reset to null at the start and end of each call, so the scope transitions always start
    /// and finish outside any scope.
    /// </summary>
    private MarkedContentScope m_currentScope;
    /// <summary>
    /// Optional; when null, GetTaggedContentScope returns each item's own scope unchanged and no
    /// structure references are created.
    /// </summary>
    private PdfATaggedPdfWriter m_taggedPdfWriter;

    /// <summary>
    /// The first three arguments are required and checked here. The tagged writer may be omitted,
    /// which turns off generated tagging.
    /// </summary>
    internal PageContentOperatorGenerator( IResourceProvider resourceProvider, IUserSpace userSpace, IndirectObjectReference context, PdfATaggedPdfWriter taggedPdfWriter = null )
    {

      if( resourceProvider == null )
        throw new ArgumentNullException( "resourceProvider" );

      if( userSpace == null )
        throw new ArgumentNullException( "userSpace" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      this.Context = context;
      // ReadOnlyCollection wraps the list rather than copying it, so callers holding Operators see
      // operators appended later.
      this.Operators = new ReadOnlyCollection<PageContentOperator>( m_operators );
      this.ResourceProvider = resourceProvider;
      // Tracking starts from the default state, so filtering against State assumes the emitted
      // operators begin a fresh content stream.
      this.State = GraphicsState.Default;
      this.UserSpace = userSpace;
      m_taggedPdfWriter = taggedPdfWriter;
    }

    internal ReadOnlyCollection<PageContentOperator> Operators
    {
      get;
    }

    private IndirectObjectReference Context
    {
      get;
    }

    private IResourceProvider ResourceProvider
    {
      get;
    }

    /// <summary>
    /// Graphics state after the last appended operator. It is replaced, never mutated here, by
    /// AppendOperator and AppendClippingPath, and it is compared against the state each candidate
    /// operator would produce.
    /// </summary>
    private IGraphicsState State
    {
      get;
      set;
    }

    private IUserSpace UserSpace
    {
      get;
    }

    /// <summary>
    /// Single entry point for adding an operator. Accept dispatches to the matching visitor method
    /// below, which decides whether the operator is kept and how State changes, so every internal
    /// path through this class gets the same filtering.
    /// </summary>
    internal void Append( PageContentOperator op )
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      op.Accept( this );
    }

    /// <summary>
    /// Emits the operators for all items inside one outer save/restore pair. That outer save gives
    /// the per-item restore-then-save used for clip changes a level to return to, and leaves the
    /// caller's state untouched afterwards.
    /// </summary>
    internal void AppendContentItems( IEnumerable<IContentItem> contentItems, Page page )
    {
      if( contentItems == null )
        throw new ArgumentNullException( "contentItems" );

      this.Append( SaveGraphicStateOperator.Instance );
      m_currentScope = null;

      foreach( IContentItem contentItem in contentItems )
      {
        // A null item throws partway through, after the operators for earlier items have already
        // been appended and with the outer save still unbalanced.
        if( contentItem == null )
          throw new ArgumentNullException( "contentItems" );

        // The scope to use may be a generated tagged scope rather than the item's own. The walker
        // emits the end/begin operators needed to move from the scope still open to this one.
        MarkedContentScope contentScope = GetTaggedContentScope( contentItem );
        foreach( PageContentOperator transitionOperator in MarkedContentScopeWalker.TransitionToScope( m_currentScope, contentScope ) )
        {
          this.Append( transitionOperator );
        }
        m_currentScope = contentScope;

        IGraphicsObject graphicsObject = contentItem as IGraphicsObject;
        // Clipping can only be narrowed inside a saved state, so a different clip is applied by
        // restoring to the outer saved state and saving again before adding the new path. This
        // keeps clips from intersecting across items. If the item's clipping path is null while
        // the tracked one is not, the restore/save alone removes the clip.
        if( ( graphicsObject != null ) && ( graphicsObject.ClippingPath != this.State.CurrentClippingPath ) )
        {
          this.Append( RestoreGraphicStateOperator.Instance );
          this.Append( SaveGraphicStateOperator.Instance );
          if( graphicsObject.ClippingPath != null )
            this.AppendClippingPath( graphicsObject.ClippingPath );
        }

        // Each item's operators are appended after its scope and clip are in place, so they sit
        // inside both.
        this.AppendContentItem( contentItem, page );
      }

      // Closes whatever scopes the last item left open, so every begin-marked-content emitted here
      // is matched before the final restore.
      foreach( PageContentOperator transitionOperator in MarkedContentScopeWalker.TransitionToScope( m_currentScope, null ) )
      {
        this.Append( transitionOperator );
      }
      m_currentScope = null;

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    /// <summary>
    /// Dispatches on the runtime type in a fixed order. Header and Footer are tested first and both
    /// go to AppendHeaderFooter. Any type not listed throws NotSupportedException.
    /// </summary>
    private void AppendContentItem( IContentItem contentItem, Page page )
    {
      if( contentItem == null )
        throw new ArgumentNullException( "contentItem" );

      if( contentItem is Header header )
      {
        this.AppendHeaderFooter( header, page );
      }
      else if( contentItem is Footer footer )
      {
        this.AppendHeaderFooter( footer, page );
      }
      else if( contentItem is Image image )
      {
        this.AppendImage( image, page );
      }
      else if( contentItem is InlineImage inlineImage )
      {
        this.AppendInlineImage( inlineImage, page );
      }
      else if( contentItem is PathObject pathObject )
      {
        this.AppendPathObject( pathObject, page );
      }
      else if( contentItem is TextObject text )
      {
        this.AppendTextObject( text, page );
      }
      else if( contentItem is Watermark watermark )
      {
        this.AppendWatermark( watermark, page );
      }
      else if( contentItem is MarkedContentPoint markedContentPoint )
      {
        // A marked-content point has no drawing of its own, so it is emitted without a
        // save/restore bracket.
        foreach( PageContentOperator op in Deconstruct( markedContentPoint ) )
          this.Append( op );
      }
      else
      {
        throw new NotSupportedException();
      }
    }

    private void AppendImage( Image image, Page page )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      if( page == null )
        throw new ArgumentNullException( "page" );

      // Save before changing the matrix, so the image's placement transform is undone by the
      // matching restore below.
      this.Append( SaveGraphicStateOperator.Instance );

      // SetCurrentTransformationMatrix emits only the difference from the tracked matrix, so this
      // makes the matrix equal to the placement matrix rather than multiplying onto it.
      this.SetCurrentTransformationMatrix( image.GetPlacementMatrix( page ) );

      foreach( PageContentOperator op in Deconstruct( image, page ) )
        this.Append( op );

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    private void AppendInlineImage( InlineImage inlineImage, Page page )
    {
      // The identity matrix is set before the save, so this reset stays in effect after the
      // matching restore. The placement itself is concatenated inside Deconstruct(InlineImage,
      // Page).
      this.SetCurrentTransformationMatrix( Matrix.Identity );

      this.Append( SaveGraphicStateOperator.Instance );

      foreach( PageContentOperator op in Deconstruct( inlineImage, page ) )
        this.Append( op );

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    private void AppendPathObject( PathObject pathObject, Page page )
    {
      // Path coordinates are converted to user space by Deconstruct, so the matrix is reset to
      // identity inside the saved state before any segment is emitted.
      this.Append( SaveGraphicStateOperator.Instance );

      this.SetCurrentTransformationMatrix( Matrix.Identity );

      foreach( PageContentOperator op in Deconstruct( pathObject, page, this.UserSpace ) )
        this.Append( op );

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    private void AppendTextObject( TextObject textObject, Page page )
    {
      this.Append( SaveGraphicStateOperator.Instance );

      // The state is passed as a delegate, so the text iterator reads State at the moment it
      // reaches that step. By then the save above has already been appended and any matrix change
      // is accounted for.
      foreach( PageContentOperator op in Deconstruct( textObject, page, this.ResourceProvider, this.UserSpace, this.Context, ( () => this.State ) ) )
        this.Append( op );

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    private void AppendWatermark( Watermark watermark, Page page )
    {
      this.Append( SaveGraphicStateOperator.Instance );

      foreach( PageContentOperator op in Deconstruct( watermark, page ) )
        this.Append( op );

      this.Append( RestoreGraphicStateOperator.Instance );
    }

    /// <summary>
    /// No save/restore here because Deconstruct(HeaderFooter, Page) yields its own bracket inside
    /// its Artifact scope.
    /// </summary>
    private void AppendHeaderFooter( HeaderFooter footer, Page page )
    {
      foreach( PageContentOperator op in Deconstruct( footer, page ) )
        this.Append( op );
    }

    /// <summary>
    /// Reached only from AppendContentItems after a restore/save pair. The matrix goes to identity
    /// because the shapes are converted to user space, then each shape's subpaths and clip operator
    /// are emitted in order.
    /// </summary>
    private void AppendClippingPath( ClippingPath clippingPath )
    {
      if( clippingPath == null )
        throw new ArgumentNullException( "clippingPath" );

      this.SetCurrentTransformationMatrix( Matrix.Identity );

      foreach( ClippingPathShape clippingPathShape in clippingPath.Shapes )
      {
        foreach( PageContentOperator op in Deconstruct( clippingPathShape, this.UserSpace ) )
          this.Append( op );
      }

      // Recording the clip lets following items with the same clipping path skip the
      // restore/save/clip sequence in AppendContentItems.
      this.State = this.State.SetCurrentClippingPath( clippingPath );
    }

    /// <summary>
    /// Yields the subpaths of one shape, then the clip operator for its filling rule, then the
    /// end-path-without-painting operator. The clip operator only takes effect when the path is
    /// ended, and this way nothing is drawn.
    /// </summary>
    internal static IEnumerable<PageContentOperator> Deconstruct( ClippingPathShape clippingPathShape, IUserSpace userSpace )
    {
      if( clippingPathShape == null )
        throw new ArgumentNullException( "clippingPathShape" );

      foreach( SubpathObject subpath in clippingPathShape.Subpaths )
      {
        foreach( PageContentOperator op in Deconstruct( subpath, userSpace ) )
          yield return op;
      }

      yield return PathClippingOperator.Create( clippingPathShape.FillingRule );
      yield return PathNoStrokeNoFillOperator.Instance;
    }

    /// <summary>
    /// Maps the style's brush and pen opacity to optional fill and stroke alphas. A missing brush
    /// or pen, or an opacity of exactly 1, gives null. For example, brush 0.5 and no pen give
    /// fillAlpha 0.5 and strokeAlpha null.
    /// </summary>
    private static IEnumerable<PageContentOperator> DeconstructOpacity( TextStyle textStyle, Page page )
    {
      if( textStyle == null )
        throw new ArgumentNullException( "textStyle" );

      return DeconstructOpacity(
      
        ( ( textStyle.Brush != null ) && ( textStyle.Brush.Opacity != 1 ) )
          ? textStyle.Brush.Opacity
          : ( double? )null,

        ( ( textStyle.Pen != null ) && ( textStyle.Pen.Opacity != 1 ) )
          ? textStyle.Pen.Opacity
          : ( double? )null,

        page );
    }

    /// <summary>
    /// Same mapping as the TextStyle overload, applied to the path's brush and pen; exact
    /// comparison with 1 decides whether an alpha is produced.
    /// </summary>
    private static IEnumerable<PageContentOperator> DeconstructOpacity( PathObject pathObject, Page page )
    {
      if( pathObject == null )
        throw new ArgumentNullException( "pathObject" );

      return DeconstructOpacity(

        ( ( pathObject.Brush != null ) && ( pathObject.Brush.Opacity != 1 ) )
          ? pathObject.Brush.Opacity
          : ( double? )null,

        ( ( pathObject.Pen != null ) && ( pathObject.Pen.Opacity != 1 ) )
          ? pathObject.Pen.Opacity
          : ( double? )null,

        page );
    }

    /// <summary>
    /// Emits width, stroke paint, dash pattern, cap, join and miter limit in that order. Operators
    /// that match the tracked state are later dropped by the visitor methods. The pen is
    /// dereferenced without a check, so callers pass a non-null pen.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( Pen pen )
    {
      yield return new PathStrokeWidthOperator( pen.Thickness );

      foreach( PageContentOperator op in PaintHelper.GetStrokeOperators( pen.Paint ) )
        yield return op;

      yield return new PathLineDashPatternOperator( pen.LineDashPattern );
      yield return new PathLineCapStyleOperator( pen.LineCapStyle );
      yield return new PathLineJoinStyleOperator( pen.LineJoinStyle );
      yield return new PathLineMiterLimitOperator( pen.MiterLimit );
    }

    /// <summary>
    /// Only the fill paint is emitted; the brush's opacity is handled separately through
    /// DeconstructOpacity.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( Brush brush )
    {
      foreach( PageContentOperator op in PaintHelper.GetFillOperators( brush.Paint ) )
        yield return op;
    }

    /// <summary>
    /// Yields nothing when both alphas are null, and in that case does not require a page.
    /// Otherwise it asks the page for the name of an external graphics state holding these alphas
    /// and yields one operator selecting it.
    /// </summary>
    private static IEnumerable<PageContentOperator> DeconstructOpacity( double? fillAlpha, double? strokeAlpha, Page page )
    {
      if( !fillAlpha.HasValue && !strokeAlpha.HasValue )
        yield break;

      if( page == null )
        throw new ArgumentNullException( "page" );
      string externalGraphicsStatePdfMappingName = page.GetExternalGraphicsStatePdfMappingName( fillAlpha, strokeAlpha );
      yield return new GraphicsStateParameterOperator( externalGraphicsStatePdfMappingName );
    }

    /// <summary>
    /// Asks the page for a resource name for the XObject, creating the mapping if needed, and
    /// yields a single draw operator for that name.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( XObject xObject, Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );
      string xObjectPdfMappingNameOrCreate = page.GetXObjectPdfMappingNameOrCreate( xObject );
      yield return new DrawObjectOperator( xObjectPdfMappingNameOrCreate );
    }

    /// <summary>
    /// Emits the text-state operators first, then pen and brush settings. Last comes the rendering
    /// mode derived from which of the two exist: both give FillAndStroke, pen only gives Stroke,
    /// brush only gives Fill, and neither gives None. The font is mapped to a resource through the
    /// provider for this context.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( TextStyle textStyle, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      yield return new TextFontAndSizeOperator( resourceProvider.MapFont( textStyle.Font, context ), textStyle.FontSize );
      yield return new WordSpacingOperator( textStyle.WordSpacing );
      yield return new CharacterSpacingOperator( textStyle.CharacterSpacing );
      yield return new HorizontalScalingOperator( textStyle.HorizontalScaling );
      yield return new TextLeadingOperator( textStyle.Leading );
      yield return new TextRiseOperator( textStyle.TextRise );

      Pen pen = textStyle.Pen;
      Brush brush = textStyle.Brush;

      if( pen != null )
      {
        foreach( PageContentOperator op in Deconstruct( pen ) )
          yield return op;
      }

      if( brush != null )
      {
        foreach( PageContentOperator op in Deconstruct( brush ) )
          yield return op;
      }

      if( pen != null )
      {
        if( brush != null )
          yield return new TextRenderingModeOperator( TextRenderingMode.FillAndStroke );
        else
          yield return new TextRenderingModeOperator( TextRenderingMode.Stroke );
      }
      else if( brush != null )
        yield return new TextRenderingModeOperator( TextRenderingMode.Fill );
      else
        yield return new TextRenderingModeOperator( TextRenderingMode.None );
    }

    /// <summary>
    /// The effective alpha is the product of the source and image opacities. For example, 0.8 × 0.5
    /// = 0.4 gives fill alpha 0.4, while a product close to 1 gives no opacity operator. If the
    /// source yields no XObject, only the opacity operator, if any, is produced.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( Image image, Page page )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      double opacity = image.Source.Opacity * image.Opacity;
      double? fillAlpha = ( !MathUtils.AreClose( opacity, 1 ) ) ? new double?( opacity ) : null;

      foreach( PageContentOperator op in DeconstructOpacity( fillAlpha, null, page ) )
      {
        yield return op;
      }
      XObject xObject = image.Source.GetXObject( page.Document, page.ObjectReference );
      if( xObject != null )
      {
        foreach( PageContentOperator op in Deconstruct( xObject, page ) )
        {
          yield return op;
        }
      }
    }

    /// <summary>
    /// Unlike Image, opacity here is compared with 1 exactly, and the placement matrix is
    /// concatenated onto the current matrix rather than set. AppendInlineImage resets the matrix to
    /// identity first, so the result is the placement matrix.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( InlineImage inlineImage, Page page )
    {
      if( inlineImage == null )
        throw new ArgumentNullException( "inlineImage" );

      if( page == null )
        throw new ArgumentNullException( "page" );

      foreach( PageContentOperator op in DeconstructOpacity( ( inlineImage.Opacity != 1 ) ? new double?( inlineImage.Opacity ) : null, null, page ) )
        yield return op;

      yield return new ConcatenateMatrixOperator( inlineImage.GetPlacementMatrix( page ) );
      yield return new InlineImageOperator( inlineImage.Dictionary, inlineImage.Data );
    }

    private static IEnumerable<PageContentOperator> Deconstruct( Watermark watermark, Page page )
    {
      if( watermark == null )
        throw new ArgumentNullException( "watermark" );

      // A watermark whose source or XObject is missing yields nothing, so AppendWatermark emits
      // only an empty save/restore pair.
      XObject watermarkXObject = watermark?.Source?.XObject;
      if( watermarkXObject == null )
        yield break;

      // Placement is concatenated before opacity and drawing; the save/restore around it comes
      // from AppendWatermark.
      yield return new ConcatenateMatrixOperator( watermark.GetPlacementMatrix( page ) );

      foreach( PageContentOperator op in DeconstructOpacity( !MathUtils.AreClose( watermark.Opacity, 1 ) ? new double?( watermark.Opacity ) : null, null, page ) )
        yield return op;

      foreach( PageContentOperator op in Deconstruct( watermarkXObject, page ) )
        yield return op;

    }

    /// <summary>
    /// Yields nothing when there is no template XObject or its bounding box cannot be read.
    /// Otherwise the template is drawn translated so its origin lands at the top-left corner of the
    /// header's bounds converted to user space, all inside an Artifact marked-content scope and a
    /// save/restore pair.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( HeaderFooter headerFooter, Page page )
    {
      if( headerFooter == null )
        throw new ArgumentNullException( "headerFooter" );

      if( page == null )
        throw new ArgumentNullException( "page" );

      XObject template = headerFooter.XObject;
      if( template == null )
        yield break;

      PdfRectangle templateBBox;
      if( !FormXObjectGeometry.TryGetBBox( template, out templateBBox ) )
        yield break;

      PdfRectangle userSpaceRenderingBounds = IPageSpaceExtensions.ToUserBounds( headerFooter.Bounds, page.PageSpace );
      // Only a translation is applied, so the template is drawn at its own scale. For example,
      // bounds with user-space Left 36 and Top 756 translate the template origin to (36, 756).
      Matrix renderingMatrix = Matrix.Translate( userSpaceRenderingBounds.Left, userSpaceRenderingBounds.Top );
      yield return new BeginPropertiesMarkedContentOperator( "Artifact", HeaderFooterDefinition.CreateArtifactProperties( headerFooter.SourceCore.ArtifactSubtype ) );
      yield return SaveGraphicStateOperator.Instance;
      yield return new ConcatenateMatrixOperator( renderingMatrix );

      foreach( PageContentOperator op in Deconstruct( template, page ) )
      {
        yield return op;
      }

      yield return RestoreGraphicStateOperator.Instance;
      yield return EndMarkedContentOperator.Instance;
    }

    /// <summary>
    /// Emits opacity, then pen settings, then brush settings, then every subpath, and finally one
    /// painting operator. A path with no subpaths yields nothing at all, not even its opacity.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( PathObject pathObject, Page page, IUserSpace userSpace )
    {
      if( pathObject == null )
        throw new ArgumentNullException( "pathObject" );

      if( pathObject.Subpaths.Count <= 0 )
        yield break;

      bool shouldStroke = false;
      FillingRule fillingRule = FillingRule.None;

      foreach( PageContentOperator op in DeconstructOpacity( pathObject, page ) )
        yield return op;

      Pen pathPen = pathObject.Pen;
      if( pathPen != null )
      {
        shouldStroke = true;

        foreach( PageContentOperator op in Deconstruct( pathPen ) )
          yield return op;
      }

      Brush pathBrush = pathObject.Brush;
      // A brush is ignored when the filling rule is None, so such a path is only stroked, or not
      // painted at all.
      if( ( pathBrush != null ) && ( pathObject.FillingRule != FillingRule.None ) )
      {
        fillingRule = pathObject.FillingRule;

        foreach( PageContentOperator op in Deconstruct( pathBrush ) )
          yield return op;
      }

      foreach( SubpathObject subpath in pathObject.Subpaths )
      {
        foreach( PageContentOperator transformedOp in Deconstruct( subpath, userSpace ) )
          yield return transformedOp;
      }

      // Painting choice: no fill and no stroke gives end-path-without-painting; stroke only gives
      // stroke; fill only gives fill with the rule; both give fill-and-stroke with the rule.
      if( fillingRule == FillingRule.None )
      {
        if( shouldStroke )
          yield return PathStrokeOperator.Instance;
        else
          yield return PathNoStrokeNoFillOperator.Instance;
      }
      else
      {
        if( shouldStroke )
          yield return PathFillAndStrokeOperator.Create( fillingRule );
        else
          yield return PathFillOperator.Create( fillingRule );
      }
    }

    /// <summary>
    /// The first segment supplies the move-to that starts the subpath; later segments continue from
    /// the current point. A subpath with no segments yields nothing.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( SubpathObject subpathObject, IUserSpace userSpace )
    {
      if( subpathObject == null )
        throw new ArgumentNullException( "subpathObject" );

      ReadOnlyCollection<SegmentObject> segments = subpathObject.Segments;
      if( segments.Count <= 0 )
        yield break;

      foreach( PageContentOperator transformedSegmentOp in Deconstruct( segments[ 0 ], true, userSpace ) )
        yield return transformedSegmentOp;

      for( int currentSegmentIndex = 1; currentSegmentIndex < segments.Count; currentSegmentIndex++ )
      {
        foreach( PageContentOperator transformedSegmentOp in Deconstruct( segments[ currentSegmentIndex ], false, userSpace ) )
          yield return transformedSegmentOp;
      }

      // A rectangle segment already forms a closed subpath, so an explicit close is only added
      // when the last segment is something else.
      if( subpathObject.IsClosed && !( segments.Last() is RectangleSegmentObject ) )
        yield return PathCloseOperator.Instance;
    }

    /// <summary>
    /// Each segment type is tried in turn and yields its operators in user-space coordinates. An
    /// unrecognised type throws NotSupportedException.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( SegmentObject segmentObject, bool isFirstSegment, IUserSpace userSpace )
    {
      if( segmentObject == null )
        throw new ArgumentNullException( "segmentObject" );

      {
        LineSegmentObject line = segmentObject as LineSegmentObject;
        if( line != null )
        {
          Point from = line.From;
          Point to = line.To;

          // Only the first segment moves to its start point. A later line's From is ignored and
          // the line continues from wherever the previous segment ended.
          if( isFirstSegment )
          {
            yield return new PathMoveToOperator( from.ToUserSpace( userSpace ) );
          }

          yield return new PathLineToOperator( to.ToUserSpace( userSpace ) );
          yield break;
        }
      }

      {
        RectangleSegmentObject rectangle = segmentObject as RectangleSegmentObject;
        if( rectangle != null )
        {
          yield return new PathRectOperator( rectangle.Bounds.ToUserSpace( userSpace ) );
          yield break;
        }
      }

      {
        CubicBezierCurveSegmentObject cubicBezier = segmentObject as CubicBezierCurveSegmentObject;
        if( cubicBezier != null )
        {
          Point controlPoint1 = cubicBezier.ControlPoint1;
          Point controlPoint2 = cubicBezier.ControlPoint2;
          Point endPoint = cubicBezier.EndPoint;

          if( isFirstSegment )
          {
            yield return new PathMoveToOperator( cubicBezier.StartPoint.ToUserSpace( userSpace ) );
          }

          // When the second control point coincides with the end point, the shorter curve operator
          // that takes only the first control point and the end point is used.
          if( controlPoint2 == endPoint )
          {
            yield return new PathBezierCurveWithStartControlPointOperator( controlPoint1.ToUserSpace( userSpace ), endPoint.ToUserSpace( userSpace ) );
          }
          else
          {
            yield return new PathBezierCurveWithDualControlPointOperator( controlPoint1.ToUserSpace( userSpace ), controlPoint2.ToUserSpace( userSpace ), endPoint.ToUserSpace( userSpace ) );
          }

          yield break;
        }
      }

      {
        QuadraticBezierCurveSegmentObject quadraticBezier = segmentObject as QuadraticBezierCurveSegmentObject;
        if( quadraticBezier != null )
        {
          Point controlPoint = quadraticBezier.ControlPoint;
          Point endPoint = quadraticBezier.EndPoint;

          if( isFirstSegment )
            yield return new PathMoveToOperator( quadraticBezier.StartPoint.ToUserSpace( userSpace ) );

          // A quadratic segment is written with the curve operator that takes one control point
          // and the end point.
          yield return new PathBezierCurveWithEndControlPointOperator( controlPoint.ToUserSpace( userSpace ), endPoint.ToUserSpace( userSpace ) );
          yield break;
        }
      }

      {
        QuadraticSegmentObject quadratic = segmentObject as QuadraticSegmentObject;
        if( quadratic != null )
        {
          // The four corners are traced as BottomLeft, BottomRight, TopRight, TopLeft. The edge
          // back to BottomLeft is only drawn if the subpath is closed.
          Point bottomLeft = quadratic.BottomLeft;
          Point topLeft = quadratic.TopLeft;
          Point topRight = quadratic.TopRight;
          Point bottomRight = quadratic.BottomRight;

          if( isFirstSegment )
          {
            yield return new PathMoveToOperator( bottomLeft.ToUserSpace( userSpace ) );
          }
          else
          {
            yield return new PathLineToOperator( bottomLeft.ToUserSpace( userSpace ) );
          }

          yield return new PathLineToOperator( bottomRight.ToUserSpace( userSpace ) );
          yield return new PathLineToOperator( topRight.ToUserSpace( userSpace ) );
          yield return new PathLineToOperator( topLeft.ToUserSpace( userSpace ) );
          yield break;
        }
      }

      throw new NotSupportedException();
    }

    /// <summary>
    /// Yields nothing for an object with no segments. Otherwise it adjusts the matrix to the text's
    /// page transform, opens a text object, and emits each item inside its own marked-content
    /// scope. Before ending the text object it returns to the text object's scope.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( TextObject textObject, Page page, IResourceProvider resourceProvider, IUserSpace userSpace, IndirectObjectReference context,
      Func<IGraphicsState> getState )
    {
      if( textObject == null )
        throw new ArgumentNullException( "textObject" );

      if( textObject.Segments.Count <= 0 )
        yield break;

      Matrix textPageTransform = textObject.PageTransform.ToUserSpace( userSpace );
      Matrix currentPageTransform = getState().CurrentTransformationMatrix;
      // The concatenated matrix is inverse(current) × target, which turns the current matrix into
      // the text transform. For example, if the current matrix translates by (10, 0) and the
      // target is identity, it concatenates a translation by (−10, 0).
      if( textPageTransform != currentPageTransform )
      {
        yield return new ConcatenateMatrixOperator( currentPageTransform.Invert().Multiply( textPageTransform ) );
      }

      yield return BeginTextOperator.Instance;

      MarkedContentScope textScope = textObject.MarkedContentScope;
      // Scope transitions start from the text object's own scope and return to it at the end, so
      // the scopes opened inside this text object are balanced before it ends.
      MarkedContentScope currentScope = textScope;
      foreach( ITextItem textItem in textObject.Segments )
      {
        MarkedContentScope textItemScope = GetTextItemScope( textItem );
        foreach( PageContentOperator transitionOperator in MarkedContentScopeWalker.TransitionToScope( currentScope, textItemScope ) )
        {
          yield return transitionOperator;
        }
        currentScope = textItemScope;

        foreach( PageContentOperator op in DeconstructTextItem( textItem, page, resourceProvider, context ) )
          yield return op;
      }

      foreach( PageContentOperator transitionOperator in MarkedContentScopeWalker.TransitionToScope( currentScope, textScope ) )
      {
        yield return transitionOperator;
      }

      yield return EndTextOperator.Instance;
    }

    /// <summary>
    /// A segment with no strings yields nothing, not even style operators. Otherwise it emits
    /// opacity, text style and the text matrix, then one show operator.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( TextSegmentObject textSegmentObject, Page page, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      if( textSegmentObject == null )
        throw new ArgumentNullException( "textSegmentObject" );

      ReadOnlyCollection<TextStringObject> textStrings = textSegmentObject.TextStrings;
      if( textStrings.Count <= 0 )
        yield break;

      foreach( PageContentOperator op in DeconstructOpacity( textSegmentObject.TextStyle, page ) )
      {
        yield return op;
      }
      foreach( PageContentOperator op in Deconstruct( textSegmentObject.TextStyle, resourceProvider, context ) )
        yield return op;

      yield return new TextMatrixOperator( textSegmentObject.TextMatrix );

      // A single string without an offset uses the plain show operator. Several strings, or any
      // offset on a single one, use the positioning form that carries the adjustments.
      if( ( textStrings.Count == 1 ) && ( !textStrings[ 0 ].Offset.HasValue ) )
      {
        yield return new ShowTextOperator( textStrings[ 0 ].CharacterCodes );
      }
      else
      {
        yield return new ShowTextWithPositioningOperator( textStrings );
      }
    }

    /// <summary>
    /// Uses the properties form only when Properties is non-null.
    /// </summary>
    private static IEnumerable<PageContentOperator> Deconstruct( MarkedContentPoint markedContentPoint )
    {
      if( markedContentPoint.Properties == null )
      {
        yield return new MarkedContentPointOperator( markedContentPoint.Name );
      }
      else
      {
        yield return new PropertiesMarkedContentPointOperator( markedContentPoint.Name, markedContentPoint.Properties );
      }
    }

    /// <summary>
    /// Only segments and marked-content points are valid text items. Anything else, including null,
    /// throws with the type name or an empty name.
    /// </summary>
    private static MarkedContentScope GetTextItemScope( ITextItem item )
    {
      if( item is TextSegmentObject textSegment )
        return textSegment.MarkedContentScope;

      if( item is MarkedContentPoint markedContentPoint )
        return markedContentPoint.MarkedContentScope;

      throw new NotSupportedException( "Unsupported ITextItem type: " + item?.GetType().Name + "." );
    }

    /// <summary>
    /// Returns the scope an item is emitted in. Without a tagged writer, or when the scope is not
    /// view-accessible, it is the item's own scope. Paths and watermarks are wrapped in an Artifact
    /// scope. Text and images get a generated structure scope with a fresh MCID. Everything else,
    /// such as headers and footers, keeps its own scope.
    /// </summary>
    private MarkedContentScope GetTaggedContentScope( IContentItem contentItem )
    {
      if( contentItem == null )
        throw new ArgumentNullException( "contentItem" );

      var contentScope = contentItem.MarkedContentScope;
      if( m_taggedPdfWriter == null )
        return contentScope;

      if( !MarkedContentVisibility.IsViewAccessible( contentScope ) )
        return contentScope;

      // Existing scopes carrying an MCID are stripped from the chain before new tagging is added,
      // so the item does not end up nested under another marked-content identifier.
      var taggedScope = RemoveMarkedContentIdentifierScopes( contentScope );
      if( ShouldGenerateArtifactTag( contentItem ) )
        return new MarkedContentScope( "Artifact", MarkedContentPropertiesDictionary.Null, null, taggedScope );

      var standardType = GetGeneratedStructureType( contentItem );
      if( standardType == null )
        return contentScope;

      var image = contentItem as Image;
      var inlineImage = contentItem as InlineImage;
      var alternateDescription = image != null ? image.AlternateDescription : inlineImage?.AlternateDescription;
      // Images tagged as figures must have an alternate description; without one, this throws
      // before anything is registered with the writer.
      if( standardType == "Figure" && string.IsNullOrEmpty( alternateDescription ) )
        throw new InvalidOperationException( "PDF/A A-level conformance images require an alternate description." );

      // Registers a marked-content reference with the writer for this page context; the MCID it
      // returns is stored in the new scope's properties so the marked content and the structure
      // entry refer to each other.
      var markedContentReference = m_taggedPdfWriter.AddMarkedContentReference( this.Context, standardType, alternateDescription );
      var taggedProperties = MarkedContentPropertiesDictionary.Create( new Dictionary<NameToken, IToken>
      {
        [ NameToken.MCID ] = new NumberToken( markedContentReference.MCID )
      } );

      return new MarkedContentScope( standardType, taggedProperties, null, taggedScope );
    }

    /// <summary>
    /// Rebuilds the scope chain without any node whose properties contain an MCID, working from the
    /// root down. Unchanged nodes are reused when their parent is unchanged. For example, in S →
    /// P(MCID) → R, R is kept, P is dropped, and S is recreated with R as its parent.
    /// </summary>
    private static MarkedContentScope RemoveMarkedContentIdentifierScopes( MarkedContentScope scope )
    {
      if( scope == null )
        return null;

      var parent = RemoveMarkedContentIdentifierScopes( scope.Parent );
      if( HasMarkedContentIdentifier( scope ) )
        return parent;

      if( ReferenceEquals( parent, scope.Parent ) )
        return scope;

      return new MarkedContentScope( scope.Name, scope.Properties, scope.PropertyListName, parent );
    }

    private static bool HasMarkedContentIdentifier( MarkedContentScope scope )
    {
      // A null scope or one without property entries counts as having no identifier.
      return ( scope != null )
        && ( scope.Properties.Entries != null )
        && scope.Properties.Entries.ContainsKey( NameToken.MCID );
    }

    /// <summary>
    /// Only paths and watermarks are tagged as artifacts; other types fall through to
    /// GetGeneratedStructureType.
    /// </summary>
    private static bool ShouldGenerateArtifactTag( IContentItem contentItem )
    {
      return ( contentItem is PathObject )
        || ( contentItem is Watermark );
    }

    /// <summary>
    /// Text maps to the paragraph type "P", both image kinds to "Figure", and any other type to
    /// null, which keeps the item's own scope.
    /// </summary>
    private static string GetGeneratedStructureType( IContentItem contentItem )
    {
      if( contentItem is TextObject )
        return "P";
      if( ( contentItem is Image ) || ( contentItem is InlineImage ) )
        return "Figure";

      return null;
    }

    /// <summary>
    /// A null matrix is ignored, and nothing is emitted when the tracked matrix already equals the
    /// target. Otherwise the concatenated matrix is inverse(current) × target, so a current scale
    /// of 2 with an identity target concatenates a scale of 0.5.
    /// </summary>
    private void SetCurrentTransformationMatrix( Matrix matrix )
    {
      if( matrix == null )
        return;

      Matrix currentMatrix = this.State.CurrentTransformationMatrix;
      if( currentMatrix == matrix )
        return;

      this.Append( new ConcatenateMatrixOperator( currentMatrix.Invert().Multiply( matrix ) ) );
    }

    /// <summary>
    /// Mirrors GetTextItemScope: segments and marked-content points are handled, and any other
    /// item, including null, throws.
    /// </summary>
    private static IEnumerable<PageContentOperator> DeconstructTextItem( ITextItem item, Page page, IResourceProvider resourceProvider, IndirectObjectReference context )
    {
      if( item is TextSegmentObject textSegment )
        return Deconstruct( textSegment, page, resourceProvider, context );

      if( item is MarkedContentPoint markedContentPoint )
        return Deconstruct( markedContentPoint );

      throw new NotSupportedException( "Unsupported ITextItem type: " + item?.GetType().Name + "." );
    }

    private T CheckOperator<T>( T op ) where T : PageContentOperator
    {
      if( op == null )
        throw new ArgumentNullException( "op" );

      return op;
    }

    private void AppendOperator( PageContentOperator op )
    {
      // Every operator added to the list passes the null check here.
      m_operators.Add( this.CheckOperator( op ) );
    }

    private void AppendOperator( PageContentOperator op, IGraphicsState newState )
    {
      this.AppendOperator( op );
      // The state is replaced only after the operator is added, so a null operator leaves State
      // unchanged.
      this.State = newState;
    }

    /// <summary>
    /// Drops the operator when the state it would produce compares equal to the current one. For
    /// example, setting word spacing to its current value adds nothing.
    /// </summary>
    private void AppendOperatorOnStateChanged( PageContentOperator op, IGraphicsState newState )
    {
      if( newState != this.State )
        this.AppendOperator( op, newState );
    }

    #region IPageContentOperatorVisitor Members

    void IPageContentOperatorVisitor.VisitBeginMarkedContentOperator( BeginMarkedContentOperator op )
    {
      // Marked-content, path-construction, painting, drawing and show-text operators are always
      // appended without changing State.
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitBeginPropertiesMarkedContentOperator( BeginPropertiesMarkedContentOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitBeginTextOperator( BeginTextOperator op )
    {
      // Always appended, while State still advances to what Apply computes for the operator.
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitCharacterSpacingOperator( CharacterSpacingOperator op )
    {
      // Text-state parameters are appended only when they change the tracked state, which removes
      // repeats between consecutive text segments.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillCMYK( ColorFillCMYK op )
    {
      // Device gray, RGB and CMYK colour operators are always appended while still updating State;
      // the colour-space forms are filtered on change instead.
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillColorSpace( ColorFillColorSpace op )
    {
      // This Apply overload also receives the resource provider and context, and the operator is
      // dropped when the resulting state is unchanged.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op, this.ResourceProvider, this.Context ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillFromColorSpace( ColorFillFromColorSpace op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillFromColorSpaceComplex( ColorFillFromColorSpaceComplex op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillGray( ColorFillGray op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorFillRGB( ColorFillRGB op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeCMYK( ColorStrokeCMYK op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeColorSpace( ColorStrokeColorSpace op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op, this.ResourceProvider, this.Context ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpace( ColorStrokeFromColorSpace op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeFromColorSpaceComplex( ColorStrokeFromColorSpaceComplex op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeGray( ColorStrokeGray op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitColorStrokeRGB( ColorStrokeRGB op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitConcatenateMatrixOperator( ConcatenateMatrixOperator op )
    {
      // A matrix concatenation is dropped when the resulting state equals the current one.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitDrawObjectOperator( DrawObjectOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitEndMarkedContentOperator( EndMarkedContentOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitEndTextOperator( EndTextOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitGraphicsStateParameterOperator( GraphicsStateParameterOperator op )
    {
      // Selecting external graphics state, used here for opacity, is dropped when it leaves the
      // tracked state unchanged, for example a repeat of the same alpha entry.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op, this.ResourceProvider, this.Context ) );
    }

    void IPageContentOperatorVisitor.VisitHorizontalScalingOperator( HorizontalScalingOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitInlineImageOperator( InlineImageOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitMarkedContentPointOperator( MarkedContentPointOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitMoveTextPositionAndSetLeadingOperator( MoveTextPositionAndSetLeadingOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitMoveTextPositionOperator( MoveTextPositionOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineOperator( MoveToNextLineOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextOperator( MoveToNextLineShowTextOperator op )
    {
      // Text-showing variants that also move to the next line are always appended, since they draw
      // glyphs, but they still update State.
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitMoveToNextLineShowTextWithCharacterAndWordSpacingOperator( MoveToNextLineShowTextWithCharacterAndWordSpacingOperator op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithDualControlPointOperator( PathBezierCurveWithDualControlPointOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithEndControlPointOperator( PathBezierCurveWithEndControlPointOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathBezierCurveWithStartControlPointOperator( PathBezierCurveWithStartControlPointOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathClippingOperator( PathClippingOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathCloseAndStrokeOperator( PathCloseAndStrokeOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathCloseFillAndStrokeOperator( PathCloseFillAndStrokeOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathCloseOperator( PathCloseOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathFillAndStrokeOperator( PathFillAndStrokeOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathFillOperator( PathFillOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathLineCapStyleOperator( PathLineCapStyleOperator op )
    {
      // Line style parameters are filtered, so pen settings that repeat the current values from an
      // earlier item in the same saved state add nothing.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPathLineDashPatternOperator( PathLineDashPatternOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPathLineJoinStyleOperator( PathLineJoinStyleOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPathLineMiterLimitOperator( PathLineMiterLimitOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPathLineToOperator( PathLineToOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathMoveToOperator( PathMoveToOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathNoStrokeNoFillOperator( PathNoStrokeNoFillOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathRectOperator( PathRectOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathStrokeOperator( PathStrokeOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitPathStrokeWidthOperator( PathStrokeWidthOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitPropertiesMarkedContentPointOperator( PropertiesMarkedContentPointOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitRestoreGraphicStateOperator( RestoreGraphicStateOperator op )
    {
      // Save and restore are always appended so they stay paired, and State follows what Apply
      // returns for each; dropping either would unbalance the saves emitted by the Append methods.
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitSaveGraphicStateOperator( SaveGraphicStateOperator op )
    {
      this.AppendOperator( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitShowTextOperator( ShowTextOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitShowTextWithPositioningOperator( ShowTextWithPositioningOperator op )
    {
      this.AppendOperator( op );
    }

    void IPageContentOperatorVisitor.VisitTextFontAndSizeOperator( TextFontAndSizeOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitTextLeadingOperator( TextLeadingOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitTextMatrixOperator( TextMatrixOperator op )
    {
      // The text matrix is emitted only when it changes the tracked state, so consecutive segments
      // with an equal matrix share one operator.
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitTextRenderingModeOperator( TextRenderingModeOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitTextRiseOperator( TextRiseOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    void IPageContentOperatorVisitor.VisitWordSpacingOperator( WordSpacingOperator op )
    {
      this.AppendOperatorOnStateChanged( op, PageContentOperatorExtensions.Apply( this.State, op ) );
    }

    #endregion
  }
}
