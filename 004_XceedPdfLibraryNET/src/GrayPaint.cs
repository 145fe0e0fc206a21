/*
 * Holds a grayscale paint whose value goes through MathUtils.Clamp with bounds 0 and 1 before it
 * is stored. Equality compares the stored doubles exactly, and the hash comes from the same
 * double, so equal paints hash alike.
 */
namespace Xceed.PdfLibrary.NET;

/// <summary>
/// Paint that represents a grayscale color
/// </summary>
public sealed class GrayPaint : Paint
{
  #region Constructors

  public GrayPaint(double gray)
  {
    this.Gray = MathUtils.Clamp(gray, 0d, 1d);
  }

  #endregion

  #region Public Properties

  /// <summary>
  /// Gray value (0.0 to 1.0)
  /// </summary>
  public double Gray { get; }

  #endregion

  #region Public Methods

  public override bool Equals(Paint other)
  {
    var otherGrayPaint = other as GrayPaint;
    // Comparison is exact, so 0.1 + 0.2 and 0.3 give unequal paints.
    return otherGrayPaint != null && (this.Gray == otherGrayPaint.Gray);
  }

  public override int GetHashCode()
  {
    return this.Gray.GetHashCode();
  }
  #endregion
}
