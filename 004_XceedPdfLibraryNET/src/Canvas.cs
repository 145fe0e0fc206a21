/*
 * Turns public drawing calls into graphics objects and passes each one to the accumulator supplied
 * at construction. Image calls funnel into the overload taking an ImageDefinition and bounds,
 * which builds the image's placement matrix in user space and then converts it back to page space.
 * Line and rectangle calls wrap a single segment in a one-subpath PathObject, and its pen and
 * brush decide whether the path is stroked, filled or both. Text calls let a formatter lay out
 * text against the page space, register the fonts of each resulting text object with the resource
 * creator before adding that object, and summarize the layout as a LayoutResult. The three
 * collaborators are fixed for the canvas's lifetime and shared by every call.
 */
namespace Xceed.PdfLibrary.NET
{
  using System;
  using System.Collections.ObjectModel;
  using System.Linq;

  /// <summary>
  /// Provides access to a page or annotation appearance to allow graphical objects to be drawn on it.
  /// </summary>
  public sealed class Canvas
  {
    /// <summary>
    /// Rejects a null accumulator, resource creator or page space up front, so no drawing method
    /// needs to check them later.
    /// </summary>
    internal Canvas(IGraphicsObjectAccumulator graphicsObjectAccumulator, IResourceCreator resourceCreator, IPageSpace pageSpace)
    {
      this.GraphicsObjectAccumulator = graphicsObjectAccumulator ?? throw new ArgumentNullException(nameof(graphicsObjectAccumulator));
      this.ResourceCreator = resourceCreator ?? throw new ArgumentNullException(nameof(resourceCreator));
      this.PageSpace = pageSpace ?? throw new ArgumentNullException(nameof(pageSpace));
    }

    /// <summary>
    /// Receives every image, path and text object the canvas produces; text objects can later be
    /// replaced, removed or looked up through it.
    /// </summary>
    private IGraphicsObjectAccumulator GraphicsObjectAccumulator { get; }

    /// <summary>
    /// Receives the font of each text segment, so text objects added here have their fonts
    /// registered before they are queued.
    /// </summary>
    private IResourceCreator ResourceCreator { get; }

    /// <summary>
    /// Converts between the caller's coordinates and user space; it is used for image bounds and is
    /// handed to every text formatting call.
    /// </summary>
    private IPageSpace PageSpace { get; }

    /// <summary>
    /// Draws an <see cref="Image"/> on the canvas at the specified position.
    /// </summary>
    /// <param name="imageSource">An <see cref="ImageSource"/> representing an image from which to create an <see cref="ImageDefinition"/>.</param>
    /// <param name="position">The position at which to draw the image.</param>
    /// <returns>An <see cref="Image"/> that represents the image added to the canvas.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="imageSource"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="imageSource"/> is not valid for the image type.</exception>
    public Image DrawImage(ImageSource imageSource, Point position)
    {
      // Wraps the source in a new ImageDefinition and defers to the ImageDefinition overload, so
      // each call creates a separate definition.
      return this.DrawImage(new ImageDefinition(imageSource), position);
    }

    /// <summary>
    /// Draws an <see cref="Image"/> on the canvas at the specified position.
    /// </summary>
    /// <param name="imageDefinition">An <see cref="ImageDefinition"/> from which to create an <see cref="Image"/> to draw.</param>
    /// <param name="position">The position at which to draw the image.</param>
    /// <returns>An <see cref="Image"/> that represents the image added to the canvas.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="imageDefinition"/> is <see langword="null"/>.</exception>
    public Image DrawImage(ImageDefinition imageDefinition, Point position)
    {
      if (imageDefinition == null)
        throw new ArgumentNullException(nameof(imageDefinition));

      // Uses the image's original size as the size of the bounds, so the image is drawn unscaled
      // at the given position, then defers to the bounds overload.
      return this.DrawImage(imageDefinition, new Rectangle(position, imageDefinition.OriginalSize));
    }

    /// <summary>
    /// Draws an <see cref="Image"/> on the canvas with the specified bounds.
    /// </summary>
    /// <param name="imageSource">An <see cref="ImageSource"/> representing an image from which to create an <see cref="ImageDefinition"/>.</param>
    /// <param name="bounds">The bounds of the image to draw.</param>
    /// <returns>An <see cref="Image"/> that represents the image added to the canvas.</returns>
    /// <exception cref="ArgumentNullException"><paramref name="imageSource"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentOutOfRangeException"><paramref name="imageSource"/> is not valid for the image type.</exception>
    /// <exception cref="ArgumentException"><paramref name="bounds"/> contains <see cref="double.NaN"/>.</exception>
    /// <exception cref="ArgumentException"><paramref name="bounds"/> contains <see cref="double.NegativeInfinity"/> or <see cref="double.PositiveInfinity"/>.</exception>
    public Image DrawImage(ImageSource imageSource, Rectangle bounds)
    {
      // Builds a new ImageDefinition from the source and passes it on to the bounds overload.
      return this.DrawImage(new ImageDefinition(imageSource), bounds);
    }

    /// <summary>
    /// Draws an <see cref="Image"/> on the canvas with the specified bounds.
    /// </summary>
    /// <param name="imageDefinition">An <see cref="ImageDefinition"/> from which to create an <see cref="Image"/> to draw.</param>
    /// <param name="bounds">The bounds of the image to draw.</param>
    /// <exception cref="ArgumentNullException"><paramref name="imageDefinition"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentException"><paramref name="bounds"/> contains <see cref="double.NaN"/>.</exception>
    /// <exception cref="ArgumentException"><paramref name="bounds"/> contains <see cref="double.NegativeInfinity"/> or <see cref="double.PositiveInfinity"/>.</exception>
    public Image DrawImage(ImageDefinition imageDefinition, Rectangle bounds)
    {
      if (imageDefinition == null)
        throw new ArgumentNullException(nameof(imageDefinition));

      // The placement is computed in user space, where the matrix below maps the image's unit
      // square onto the bounds: for user-space bounds 200 wide and 100 high with bottom-left at
      // (50, 300), the matrix is (200, 100, 0, 0, 50, 300).
      var userSpaceBounds = bounds.ToUserBounds(this.PageSpace);
      var imageTransformationMatrix = new Matrix(
        userSpaceBounds.Width, userSpaceBounds.Height,
        0.0, 0.0,
        userSpaceBounds.BottomLeft.X, userSpaceBounds.BottomLeft.Y);

      // The Image keeps the caller's bounds exactly as given, together with the placement matrix
      // converted back to page space.
      var image = new Image(imageDefinition, bounds,
        imageTransformationMatrix.ToPageSpace(this.PageSpace), null);

      // The image is queued on the accumulator before it is returned, so the returned object
      // describes content that is already on the canvas.
      this.GraphicsObjectAccumulator.AddImage(image);
      return image;
    }

    /// <summary>
    /// Draws a line between two given points.
    /// </summary>
    /// <param name="pen">The pen with whose color and width the line is to be drawn.</param>
    /// <param name="from">The starting point of the line.</param>
    /// <param name="to">The ending point of the line.</param>
    /// <exception cref="ArgumentNullException"><paramref name="pen"/> is null.</exception>
    public void DrawLine(Pen pen, Point from, Point to)
    {
      if (pen == null)
        throw new ArgumentNullException(nameof(pen));

      // Stroke-only path: it has no brush and uses FillingRule.None, with one open subpath holding
      // a single straight segment from the first point to the second.
      this.GraphicsObjectAccumulator.AddPathObject(new PathObject(
        pen,
        null,
        FillingRule.None,
        null,
        null,
        ToReadOnlyCollection(
          new SubpathObject(
            isClosed: false,
            segments: ToReadOnlyCollection<SegmentObject>(
              new LineSegmentObject(from, to))))));
    }

    /// <summary>
    /// Draws the outline of a rectangle with the given position and size.
    /// </summary>
    /// <param name="pen">The pen with whose color and width the rectangle's outline is to be drawn.</param>
    /// <param name="bounds">The bounds of the rectangle to be stroked.</param>
    /// <exception cref="ArgumentNullException"><paramref name="pen"/> is null.</exception>
    public void DrawRectangle(Pen pen, Rectangle bounds)
    {
      if (pen == null)
        throw new ArgumentNullException(nameof(pen));

      // Stroke-only outline: the rectangle segment sits in a closed subpath, and the null brush
      // with FillingRule.None leaves the inside unpainted.
      this.GraphicsObjectAccumulator.AddPathObject(new PathObject(
        pen,
        null,
        FillingRule.None,
        null,
        null,
        ToReadOnlyCollection(
          new SubpathObject(
            isClosed: true,
            segments: ToReadOnlyCollection<SegmentObject>(
              new RectangleSegmentObject(bounds))))));
    }

    /// <summary>
    /// Draws a rectangle with the given position and size, using the given brush to fill it.
    /// </summary>
    /// <param name="brush">The brush to be used to fill the rectangle.</param>
    /// <param name="bounds">The bounds of the rectangle to be filled.</param>
    /// <exception cref="ArgumentNullException"><paramref name="brush"/> is <see langword="null"/>.</exception>
    public void DrawRectangle(Brush brush, Rectangle bounds)
    {
      if (brush == null)
        throw new ArgumentNullException(nameof(brush));

      // Fill-only path: there is no pen, so nothing is stroked, and the non-zero winding rule
      // decides the interior, which for a single rectangle is its whole area.
      this.GraphicsObjectAccumulator.AddPathObject(new PathObject(
        null,
        brush,
        FillingRule.NonZeroWindingNumber,
        null,
        null,
        ToReadOnlyCollection(
          new SubpathObject(
            isClosed: true,
            segments: ToReadOnlyCollection<SegmentObject>(
              new RectangleSegmentObject(bounds))))));
    }

    /// <summary>
    /// Draws a rectangle with the given position and size, using the given pen to draw its outline and the given brush to fill the rectangle.
    /// </summary>
    /// <param name="pen">The pen to be used to draw the rectangle's outline.</param>
    /// <param name="brush">The brush to be used to fill the rectangle.</param>
    /// <param name="bounds">The bounds of the rectangle to be drawn and filled.</param>
    /// <exception cref="ArgumentNullException"><paramref name="pen"/> is <see langword="null"/>.
    /// <para>-OR-</para>
    /// <paramref name="brush"/> is <see langword="null"/>.</exception>
    public void DrawRectangle(Pen pen, Brush brush, Rectangle bounds)
    {
      if (pen == null)
        throw new ArgumentNullException(nameof(pen));

      if (brush == null)
        throw new ArgumentNullException(nameof(brush));

      // Both null checks above run before anything is queued, so a null brush leaves no half-built
      // path behind; the resulting path is stroked with the pen and filled with the brush under
      // the non-zero winding rule.
      this.GraphicsObjectAccumulator.AddPathObject(new PathObject(
        pen,
        brush,
        FillingRule.NonZeroWindingNumber,
        null,
        null,
        ToReadOnlyCollection(
          new SubpathObject(
            isClosed: true,
            segments: ToReadOnlyCollection<SegmentObject>(
              new RectangleSegmentObject(bounds))))));
    }

    /// <summary>
    /// Formats the text with the given formatter against the bounds and page space, then adds the
    /// resulting text objects; the bounds' top-left corner is the start point reported when nothing
    /// is laid out.
    /// </summary>
    internal LayoutResult DrawText(TextFormatter textFormatter, Rectangle bounds,
      ParagraphStyle paragraphStyle, NewlineMode newlineMode, TextWrapping textWrapping,
      TextOverflow textOverflowX, TextOverflow textOverflowY)
    {
      if (textFormatter == null)
        throw new ArgumentNullException(nameof(textFormatter));

      if (paragraphStyle == null)
        throw new ArgumentNullException(nameof(paragraphStyle));

      var formatResult = textFormatter.Format(bounds, paragraphStyle, newlineMode, textWrapping, textOverflowX, textOverflowY, this.PageSpace);

      return this.DrawFormattedText(formatResult, bounds.TopLeft);
    }

    /// <summary>
    /// Formats the text with the static stacked formatter at the given position and adds the
    /// result; that position is also the start point reported when nothing is laid out.
    /// </summary>
    internal LayoutResult DrawStackedText(string text, Point position, TextStyle textStyle)
    {
      var formatResult = TextFormatter.FormatStacked(text, position, textStyle, this.PageSpace);

      return this.DrawFormattedText(formatResult, position);
    }

    /// <summary>
    /// Continues formatting a paragraph from a continuation into new bounds. When draw is false the
    /// layout is only measured: the same LayoutResult is built, but no text objects or fonts reach
    /// the accumulator or the resource creator.
    /// </summary>
    internal LayoutResult LayoutParagraph(TextFormatter.ParagraphContinuation continuation,
      Rectangle bounds, ParagraphStyle paragraphStyle, bool draw)
    {
      if (continuation == null)
        throw new ArgumentNullException(nameof(continuation));

      var formatResult = continuation.Format(bounds, paragraphStyle, this.PageSpace);

      if (!draw)
      {
        return CreateLayoutResult(formatResult, bounds.TopLeft);
      }
      return this.DrawFormattedText(formatResult, bounds.TopLeft);
    }

    internal void AddTextObject(TextObject textObject)
    {
      // Fonts are registered before the object is queued, so the fonts of every queued text object
      // are already known to the resource creator.
      this.AddFonts(textObject);
      this.GraphicsObjectAccumulator.AddTextObject(textObject);
    }

    internal void ReplaceTextObject(TextObject oldTextObject, TextObject newTextObject)
    {
      // Only the fonts of the replacement are registered; nothing is done with the fonts of the
      // old object.
      this.AddFonts(newTextObject);
      this.GraphicsObjectAccumulator.ReplaceTextObject(oldTextObject, newTextObject);
    }

    internal bool RemoveTextObject(TextObject textObject)
    {
      // Returns the accumulator's answer as to whether the object was found and removed.
      return this.GraphicsObjectAccumulator.RemoveTextObject(textObject);
    }

    internal bool ContainsTextObject(TextObject textObject)
    {
      return this.GraphicsObjectAccumulator.ContainsTextObject(textObject);
    }

    /// <summary>
    /// A null params array becomes an empty collection instead of reaching the ReadOnlyCollection
    /// constructor, which rejects null.
    /// </summary>
    private static ReadOnlyCollection<T> ToReadOnlyCollection<T>(params T[] items)
    {
      return new ReadOnlyCollection<T>((items ?? new T[0]));
    }

    private static LayoutResult CreateLayoutResult(TextFormatter.FormatResult formatResult, Point startPosition)
    {
      var lineBounds = formatResult.LineBounds;

      // When formatting produced no text objects or no lines, the result reports zero lines, zero
      // height and the start position as its end point, while still passing on the remaining text,
      // the progress flag and the consumed height.
      if ((formatResult.TextObjects.Count == 0) || (lineBounds.Count == 0))
      {
        return new LayoutResult(0, 0.0, startPosition, formatResult.RemainingText, formatResult.MadeProgress,formatResult.ConsumedHeight);
      }

      // Takes the height of the overall text bounds, or 0 when those bounds are empty.
      var averageHeight = formatResult.TextBounds.IsEmpty ? 0.0 : formatResult.TextBounds.Height;

      // The end point is the top-right corner of the last line: with three lines the code reports
      // lineBounds[2].TopRight together with the line count 3.
      return new LayoutResult(lineBounds.Count, averageHeight, lineBounds[lineBounds.Count - 1].TopRight, formatResult.RemainingText, formatResult.MadeProgress, formatResult.ConsumedHeight);
    }

    private void AddFonts(TextObject textObject)
    {
      // Only segments that are TextSegmentObject carry a font, and other segment kinds are
      // skipped. A font used by several segments is passed to AddFont once for each of those
      // segments.
      var fonts =
        from textSegment in textObject.Segments.OfType<TextSegmentObject>()
        select textSegment.TextStyle.Font;

      foreach (var font in fonts)
      {
        this.ResourceCreator.AddFont(font);
      }
    }

    private LayoutResult DrawFormattedText(TextFormatter.FormatResult formatResult, Point startPosition)
    {
      // Text objects are added in the order the formatter produced them, and each one registers
      // its fonts first through AddTextObject.
      foreach (var textObject in formatResult.TextObjects)
      {
        this.AddTextObject(textObject);
      }

      return CreateLayoutResult(formatResult, startPosition);
    }
  }
}
