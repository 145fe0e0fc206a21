/*
 * Holds an immutable 2D affine transform with six finite components, used in row-vector form: a
 * point (x, y) maps to (x*ScaleX + y*SkewX + TranslateX, x*SkewY + y*ScaleY + TranslateY). Each
 * setter, product, inverse or rotation returns a new instance, or the same instance when nothing
 * changes. The constructor rejects NaN and infinities, so no instance holds them. A.Multiply(B)
 * applies A first and then B, and Combine and CreateCenteredTransform rely on that order to build
 * transforms step by step. Equality is exact per component, while AreClose accepts differences
 * under 0.000001.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Xceed.PdfLibrary.NET
{
  [Serializable]
  internal sealed class Matrix : IEquatable<Matrix>
  {
    /// <summary>
    /// Built by the private parameterless constructor as (1, 1, 0, 0, 0, 0). IsIdentity compares
    /// against it, so both Multiply overloads and Invert can skip their arithmetic.
    /// </summary>
    internal static readonly Matrix Identity = new Matrix();

    /// <summary>
    /// Every component passes EnsureIsFinite, so NaN or infinity throws ArgumentException naming
    /// that parameter. The Set methods also build through here, so their new values are checked
    /// too.
    /// </summary>
    internal Matrix(double scaleX, double scaleY, double skewX, double skewY, double translateX, double translateY)
    {
      ScaleX = EnsureIsFinite(scaleX, "scaleX");
      ScaleY = EnsureIsFinite(scaleY, "scaleY");
      SkewX = EnsureIsFinite(skewX, "skewX");
      SkewY = EnsureIsFinite(skewY, "skewY");
      TranslateX = EnsureIsFinite(translateX, "translateX");
      TranslateY = EnsureIsFinite(translateY, "translateY");
    }

    private Matrix()
      : this(1, 1, 0, 0, 0, 0) 
    {
    }

    internal double ScaleX
    {
      get;
    }

    internal double ScaleY
    {
      get;
    }

    internal double SkewX
    {
      get;
    }

    internal double SkewY
    {
      get;
    }

    internal double TranslateX
    {
      get;
    }

    internal double TranslateY
    {
      get;
    }

    public static bool operator ==(Matrix matrix1, Matrix matrix2)
    {
      return Equals(matrix1, matrix2);
    }

    public static bool operator !=(Matrix matrix1, Matrix matrix2)
    {
      return !(matrix1 == matrix2);
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
    public static bool Equals(Matrix matrix1, Matrix matrix2)
    {
      // Two null references count as equal here, because ReferenceEquals is true for them.
      if(ReferenceEquals(matrix1, matrix2))
        return true;

      // Both operands are cast to object so this null test does not call the overloaded ==
      // operator, which would call straight back into this method.
      if((object)matrix1 == null || (object)matrix2 == null)
        return false;

      // The comparison is exact, so 0.1 + 0.2 and 0.3 differ; use AreClose when a tolerance is
      // wanted.
      return matrix1.TranslateX == matrix2.TranslateX
          && matrix1.TranslateY == matrix2.TranslateY
          && matrix1.ScaleX == matrix2.ScaleX
          && matrix1.ScaleY == matrix2.ScaleY
          && matrix1.SkewX == matrix2.SkewX
          && matrix1.SkewY == matrix2.SkewY;
    }

    public bool Equals(Matrix other)
    {
      return Equals(this, other);
    }

    public override bool Equals(object obj)
    {
      var other = obj as Matrix;
      return other != null && Equals(this, other);
    }

      /// <summary>
      /// Returns the hash code for this Matrix.
      /// </summary>
      /// <returns>
      /// The hash code.
      /// </returns>
      [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
      public override int GetHashCode()
      {
          // Seed 19 and multiplier 37 fold the six component hashes in a fixed order over the same
          // fields Equals compares. unchecked lets the running product wrap instead of throwing on
          // overflow.
          int result = 19;
          unchecked
          {
              result = 37 * result + this.ScaleX.GetHashCode();
              result = 37 * result + this.ScaleY.GetHashCode();
              result = 37 * result + this.SkewX.GetHashCode();
              result = 37 * result + this.SkewY.GetHashCode();
              result = 37 * result + this.TranslateX.GetHashCode();
              result = 37 * result + this.TranslateY.GetHashCode();
          }
          return result;
      }

    public override string ToString()
    {
      return string.Format(
        "Scale: ({0}, {1}), Skew: ({2}, {3}), Translate: ({4}, {5})",
        ScaleX, ScaleY, SkewX, SkewY, TranslateX, TranslateY);
    }

    internal static Matrix Translate(double dx, double dy)
    {
      return new Matrix(1, 1, 0, 0, dx, dy);
    }

    internal static Matrix Rotate(double rotationAngle)
    {
      // The angle is in degrees, as the π/180 conversion below shows. After normalising, anything
      // within 0.001 degree of zero yields identity components without any trigonometry.
      double normalizedAngle = MathUtils.NormalizeRotationAngle(rotationAngle);

      if(Math.Abs(normalizedAngle) < 0.001)
        return new Matrix(1, 1, 0, 0, 0, 0);

      // Example: 90 degrees gives sin 1 and cos 6.1e-17, which rounds to 0, so the result is (0,
      // 0, -1, 1, 0, 0) and point (1, 0) maps to (0, 1).
      double alpha = normalizedAngle * Math.PI / 180.0;
      const int decimals = 6; // arbitrary to avoid * and / by very small or very big numbers
      double skew = Math.Round(Math.Sin(alpha), decimals);
      double scale = Math.Round(Math.Cos(alpha), decimals);
      return new Matrix(scale, scale, -skew, skew, 0, 0);
    }

    internal static bool IsIdentity(Matrix matrix)
    {
      // Unlike Equals, this throws on null. The comparison is exact, so a component that is off by
      // 1e-12 means the matrix is not the identity.
      if(matrix == null)
        throw new ArgumentNullException("matrix");

      return Matrix.Equals(matrix, Matrix.Identity);
    }

    [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
    internal static bool AreClose(Matrix matrix1, Matrix matrix2)
    {
      if(matrix1 == null)
        throw new ArgumentNullException("matrix1");
      if(matrix2 == null)
        throw new ArgumentNullException("matrix2");

      // Each pair of components must differ by less than 0.000001 in absolute terms; null
      // arguments throw here instead of returning false.
      return AreClose(matrix1.TranslateX, matrix2.TranslateX)
          && AreClose(matrix1.TranslateY, matrix2.TranslateY)
          && AreClose(matrix1.ScaleX, matrix2.ScaleX)
          && AreClose(matrix1.ScaleY, matrix2.ScaleY)
          && AreClose(matrix1.SkewX, matrix2.SkewX)
          && AreClose(matrix1.SkewY, matrix2.SkewY);
    }

    /// <summary>
    /// Returns this same instance when the value is unchanged, otherwise a copy with one component
    /// replaced. The same pattern holds for the Set methods below.
    /// </summary>
    internal Matrix SetScaleX(double value)
    {
      return value == ScaleX ? this : new Matrix(value, ScaleY, SkewX, SkewY, TranslateX, TranslateY);
    }

    internal Matrix SetScaleY(double value)
    {
      return value == ScaleY ? this : new Matrix(ScaleX, value, SkewX, SkewY, TranslateX, TranslateY);
    }

    internal Matrix SetSkewX(double value)
    {
      return value == SkewX ? this : new Matrix(ScaleX, ScaleY, value, SkewY, TranslateX, TranslateY);
    }

    internal Matrix SetSkewY(double value)
    {
      return value == SkewY ? this : new Matrix(ScaleX, ScaleY, SkewX, value, TranslateX, TranslateY);
    }

    internal Matrix SetTranslateX(double value)
    {
      return value == TranslateX ? this : new Matrix(ScaleX, ScaleY, SkewX, SkewY, value, TranslateY);
    }

    internal Matrix SetTranslateY(double value)
    {
      return value == TranslateY ? this : new Matrix(ScaleX, ScaleY, SkewX, SkewY, TranslateX, value);
    }

    internal Matrix SetScale(double x, double y)
    {
      return x == ScaleX && y == ScaleY ? this : new Matrix(x, y, SkewX, SkewY, TranslateX, TranslateY);
    }

    internal Matrix SetSkew(double x, double y)
    {
      return x == SkewX && y == SkewY ? this : new Matrix(ScaleX, ScaleY, x, y, TranslateX, TranslateY);
    }

    internal Matrix SetTranslate(double x, double y)
    {
      return x == TranslateX && y == TranslateY ? this : new Matrix(ScaleX, ScaleY, SkewX, SkewY, x, y);
    }

    internal Matrix Multiply(Matrix matrix)
    {
      if(matrix == null)
        throw new ArgumentNullException("matrix");

      // The identity shortcuts return the other operand's own instance, which needs no copy
      // because nothing changes a matrix after construction.
      if(IsIdentity(this))
        return matrix;

      if(IsIdentity(matrix))
        return this;

      // Computes this × matrix for the layout [ScaleX SkewY; SkewX ScaleY] plus the translation
      // row, so the result applies this first. Example: Translate(10, 0).Multiply(Rotate(90))
      // sends (0, 0) to (10, 0) and then to (0, 10).
      double newScaleX = ScaleX * matrix.ScaleX + SkewY * matrix.SkewX;
      double newScaleY = SkewX * matrix.SkewY + ScaleY * matrix.ScaleY;
      double newSkewX = SkewX * matrix.ScaleX + ScaleY * matrix.SkewX;
      double newSkewY = ScaleX * matrix.SkewY + SkewY * matrix.ScaleY;
      double newTranslateX = TranslateX * matrix.ScaleX + TranslateY * matrix.SkewX + matrix.TranslateX;
      double newTranslateY = TranslateX * matrix.SkewY + TranslateY * matrix.ScaleY + matrix.TranslateY;
      return new Matrix(newScaleX, newScaleY, newSkewX, newSkewY, newTranslateX, newTranslateY);
    }

    internal Point Multiply(Point point)
    {
      if(IsIdentity(this))
        return point;

      // The homogeneous coordinate 1 adds the translation once. Example: Translate(10, 20) maps
      // (1, 2) to (11, 22).
      const int zCoord = 1;
      double x = point.X;
      double y = point.Y;
      double newX = x * ScaleX + y * SkewX + TranslateX * zCoord;
      double newY = x * SkewY + y * ScaleY + TranslateY * zCoord;
      var trans = new Point(newX, newY);
      return trans;
    }

    internal Matrix Invert()
    {
      if(IsIdentity(this))
        return this;

      // The determinant is ScaleX*ScaleY - SkewY*SkewX. A magnitude below 1e-9 throws
      // InvalidOperationException instead of dividing by a near-zero value.
      double det = ScaleX * ScaleY - SkewY * SkewX;
      if(Math.Abs(det) < 1E-09)
        throw new InvalidOperationException("Matrix is not invertible");

      // Example: ScaleX 2, ScaleY 4 and translation (10, 20) give det 8 and the inverse (0.5,
      // 0.25, 0, 0, -5, -5), which sends (10, 20) back to (0, 0).
      var ret = new Matrix(ScaleY / det, ScaleX / det, -SkewX / det, -SkewY / det,
          (SkewX * TranslateY - ScaleY * TranslateX) / det, (SkewY * TranslateX - ScaleX * TranslateY) / det);
      return ret;
    }

    internal void Decompose(out Matrix scaleMatrix, out Matrix shearMatrix, out Matrix translationMatrix, out Matrix rotationMatrix)
    {
      // this matrix of the form: 
      // | a  c  0 |
      // | b  d  0 |
      // | tx ty 1 |
      // can be decomposed into product of typical transforms
      // | sx 0  0 |   | 1  0  0 |   | 1  0  0 |   | cos -sin 0 |
      // | 0  sy 0 | x | r  1  0 | x | 0  1  0 | x | sin  cos 0 |
      // | 0  0  1 |   | 0  0  1 |   | tx ty 1 |   | 0    0   1 |  

      double denominator = ScaleX * ScaleY - SkewY * SkewX;
      // This determinant is the divisor for the shear factor and the Y scale, so a near-zero value
      // throws rather than producing huge or infinite components.
      if(Math.Abs(denominator) < 1E-09)
        throw new InvalidOperationException("Matrix is not decomposable.");

      // The X scale is the length of (ScaleX, SkewY). It divides the Y scale below, hence the
      // second check.
      double tmpDenominator = Math.Sqrt(ScaleX * ScaleX + SkewY * SkewY);
      if(Math.Abs(tmpDenominator) < 1E-09)
        throw new InvalidOperationException("Matrix is not decomposable.");

      // Example: a pure 90 degree rotation (0, 0, -1, 1) gives det 1, both scales 1 and shear 0.
      // Its angle atan2(1, 0) yields sin 1 and cos 0 after six-decimal rounding, so the rotation
      // part matches Rotate(90).
      double newSy = denominator / tmpDenominator;
      double newR = (ScaleX * SkewX + SkewY * ScaleY) / denominator;

      double angle = Math.Atan2(SkewY, ScaleX);

      const int decimals = 6; // arbitrary to avoid * and / by very small or very big numbers
      double newSin = Math.Round(Math.Sin(angle), decimals);
      double newCos = Math.Round(Math.Cos(angle), decimals);

      scaleMatrix = new Matrix(tmpDenominator, newSy, 0, 0, 0, 0);
      shearMatrix = new Matrix(1, 1, newR, 0, 0, 0);
      translationMatrix = new Matrix(1, 1, 0, 0, TranslateX, TranslateY);
      rotationMatrix = new Matrix(newCos, newCos, -newSin, newSin, 0, 0);
    }

    internal static Matrix Combine(Matrix scaleMatrix, Matrix shearMatrix, Matrix translationMatrix, Matrix rotationMatrix)
    {
      if(scaleMatrix == null)
        throw new ArgumentNullException("scaleMatrix");
      if(shearMatrix == null)
        throw new ArgumentNullException("shearMatrix");
      if(translationMatrix == null)
        throw new ArgumentNullException("translationMatrix");
      if(rotationMatrix == null)
        throw new ArgumentNullException("rotationMatrix");
      // Multiplies in the order scale, shear, rotation, translation, which is not the argument
      // order. The translation therefore comes last and is not scaled or rotated.
      return scaleMatrix.Multiply(shearMatrix).Multiply(rotationMatrix).Multiply(translationMatrix);
    }

    internal static Matrix CreateCenteredTransform(double width, double height, double rotationAngle, double centerX, double centerY)
    {
      // The unit square is first shifted so its centre sits at the origin, then scaled to width ×
      // height, rotated about that centre and moved to (centerX, centerY). Example: width 100,
      // height 50, angle 0 and centre (200, 300) send (0, 0) to (150, 275) and (1, 1) to (250,
      // 325).
      return Translate(-0.5, -0.5).Multiply(new Matrix(width, height, 0, 0, 0, 0)).Multiply(Rotate(rotationAngle)).Multiply(Translate(centerX, centerY));
    }

    private static double EnsureIsFinite(double value, string paramName)
    {
      // IsInfinity covers both signs; NaN needs its own test.
      if(double.IsInfinity(value) || double.IsNaN(value))
        throw new ArgumentException("The value must be finite", paramName);
      return value;
    }

    private static bool AreClose(double x, double y)
    {
      // The tolerance is absolute, not relative, so large values such as 1e9 still have to agree
      // to within 0.000001.
      const double epsilon = 0.000001;
      return Math.Abs(x - y) < epsilon;
    }
  }
}
