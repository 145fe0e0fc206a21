/*
 * Wraps one Color as a paint, with equality and hash both taken from that Color.
 */
namespace Xceed.PdfLibrary.NET;

/// <summary>
/// Paint that represents an RGB-color
/// </summary>
public sealed class RGBPaint : Paint
{
  #region Constructors

  public RGBPaint(Color color)
  {
    this.Color = color;
  }
  #endregion

  #region Public Properties

  /// <summary>
  /// Represents @this RGB color
  /// </summary>
  public Color Color { get; }
  #endregion

  #region Public Methods

  public override bool Equals(Paint other)
  {
    var otherRGBPaint = other as RGBPaint;
    // Uses Color's == operator, so two paints are equal exactly when their colors compare equal.
    return otherRGBPaint != null && this.Color == otherRGBPaint.Color;
  }

  public override int GetHashCode()
  {
    return this.Color.GetHashCode();
  }
  #endregion
}
