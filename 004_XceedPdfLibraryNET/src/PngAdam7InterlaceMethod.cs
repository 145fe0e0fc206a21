/*
 * Describes the seven Adam7 passes as a starting row and column plus a row and column step, and
 * derives from an image header how many scan lines each pass has and how many pixels each of those
 * lines holds. Both counters go through GetPatternForPass, so an invalid pass index throws before
 * any arithmetic. A pass whose start lies past the image edge yields zero pixels or zero lines.
 */
using System;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
	internal static class PngAdam7InterlaceMethod
	{
		internal static int PassCount => Patterns.Count;

		internal static Pattern GetPatternForPass(int pass)
		{
			if ((pass < 0) || (pass >= Patterns.Count))
				throw new ArgumentOutOfRangeException(nameof(pass));

			return Patterns[pass];
		}

		internal static int GetPixelsCountPerScanLine(PngImageHeader header, int pass)
		{
			Pattern pattern = GetPatternForPass(pass);
			int columnIncrement = pattern.ColumnIncrement;
			// Ceiling division of the pixels left after the start column by the step. For width 10
			// and pass 1 (column 4, step 8): (10 - 4 + 7) / 8 = 1 pixel. For width 3, Max clamps 3
			// - 4 to 0, giving (0 + 7) / 8 = 0, an empty pass.
			return (Math.Max(0, header.Width - pattern.ColumnIndex) + columnIncrement - 1) / columnIncrement;
		}

		internal static int GetScanLinesCount(PngImageHeader header, int pass)
		{
			Pattern pattern = GetPatternForPass(pass);
			int rowIncrement = pattern.RowIncrement;
			// Same ceiling division over rows. For height 5 and pass 2 (row 4, step 8): (5 - 4 +
			// 7) / 8 = 1 line.
			return (Math.Max(0, header.Height - pattern.RowIndex) + rowIncrement - 1) / rowIncrement;
		}

		internal readonly struct Pattern
		{
			internal Pattern(int rowIndex, int columnIndex, int rowIncrement, int columnIncrement)
			{
				RowIndex = rowIndex;
				ColumnIndex = columnIndex;
				RowIncrement = rowIncrement;
				ColumnIncrement = columnIncrement;
			}

			internal int RowIndex { get; }
			internal int RowIncrement { get; }
			internal int ColumnIndex { get; }
			internal int ColumnIncrement { get; }
		}

		private static readonly ReadOnlyCollection<Pattern> Patterns = new ReadOnlyCollection<Pattern>(new[] {
			new Pattern(0, 0, 8, 8),
			new Pattern(0, 4, 8, 8),
			new Pattern(4, 0, 8, 4),
			new Pattern(0, 2, 4, 4),
			new Pattern(2, 0, 4, 2),
			new Pattern(0, 1, 2, 2),
			new Pattern(1, 0, 2, 1)
		});
	}
}
