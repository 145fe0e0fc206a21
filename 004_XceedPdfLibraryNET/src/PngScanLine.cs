/*
 * Views one scan line as a slice of a shared byte array without copying: StartAt and Length bound
 * the slice and the indexer returns references into it, so the in-place filter reversal is visible
 * through every view of the same array. Pixels builds a new PngPixelLine over this view on each
 * access, carrying the depth, colour type, palette and transparent colour given at construction.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngScanLine
	{
		private readonly byte[] m_data;

		internal PngScanLine(byte[] data, int startAt, int pixelCount, byte bitDepth, PngColorType colorType, PngPalette palette, ulong? transparentColor)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			if ((startAt < 0) || (startAt > data.Length) || ((startAt == data.Length) && (pixelCount > 0)))
				throw new ArgumentOutOfRangeException(nameof(startAt));

			if (pixelCount < 0)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));

			m_data = data;
			StartAt = startAt;
			Length = GetScanLineLength(pixelCount, bitDepth, colorType);
			PixelCount = pixelCount;
			BitDepth = bitDepth;
			ColorType = colorType;
			Palette = palette;
			TransparentColor = transparentColor;

			// Length comes from the pixel count, so this rejects lines that run past the end of
			// the array.
			if (StartAt + Length > data.Length)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));
		}

		/// <summary>
		/// Index is relative to StartAt and bounded by Length; the returned reference allows writes
		/// into the shared array.
		/// </summary>
		internal ref byte this[int index]
		{
			get
			{
				if ((index < 0) || (index >= Length))
					throw new ArgumentOutOfRangeException(nameof(index));

				return ref Data[StartAt + index];
			}
		}

		/// <summary>
		/// A default-constructed value has no array and throws InvalidOperationException here.
		/// </summary>
		internal byte[] Data => m_data ?? throw new InvalidOperationException();
		internal int StartAt { get; }
		internal int Length { get; }
		internal PngPixelLine Pixels => new PngPixelLine(this, PixelCount, BitDepth, ColorType, Palette, TransparentColor);

		private int PixelCount { get; }
		private byte BitDepth { get; }
		private PngColorType ColorType { get; }
		private PngPalette Palette { get; }
		private ulong? TransparentColor { get; }

		internal static int GetScanLineLength(int pixelCount, byte bitDepth, PngColorType colorType)
		{
			if (pixelCount < 0)
				throw new ArgumentOutOfRangeException(nameof(pixelCount));

			byte samplesPerPixel = PngPixelLine.GetSamplesPerPixel(colorType);
			// Multiplies in long to avoid overflow before dividing, then checked narrows to int.
			// For 7 pixels of 4-bit palette data: (7 * 1 * 4 + 7) / 8 = 4 bytes.
			return checked((int)(((long)pixelCount * samplesPerPixel * bitDepth + 7) / 8));
		}

		private byte[] EnsureData() => Data ?? throw new InvalidOperationException();
	}
}
