/*
 * Defines an immutable set of stroke settings (paint, opacity, thickness, cap, join, dash pattern
 * and miter limit). The internal constructor validates them once, and nothing changes them
 * afterwards. Callers start from the shared Default pen and derive variants through the Set
 * methods. Each Set method funnels into ReturnSameOrCreateNew, so an unchanged value hands back
 * the same instance and a changed one goes through the constructor's checks again. Equality and
 * hashing cover all seven properties, so two separately built pens with the same settings compare
 * equal and hash alike.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a pen used to stroke a renderer's path
  /// methods.
  /// </summary>
  /// <seealso cref="Canvas"/>
  /// <seealso cref="DeviceRGBColor"/>
  /// <seealso cref="DeviceCMYKColor"/>
  /// <seealso cref="DeviceGrayColor"/>
  /// <seealso cref="Brush"/>
  /// <seealso cref="LineCapStyle"/>
  /// <seealso cref="LineJoinStyle"/>
  public sealed class Pen : IEquatable<Pen>
  {
    /// <summary>Provides a pen with default values.</summary>
    /// <value>A pen used to stroke a renderer's path methods.</value>
    public static readonly Pen Default = new Pen(
                  Xceed.PdfLibrary.NET.LineCapStyle.Butt,
                  GraphicsState.DefaultLineDashPattern,
                  Xceed.PdfLibrary.NET.LineJoinStyle.Miter,
                  10,
                  GraphicsState.DefaultPaint,
                  1,
                  1);

    /// <summary>Creates a pen used to stroke a renderer's path methods.</summary>
    /// <param name="lineCapStyle">
    /// Specifies the shape to be used at the ends of the open sub-paths when
    /// they are stroked
    /// </param>
    /// <param name="lineDashPattern">A dash pattern</param>
    /// <param name="lineJoinStyle">
    /// Specifies the shape to be used at the corners of paths that are stroked
    /// </param>
    /// <param name="miterLimit">
    /// Maximum length of miters, measured as the distance between the outer corner
    /// of the joined paths and the corner where the inner edges intersect.
    /// </param>
    /// <param name="paint">
    /// Paint with which to fill the pen's stroke. This argument must not be null.
    /// </param>
    /// <param name="opacity">
    /// Opacity with which to fill the pen's stroke from 0 (transparent) to
    /// 1(opaque).
    /// </param>
    /// <param name="thickness">
    /// The thickness of the pen's stroke in default user space units
    /// </param>
    /// <seealso cref="SetLineCapStyle(LineCapStyle)"/>
    /// <seealso cref="SetLineDashPattern(DashPattern)"/>
    /// <seealso cref="SetLineJoinStyle(LineJoinStyle)"/>
    /// <seealso cref="SetMiterLimit(Double)"/>
    /// <seealso cref="SetPaint(Paint)"/>
    /// <seealso cref="SetOpacity(Double)"/>
    /// <seealso cref="SetThickness(Double)"/>
    internal Pen(
      LineCapStyle lineCapStyle,
      DashPattern lineDashPattern,
      LineJoinStyle lineJoinStyle,
      double miterLimit,
      Paint paint,
      double opacity,
      double thickness)
    {
      // A null paint is refused up front, so every constructed pen holds a paint, including pens
      // derived through SetPaint.
      if (paint == null)
        throw new ArgumentNullException("paint");

      // Opacity is checked by the shared graphics-state alpha rule. SetOpacity and
      // ImageDefinition.Opacity use the same rule, so the accepted range is consistent between
      // them.
      GraphicsState.ValidateAlpha(opacity);

      // A miter limit below 1 is refused; for example 0.5 throws ArgumentOutOfRangeException. NaN
      // passes this test because every comparison with NaN is false, which is why a separate
      // finiteness check follows.
      if (miterLimit < 1)
        throw new ArgumentOutOfRangeException(
          "miterLimit",
          miterLimit,
          "The miter limit must be greater than or equal to 1.");

      // Catches NaN and positive infinity, which slip past the lower-bound test; negative infinity
      // has already been stopped there.
      if (double.IsNaN(miterLimit) || double.IsInfinity(miterLimit))
        throw new ArgumentException("The miter limit must be finite.", "miterLimit");

      // Zero thickness is accepted and only negative values are refused here. NaN again falls
      // through to the next check.
      if (thickness < 0)
        throw new ArgumentOutOfRangeException(
          "thickness",
          thickness,
          "The thickness must be non-negative");

      // Rejects NaN and positive infinity, so Thickness always ends up finite and zero or more.
      if (double.IsNaN(thickness) || double.IsInfinity(thickness))
        throw new ArgumentException("The thickness must be finite.", "thickness");

      // Assignment comes only after every check has passed, so no pen exists with a value that
      // failed validation.
      LineCapStyle = lineCapStyle;
      LineDashPattern = lineDashPattern;
      LineJoinStyle = lineJoinStyle;
      MiterLimit = miterLimit;
      Paint = paint;
      Opacity = opacity;
      Thickness = thickness;
    }

    /// <summary>
    /// Returns the pen's paint.
    /// </summary>
    /// <returns> The pen's paint.</returns>
    /// <seealso cref="SetPaint(Paint)"/>
    public Paint Paint { get; }

    /// <summary>
    /// Returns the pen's opacity.
    /// </summary>
    /// <returns>
    /// The pen's opacity from 0.0 to 1.0.
    /// 0.0 represents a fully transparent paint.
    /// 1.0 represents a fully opaque paint.
    /// </returns>
    /// <seealso cref="SetOpacity(Double)"/>
    public double Opacity { get; }

    /// <summary>
    /// Returns the pen's line cap style.
    /// </summary>
    /// <returns> The pen's line cap style.</returns>
    /// <seealso cref="LineCapStyle"/>
    /// <seealso cref="SetLineCapStyle(LineCapStyle)"/>
    public LineCapStyle LineCapStyle { get; }

    /// <summary>
    /// Returns the pen's line dash pattern.
    /// </summary>
    /// <returns> The pen's line dash pattern.</returns>
    /// <seealso cref="DashPattern"/>
    /// <seealso cref="SetLineDashPattern(DashPattern)"/>
    public DashPattern LineDashPattern { get; }

    /// <summary>
    /// Returns the pen's line join style.
    /// </summary>
    /// <returns> The pen's line join style.</returns>
    /// <seealso cref="LineJoinStyle"/>
    /// <seealso cref="SetLineJoinStyle(LineJoinStyle)"/>
    public LineJoinStyle LineJoinStyle { get; }

    /// <summary>Returns the pen's miter limit.</summary>
    /// <returns> The pen's miter limit.</returns>
    /// <seealso cref="SetMiterLimit(Double)"/>
    public double MiterLimit { get; }

    /// <summary>
    /// Returns the pen's thickness in default user space units.
    /// </summary>
    /// <returns> The pen's thickness.</returns>
    /// <seealso cref="SetThickness(Double)"/>
    public double Thickness { get; }

    /// <summary>
    /// Check whether the two pens are equal.
    /// </summary>
    /// <param name="pen1">Pen one to compare.</param>
    /// <param name="pen2">Pen two to compare.</param>
    /// <returns>Returns a true if the pens are equal, a false otherwise.</returns>
    public static bool operator ==(Pen pen1, Pen pen2)
    {
      // Delegates to the static Equals, so == compares settings rather than references; two
      // separately created pens with equal properties are equal.
      return Equals(pen1, pen2);
    }

    /// <summary>
    /// Check whether the two pens are not equal.
    /// </summary>
    /// <param name="pen1">Pen one to compare.</param>
    /// <param name="pen2">Pen two to compare.</param>
    /// <returns>Returns a true if the pens are not equal, a false otherwise.</returns>
    public static bool operator !=(Pen pen1, Pen pen2)
    {
      return !Equals(pen1, pen2);
    }

    /// <summary>
    /// Check whether the two pens are equal.
    /// </summary>
    /// <param name="pen1">Pen one to compare.</param>
    /// <param name="pen2">Pen two to compare.</param>
    /// <returns>Returns a true if the pens are equal, a false otherwise.</returns>
    public static bool Equals(Pen pen1, Pen pen2)
    {
      // The object casts force a reference comparison. Using == on Pen here would call this
      // class's own operator, which calls back into this method without end.
      if ((object)pen1 == (object)pen2)
        return true;

      // Only one side can be null at this point, because both-null was caught by the reference
      // check above; null never equals a pen.
      if ((object)pen1 == null || (object)pen2 == null)
        return false;

      // Every stored property takes part. Paint and LineDashPattern use their types' == operators,
      // and the doubles use exact equality. For example, a thickness of 0.1 + 0.2 and one of 0.3
      // make different pens.
      return (pen1.Paint == pen2.Paint &&
          pen1.Opacity == pen2.Opacity &&
          pen1.Thickness == pen2.Thickness &&
          pen1.LineCapStyle == pen2.LineCapStyle &&
          pen1.LineDashPattern == pen2.LineDashPattern &&
          pen1.LineJoinStyle == pen2.LineJoinStyle &&
          pen1.MiterLimit == pen2.MiterLimit);
    }

    /// <summary>
    /// Check whether the supplied pen is a clone of this object.
    /// </summary>
    /// <param name="other">Pen to compare.</param>
    /// <returns>Returns a true if the pens are equal, a false otherwise.</returns>
    public bool Equals(Pen other)
    {
      return Equals(this, other);
    }

    /// <summary>
    /// Check whether the supplied object is a clone of this pen.
    /// </summary>
    /// <param name="obj">Object to compare.</param>
    /// <returns>Returns a true if the objects are equal, a false otherwise.</returns>
    public override bool Equals(object obj)
    {
      Pen pen = obj as Pen;
      // An object of another type, or null, gives false before the property comparison runs.
      return (object)pen != null && Equals(this, pen);
    }

    /// <summary>
    /// Retrieve the hashcode of the pen.
    /// </summary>
    /// <returns>Returns the hashcode of the pen.</returns>
    public override int GetHashCode()
    {
      // Combines the same seven properties that Equals compares, starting at 17 and multiplying by
      // 31 before each addition, so equal pens always hash alike. The unchecked blocks let
      // intermediate values wrap around the int range instead of throwing under checked
      // arithmetic.
      int result = 17;
      result = unchecked(31 * result + LineCapStyle.GetHashCode());
      result = unchecked(31 * result + (LineDashPattern == null ? 0 : LineDashPattern.GetHashCode()));
      result = unchecked(31 * result + LineJoinStyle.GetHashCode());
      result = unchecked(31 * result + MiterLimit.GetHashCode());
      result = unchecked(31 * result + Paint.GetHashCode());
      result = unchecked(31 * result + Opacity.GetHashCode());
      result = unchecked(31 * result + Thickness.GetHashCode());
      return result;
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// line cap style property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new line cap style.</param>
    /// <returns>A newly created pen.</returns>
    /// <seealso cref="LineCapStyle"/>
    public Pen SetLineCapStyle(LineCapStyle value)
    {
      // Like all the Set methods, this passes the current value of every property except the one
      // being replaced.
      return ReturnSameOrCreateNew(
        value,
        LineDashPattern,
        LineJoinStyle,
        MiterLimit,
        Paint,
        Opacity,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// line dash pattern property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new line dash pattern.</param>
    /// <returns>A newly created pen.</returns>
    /// <seealso cref="DashPattern"/>
    public Pen SetLineDashPattern(DashPattern value)
    {
      return ReturnSameOrCreateNew(
        LineCapStyle,
        value,
        LineJoinStyle,
        MiterLimit,
        Paint,
        Opacity,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// line join style property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new line join style.</param>
    /// <returns>A newly created pen.</returns>
    /// <seealso cref="LineJoinStyle"/>
    public Pen SetLineJoinStyle(LineJoinStyle value)
    {
      return ReturnSameOrCreateNew(
        LineCapStyle,
        LineDashPattern,
        value,
        MiterLimit,
        Paint,
        Opacity,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// miter limit property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new miter limit.</param>
    /// <returns>A newly created pen.</returns>
    public Pen SetMiterLimit(double value)
    {
      // Going through ReturnSameOrCreateNew means a new miter limit is still held to the
      // constructor's rule: finite and at least 1.
      return ReturnSameOrCreateNew(
        LineCapStyle,
        LineDashPattern,
        LineJoinStyle,
        value,
        Paint,
        Opacity,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// paint property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new paint.</param>
    /// <returns>A newly created pen.</returns>
    public Pen SetPaint(Paint value)
    {
      // Rejecting null here reports the caller's parameter name, value, rather than the
      // constructor's paint.
      if (value == null)
        throw new ArgumentNullException("value");

      return ReturnSameOrCreateNew(
        LineCapStyle,
        LineDashPattern,
        LineJoinStyle,
        MiterLimit,
        value,
        Opacity,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// opacity property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new opacity.</param>
    /// <returns>A newly created pen.</returns>
    public Pen SetOpacity(double value)
    {
      // Validated before the same-or-new comparison, so an out-of-range opacity throws here before
      // any pen is considered.
      GraphicsState.ValidateAlpha(value);
      return ReturnSameOrCreateNew(
        LineCapStyle,
        LineDashPattern,
        LineJoinStyle,
        MiterLimit,
        Paint,
        value,
        Thickness);
    }

    /// <summary>
    /// Creates a pen that has the same properties as this pen except for the
    /// thickness property, which is set to the supplied value.
    /// </summary>
    /// <param name="value">The pen's new thickness.</param>
    /// <returns>A newly created pen.</returns>
    public Pen SetThickness(double value)
    {
      // Thickness is checked only inside the constructor, which runs only when the value differs;
      // passing the current thickness returns this pen unchanged.
      return ReturnSameOrCreateNew(
        LineCapStyle,
        LineDashPattern,
        LineJoinStyle,
        MiterLimit,
        Paint,
        Opacity,
        value);
    }

    /// <summary>
    /// Return the same object if the properties did not change
    /// or create a new object by cloning the current object.
    /// </summary>
    /// <param name="lineCapStyle">The new line cap style.</param>
    /// <param name="lineDashPattern">The new line dash pattern.</param>
    /// <param name="lineJoinStyle">The new line join style.</param>
    /// <param name="miterLimit">The new miter limit.</param>
    /// <param name="paint">The new paint.</param>
    /// <param name="opacity">The new opacity.</param>
    /// <param name="thickness">The new thickness.</param>
    private Pen ReturnSameOrCreateNew(
      LineCapStyle lineCapStyle,
      DashPattern lineDashPattern,
      LineJoinStyle lineJoinStyle,
      double miterLimit,
      Paint paint,
      double opacity,
      double thickness)
    {
      // Compares each argument with the current value using the same operators as Equals. When all
      // seven match, the existing instance is returned; for example, Default.SetThickness(1)
      // yields Default itself with no new allocation.
      if (Paint == paint &&
        Opacity == opacity &&
        Thickness == thickness &&
        LineCapStyle == lineCapStyle &&
        LineDashPattern == lineDashPattern &&
        LineJoinStyle == lineJoinStyle &&
        MiterLimit == miterLimit)
      {
        return this;
      }
      else
        return new Pen(lineCapStyle, lineDashPattern, lineJoinStyle, miterLimit, paint, opacity, thickness);
    }
  }
}
