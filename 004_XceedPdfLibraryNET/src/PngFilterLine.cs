/*
 * Describes one filtered line inside the decompressed data: a leading filter-type byte followed by
 * the scan line bytes. The constructor reads the filter type, builds the PngScanLine just past
 * that byte, and checks that the whole line fits in the array; GetFilterLineLength gives the size
 * used to step to the next line.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngFilterLine
	{
		internal PngFilterLine(byte[] data, int startAt, int pixelCount, byte bitDepth, PngColorType colorType, PngPalette palette, ulong? transparentColor)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			if ((startAt < 0) || (startAt > data.Length) || ((startAt == data.Length) && (pixelCount > 0)))
				throw new ArgumentOutOfRangeException(nameof(startAt));

			if (pixelCount < 0)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));

			int filterLineLength = GetFilterLineLength(pixelCount, bitDepth, colorType);
			// A line with zero pixels has no filter byte, so its offset and total length are both
			// 0.
			int scanLineOffset = GetScanLineOffset(pixelCount);
			
			Length = filterLineLength;
			FilterType = scanLineOffset > 0 ? (PngFilterType)data[startAt] : default(PngFilterType);
			ScanLine = new PngScanLine(
				data, startAt: startAt + scanLineOffset, pixelCount: pixelCount,
				bitDepth: bitDepth, colorType: colorType, palette: palette, transparentColor: transparentColor
			);

			// PngScanLine already bounds its own bytes; this covers the whole line including the
			// filter byte.
			if (startAt + Length > data.Length)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));
		}

		internal int Length { get; }
		internal PngFilterType FilterType { get; }
		internal PngScanLine ScanLine { get; }

		/// <summary>
		/// For 5 pixels of 1-bit greyscale: (5 * 1 * 1 + 7) / 8 = 1 sample byte, plus 1 filter byte
		/// = 2.
		/// </summary>
		internal static int GetFilterLineLength(int pixelCount, byte bitDepth, PngColorType colorType)
			=> checked(PngScanLine.GetScanLineLength(pixelCount, bitDepth, colorType) + GetScanLineOffset(pixelCount));

		private static int GetScanLineOffset(int pixelCount)
		{
			if (pixelCount < 0)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));

			return pixelCount > 0
				? 1 // filterByte
				: 0;
		}
	}
}
