/*
 * Forms the common base for paints and routes all equality through one static Equals. That method
 * settles reference identity and nulls before calling the subclass's typed Equals. Equals(object)
 * is sealed here so no subclass can bypass the path.
 */
namespace Xceed.PdfLibrary.NET;
using System;

/// <summary>
/// Base class for different color/pattern specifications
/// </summary>
public abstract class Paint : IEquatable<Paint>
{
  #region Public Methods

  public abstract bool Equals(Paint other);

  public abstract override int GetHashCode();

  public static bool operator ==(Paint paint1, Paint paint2) =>
    Paint.Equals(paint1, paint2);

  public static bool operator !=(Paint paint1, Paint paint2) =>
    !Paint.Equals(paint1, paint2);

  public static bool Equals(Paint paint1, Paint paint2)
  {
    // Covers both arguments being null, which counts as equal.
    if (ReferenceEquals(paint1, paint2))
      return true;

    // A single null never reaches the subclass comparison.
    if (paint1 is null || paint2 is null)
      return false;

    return paint1.Equals(paint2);
  }

  /// <summary>
  /// Any non-Paint object, including null, is unequal.
  /// </summary>
  public sealed override bool Equals(object obj)
  {
    var other = obj as Paint;
    return other != null && Paint.Equals(this, other);
  }
  #endregion
}
