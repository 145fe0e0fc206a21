/*
 * An immutable width and height pair in points with value equality. The == and != operators, both
 * Equals overloads and the static Equals all lead to one exact comparison of the two doubles.
 * GetHashCode combines the same two fields, so equal sizes hash alike. SetWidth and SetHeight
 * return a new Size with one dimension replaced and leave the original as it was.
 */
using System;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Represents the width and height of an object in terms of points.
    /// </summary>
    [Serializable]
    public readonly struct Size : IEquatable<Size>
    {
        /// <summary>
        /// Returns a fresh default value on each call with both dimensions 0, so Empty == new
        /// Size(0, 0) is true.
        /// </summary>
        public static Size Empty { get { return new Size(); } }

        /// <summary>
        /// Initializes a new instance of the <see cref="Size"/> structure with the specified width and height.
        /// </summary>
        /// <param name="width">The width of the object, in points.</param>
        /// <param name="height">The height of the object, in points.</param>
        public Size(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Gets the width of the object, in points.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Gets the height of the object, in points.
        /// </summary>
        public double Height { get; }

        /// <summary>
        /// Returns true if the first specified Size has the same value as the second. Otherwise, false.
        /// </summary>
        /// <param name="size1">The first Size being compared.</param>
        /// <param name="size2">The second Size being compared.</param>
        /// <returns>True if the first specified Size has the same value as the second. Otherwise, false.</returns>
        public static bool operator ==(Size size1, Size size2)
        {
            return Equals(size1, size2);
        }

        /// <summary>
        /// Returns true if the first specified Size has a different value than the second. Otherwise, false.
        /// </summary>
        /// <param name="size1">The first Size being compared.</param>
        /// <param name="size2">The second Size being compared.</param>
        /// <returns>True if the first specified Size has a different value than the second. Otherwise, false.</returns>
        public static bool operator !=(Size size1, Size size2)
        {
            return !(size1 == size2);
        }

        /// <inheritdoc cref="IEquatable{T}" />
        public static bool Equals(Size size1, Size size2)
        {
            // Doubles are compared exactly, so a width of 0.1 + 0.2 does not equal one of 0.3.
            // Because NaN never equals itself, a Size holding NaN is not equal even to itself.
            return (size1.Width == size2.Width &&
                    size1.Height == size2.Height);
        }

        /// <inheritdoc cref="IEquatable{T}" />
        public bool Equals(Size other)
        {
            return Equals(this, other);
        }

        /// <inheritdoc cref="object.Equals(object)" />
        public override bool Equals(object obj)
        {
            // Only a boxed Size can match; any other type, or null, gives false.
            if (obj is Size)
            {
                var size = (Size)obj;
                return Equals(this, size);
            }

            return false;
        }

        /// <inheritdoc cref="object.GetHashCode" />
        public override int GetHashCode()
        {
            // XOR makes a size and its transpose hash the same: (3, 4) and (4, 3) give the same
            // code while comparing unequal.
            return Width.GetHashCode() ^ Height.GetHashCode();
        }

        /// <inheritdoc cref="object.ToString" />
        public override string ToString()
        {
            // The invariant culture keeps a period as the decimal separator whatever the thread
            // culture is, e.g. "Width=612.5, Height=792".
            return string.Format(CultureInfo.InvariantCulture, "Width={0}, Height={1}", Width, Height);
        }

        /// <summary>
        /// The struct is readonly, so this returns a changed copy, and callers must use the
        /// returned value.
        /// </summary>
        internal Size SetWidth(double width)
        {
            return new Size(width, this.Height);
        }

        internal Size SetHeight(double height)
        {
            return new Size(this.Width, height);
        }
    }
}
