/*
 * Holds an immutable 2D point with exact coordinate equality. Offset, SetX and SetY return new
 * points and leave this one unchanged. ValidatePoint checks that both coordinates are finite and
 * returns the point so the check can sit inline.
 */
namespace Xceed.PdfLibrary.NET;
using System;
using System.Globalization;

/// <summary>
/// Structure that stores 2 floating point numbers to represent a point in 2D space.
/// </summary>
[Serializable]
public readonly struct Point : IEquatable<Point>
{
  public static Point Origin => new(0, 0);

  public Point(double x, double y)
  {
    X = x;
    Y = y;
  }

  public double X { get; }

  public double Y { get; }

  #region Public Methods

  public static bool operator ==(Point point1, Point point2) => Equals(point1, point2);
  public static bool operator !=(Point point1, Point point2) => !(point1 == point2);

  /// <summary>
  /// Coordinates are compared exactly, so a point holding NaN is not equal to itself.
  /// </summary>
  public static bool Equals(Point point1, Point point2) => point1.X == point2.X && point1.Y == point2.Y;

  public bool Equals(Point other) => Equals(this, other);

  public override bool Equals(object obj) => obj is Point point && Equals(this, point);

  /// <summary>
  /// The XOR hash gives (1,2) and (2,1) the same value, and any point with equal coordinates hashes
  /// to 0.
  /// </summary>
  public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();

  public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0}, {1})", X, Y);

  #endregion

  public Point Offset(double offsetX, double offsetY) => new(X + offsetX, Y + offsetY);

  internal static Point ValidatePoint(Point point, string parameterName)
  {
    // Throws ArgumentOutOfRangeException with the caller's parameter name when either coordinate
    // is NaN or infinite.
    if (double.IsNaN(point.X) || double.IsInfinity(point.X) || double.IsNaN(point.Y) || double.IsInfinity(point.Y))
      throw new ArgumentOutOfRangeException(parameterName);

    return point;
  }

  internal Point SetX(double x) => new(x, Y);

  internal Point SetY(double y) => new(X, y);
}
