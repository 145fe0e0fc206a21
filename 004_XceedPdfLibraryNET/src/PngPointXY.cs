/*
 * Immutable pair of unsigned coordinates with value equality: the operators and every Equals
 * overload compare X and Y. The hash XORs the two component hashes, so (3, 5) and (5, 3) share a
 * hash, and ToString uses the invariant culture.
 */
using System;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
	[Serializable()]
	internal readonly struct PngPointXY : IEquatable<PngPointXY>
	{
		internal PngPointXY(uint x, uint y)
		{
			X = x;
			Y = y;
		}

		public uint X { get; }
		public uint Y { get; }

		public static bool operator ==(PngPointXY point1, PngPointXY point2)
		{
			return Equals(point1, point2);
		}

		public static bool operator !=(PngPointXY point1, PngPointXY point2)
		{
			return !(point1 == point2);
		}

		public static bool Equals(PngPointXY point1, PngPointXY point2)
		{
			return point1.X == point2.X && point1.Y == point2.Y;
		}

		public bool Equals(PngPointXY other)
		{
			return Equals(this, other);
		}

		public override bool Equals(object obj)
		{
			if (obj is PngPointXY)
			{
				PngPointXY point = (PngPointXY) obj;
				return Equals(this, point);
			}

			return false;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ Y.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format(
				provider: CultureInfo.InvariantCulture, 
				format: "({0}, {1})", 
				X, Y
			);
		}
	}
}
