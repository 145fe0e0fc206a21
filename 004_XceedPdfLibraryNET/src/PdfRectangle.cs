/*
 * Stores a rectangle whose Y is the bottom edge and whose Top is Y + Height, so y grows upward.
 * The main constructor rejects non-finite values and flips negative widths or heights, so every
 * rectangle it builds has non-negative sizes. Empty is a separate NaN-filled value, and IsEmpty
 * tests for it. Intersect, Union and Inflate return Empty instead of a negative size. Equality
 * treats all empty rectangles as equal and otherwise compares the four stored values exactly.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Globalization;

/// <summary>
/// Stores a set of 4 doubles that represent the location and size of a rectangle.
/// </summary>
[Serializable]
internal readonly struct PdfRectangle : IEquatable<PdfRectangle>
{
  /// <summary>
  /// Built through the private constructor, whose bool argument is only there to tell it apart; it
  /// fills all four values with NaN.
  /// </summary>
  internal static PdfRectangle Empty => new(true);

  #region Constructors

  internal PdfRectangle(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height)
  {
  }

  internal PdfRectangle(Size size) : this(0, 0, size.Width, size.Height)
  {
  }

  /// <summary>
  /// The two corners may come in any order; (5,5) and (2,1) give width -3 and height -4, stored as
  /// X 2, Y 1, W 3, H 4.
  /// </summary>
  internal PdfRectangle(Point point1, Point point2) : this(point1.X, point1.Y, point2.X - point1.X, point2.Y - point1.Y)
  {
  }

  /// <summary>
  /// Creates a new Rectangle instance
  /// </summary>
  /// <exception cref="System.ArgumentException">When a value is not finite</exception>
  internal PdfRectangle(double x, double y, double width, double height)
  {
    if (double.IsInfinity(x) || double.IsNaN(x))
      throw new ArgumentException("The value must be finite.", nameof(x));

    if (double.IsInfinity(y) || double.IsNaN(y))
      throw new ArgumentException("The value must be finite.", nameof(y));

    if (double.IsInfinity(width) || double.IsNaN(width))
      throw new ArgumentException("The value must be finite.", nameof(width));

    if (double.IsInfinity(height) || double.IsNaN(height))
      throw new ArgumentException("The value must be finite.", nameof(height));

    if (width >= 0)
    {
      X = x;
      Width = width;
    }
    else
    {
      // A negative width moves the left edge; x 10 with width -4 is stored as X 6, W 4.
      X = x + width;
      Width = -width;
    }

    if (height >= 0)
    {
      Y = y;
      Height = height;
    }
    else
    {
      Y = y + height;
      Height = -height;
    }
  }

  PdfRectangle(bool empty)
  {
    X = double.NaN;
    Y = double.NaN;
    Width = double.NaN;
    Height = double.NaN;
  }
  #endregion

  #region Public Properties

  internal double X { get; }

  internal double Y { get; }

  internal double Width { get; }

  internal double Height { get; }

  /// <summary>
  /// A default PdfRectangle has all zeros and is not empty; only Empty has a NaN width.
  /// </summary>
  internal bool IsEmpty => double.IsNaN(Width);

  internal double Left => this.X;

  internal double Right => this.X + this.Width;

  internal double Top => this.Y + this.Height;

  internal double Bottom => this.Y;

  internal Point Location => new Point(this.X, this.Y);

  internal Size Size => new Size(this.Width, this.Height);


  internal Point TopLeft => new Point(this.Left, this.Top);
  internal Point TopRight => new Point(this.Right, this.Top);

  internal Point BottomLeft => new Point(this.Left, this.Bottom);
  internal Point BottomRight => new Point(this.Right, this.Bottom);

  #endregion

  #region Public Methods

  public static bool operator ==(PdfRectangle rect1, PdfRectangle rect2) => Equals(rect1, rect2);

  public static bool operator !=(PdfRectangle rect1, PdfRectangle rect2) => !Equals(rect1, rect2);

  public static bool Equals(PdfRectangle rect1, PdfRectangle rect2)
  {
    // Two empties count as equal even though NaN never equals NaN.
    if (rect1.IsEmpty)
      return rect2.IsEmpty;

    if (rect2.IsEmpty)
      return false;

    return rect1.X == rect2.X && rect1.Y == rect2.Y && rect1.Width == rect2.Width && rect1.Height == rect2.Height;
  }

  public bool Equals(PdfRectangle other) => Equals(this, other);

  public override bool Equals(object obj)
  {
    return obj is PdfRectangle rect && Equals(this, rect);

  }

  public override int GetHashCode()
  {
    int hashCode = 17 * 31;
    hashCode = ((((hashCode + this.X.GetHashCode()) * 31) + this.Y.GetHashCode()) * 31) + this.Width.GetHashCode();
    hashCode = (hashCode * 31) + this.Height.GetHashCode();
    return hashCode;
  }

  public override string ToString() => string.Format(
        CultureInfo.InvariantCulture,
        "({0}, {1}, {2}, {3})",
        this.X,
        this.Y,
        this.Width,
        this.Height);

  #endregion

  internal static PdfRectangle Intersect(PdfRectangle rect1, PdfRectangle rect2) =>
    rect1.Intersect(rect2);

  internal static PdfRectangle Union(PdfRectangle rect1, PdfRectangle rect2) =>
    rect1.Union(rect2);

  internal PdfRectangle Intersect(PdfRectangle rect)
  {
    if (this.IsEmpty || rect.IsEmpty)
      return Empty;

    double resultLeft = Math.Max(this.Left, rect.Left);
    double resultBottom = Math.Max(this.Bottom, rect.Bottom);
    double resultWidth = Math.Min(this.Right, rect.Right) - resultLeft;
    double resultHeight = Math.Min(this.Top, rect.Top) - resultBottom;
    // Rectangles that only touch give zero width or height and return Empty; (0,0,2,2) and
    // (2,0,2,2) share only an edge.
    if (resultWidth <= 0 || resultHeight <= 0)
      return Empty;

    return new PdfRectangle(resultLeft, resultBottom, resultWidth, resultHeight);
  }

  internal PdfRectangle Union(PdfRectangle rect)
  {
    if (this.IsEmpty)
      return rect;

    if (rect.IsEmpty)
      return this;

    double resultLeft = Math.Min(this.Left, rect.Left);
    double resultBottom = Math.Min(this.Bottom, rect.Bottom);
    // Union of (0,0,1,1) and (2,3,1,1) is (0,0,3,4); the gap between them is included.
    double resultWidth = Math.Max(0, Math.Max(this.Right, rect.Right) - resultLeft);
    double resultHeight = Math.Max(0, Math.Max(this.Top, rect.Top) - resultBottom);

    return new PdfRectangle(resultLeft, resultBottom, resultWidth, resultHeight);
  }

  internal PdfRectangle Inflate(
    double left,
    double top,
    double right,
    double bottom)
  {
    if (double.IsInfinity(left) || double.IsNaN(left))
      throw new ArgumentException("The value must be finite.", nameof(left));

    if (double.IsInfinity(top) || double.IsNaN(top))
      throw new ArgumentException("The value must be finite.", nameof(top));

    if (double.IsInfinity(right) || double.IsNaN(right))
      throw new ArgumentException("The value must be finite.", nameof(right));

    if (double.IsInfinity(bottom) || double.IsNaN(bottom))
      throw new ArgumentException("The value must be finite.", nameof(bottom));

    // Inflating Empty throws instead of returning Empty.
    if (this.IsEmpty)
      throw new InvalidOperationException("The rectangle is empty.");

    // Positive values push each edge outward; (0,0,10,10) inflated by 1 on each side becomes
    // (-1,-1,12,12).
    double newLeft = this.Left - left;
    double newBottom = this.Bottom - bottom;
    double newWidth = this.Right + right - newLeft;
    double newHeight = this.Top + top - newBottom;
    // Only a negative size returns Empty; left and right of -6 on width 10 give -2, while an exact
    // zero width is kept.
    if (newWidth < 0 || newHeight < 0)
      return Empty;

    return new PdfRectangle(newLeft, newBottom, newWidth, newHeight);
  }
}
