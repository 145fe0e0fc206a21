// Stand-in for the maker's chart renderer, part Xceed.Chart.Utilities (helpers).
using System;

namespace Xceed.Chart.Utilities
{
	/// <summary>Shared random source for the random data fills of the series.</summary>
	public static class RandomGenerator
	{
		static readonly Random s_Random = new Random();

		public static double NextDouble(double min, double max)
		{
			return min + s_Random.NextDouble() * (max - min);
		}
	}
}
