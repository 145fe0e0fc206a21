/*
 * Numeric helpers for page geometry: finite checks, angle normalization to [0, 360), clamping,
 * reading a rotation angle from a matrix, and comparing doubles or rectangles within a fixed 0.001
 * tolerance.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal class MathUtils
    {
        internal static double NormalizeRotationAngle(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentException("The value must be finite.", "value");
            }

            // C# % keeps the dividend's sign, so 360 is added before the second modulo: -450 gives
            // -90, then 270.
            return ((value % 360.0) + 360.0) % 360.0;
        }

        internal static double Clamp(double value, double min, double max)
        {
            // If min exceeds max, min is returned.
            return Math.Max(min, Math.Min(max, value));
        }

        /// <summary>
        /// Returns 0 for null, degenerate, sheared or mirrored matrices; otherwise the angle of
        /// (ScaleX, SkewY) in [0, 360). Example: ScaleX 0, SkewY 1, SkewX -1, ScaleY 0 gives 90.
        /// </summary>
        internal static double GetRotationAngle(Matrix matrix)
        {
            if (matrix == null)
                return 0;

            double xAxisLength = System.Math.Sqrt(matrix.ScaleX * matrix.ScaleX + matrix.SkewY * matrix.SkewY);
            double yAxisLength = System.Math.Sqrt(matrix.SkewX * matrix.SkewX + matrix.ScaleY * matrix.ScaleY);

            if (xAxisLength < 1e-9 || yAxisLength < 1e-9)
                return 0;

            // A nonzero dot product of the two vectors means shear.
            if (System.Math.Abs(matrix.ScaleX * matrix.SkewX + matrix.SkewY * matrix.ScaleY) > 1e-3)
                return 0;

            var det = matrix.ScaleX * matrix.ScaleY - matrix.SkewY * matrix.SkewX;
            if (det < 0)
                return 0;

            var degrees = System.Math.Atan2(matrix.SkewY, matrix.ScaleX) * 180.0 / System.Math.PI;
            return NormalizeRotationAngle(degrees);
        }

        internal static bool AreClose(double x, double y)
        {
            return System.Math.Abs(x - y) <= 0.001;
        }

        internal static bool AreClose(Rectangle x, Rectangle y)
        {
            return (AreClose(x.Left, y.Left) && AreClose(x.Top, y.Top) && AreClose(x.Width, y.Width) && AreClose(x.Height, y.Height));
        }

        internal static bool IsFinite(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>
        /// Null passes; only a present NaN or infinity throws.
        /// </summary>
        internal static void ValidateFinite(double? value, string parameterName)
        {
            if (value.HasValue && !IsFinite(value.Value))
            {
                throw new ArgumentOutOfRangeException(parameterName, "The value must be finite.");
            }
        }
    }
}
