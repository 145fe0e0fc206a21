/*
 * Converts the bytes of one scan line into PngColor values on demand, one pixel per indexer call,
 * with no caching. The indexer dispatches on colour type to a reader that handles each allowed bit
 * depth: sub-byte samples are unpacked from the most significant bits first, 16-bit samples are
 * read big-endian and scaled down to one byte, and palette indexes are looked up. Greyscale and
 * RGB pixels get alpha 0 when their raw samples equal the transparent colour and 255 otherwise.
 * The bytes must already be unfiltered when read.
 */
using System;
using Xceed.PdfLibrary.NET;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngPixelLine
	{
		private readonly PngScanLine m_scanLine;

		internal PngPixelLine(PngScanLine scanLine, int length, byte bitDepth, PngColorType PngColorType, PngPalette palette, ulong? transparentPngColor)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException(nameof(length));

			m_scanLine = scanLine;
			Length = length;
			BitDepth = bitDepth;
			ColorType = PngColorType;
			Palette = palette;
			TransparentColor = transparentPngColor;
		}

		internal PngColor this[int index]
		{
			get
			{
				if ((index < 0) || (index >= Length))
					throw new ArgumentOutOfRangeException(nameof(index));

				switch (ColorType)
				{
					case PngColorType.None:
						return GetGreyscalePixel(index);
					case PngColorType.Alpha:
						return GetGreyscaleWithAlphaPixel(index);
					case PngColorType.Color:
						return GetPngColorPixel(index);
					case PngColorType.Color | PngColorType.Alpha:
						return GetPngColorWithAlphaPixel(index);
					case PngColorType.Palette | PngColorType.Color:
						return GetIndexedPngColorPixel(index);
					default:
						throw new NotSupportedException($"Unrecognized PngColor type ({ColorType}).");
				}
			}
		}

		internal int Length { get; }
		private byte BitDepth { get; }
		private
		 PngColorType ColorType { get; }
		private PngPalette Palette { get; }
		private ulong? TransparentColor { get; }

		/// <summary>
		/// Samples times whole bytes per sample: 16-bit RGB gives 3 * 2 = 6, while 1-bit greyscale
		/// rounds up to 1.
		/// </summary>
		internal static byte GetBytesPerPixel(byte bitDepth, PngColorType pngColorType)
			=> (byte) (GetSamplesPerPixel(pngColorType) * ((bitDepth + 7) / 8));

		internal static byte GetSamplesPerPixel(PngColorType pngColorType)
		{
			switch (pngColorType)
			{
				case PngColorType.None:
					return 1; // Greyscale only
				case PngColorType.Alpha:
					return 2; // Greyscale with alpha channel
				case PngColorType.Color:
					return 3; // PngColor (Red, Green, Blue)
				case PngColorType.Color | PngColorType.Alpha:
					return 4; // PngColor (Red, Green, Blue) with alpha channel
				case PngColorType.Palette | PngColorType.Color:
					return 1; // PngPalette PngColor
				default:
					throw new NotSupportedException($"Unrecognized PngColor type ({pngColorType}).");
			}
		}

		/// <summary>
		/// Packs three 16-bit samples into 48 bits, red highest; r = 1, g = 2, b = 3 gives
		/// 0x000100020003.
		/// </summary>
		internal static ulong ToPngColorValue(ushort r, ushort g, ushort b) => ((ulong) r << 32) | ((ulong) g << 16) | b;

		private static ushort ReadUInt16BigEndian(byte first, byte second) => (ushort) ((first << 8) + second);

		/// <summary>
		/// Linear rescale with Math.Round, which rounds halves to even: a 2-bit sample of 2 with
		/// maximum 3 gives 2 * 255 / 3 = 170.
		/// </summary>
		private static byte ToSingleByte(uint value, uint maxInSample, byte maxOutSample = 255)
			=> (byte) Math.Round((double) value * maxOutSample / maxInSample);

		private static byte ToSingleByte(ushort value, ushort maxInSample = ushort.MaxValue, byte maxOutSample = 255)
			=> ToSingleByte(value, (uint) maxInSample, maxOutSample);

		/// <summary>
		/// Compares the raw, unscaled sample with the transparent value; a null transparent value
		/// never matches, so alpha is 255.
		/// </summary>
		private byte GetAlpha(ulong grey) => TransparentColor == grey ? (byte) 0 : (byte) 255;

		/// <summary>
		/// For 8-bit RGB the bytes widen to ushort, so the transparent value must hold 8-bit
		/// samples in each 16-bit field.
		/// </summary>
		private byte GetAlpha(ushort r, ushort g, ushort b) => TransparentColor == ToPngColorValue(r, g, b) ? (byte) 0 : (byte) 255;

		private PngColor GetGreyscalePixel(int index)
		{
			switch (BitDepth)
			{
				case 1:
				case 2:
				case 4:
				{
					int sliceFactor = 8 / BitDepth;
					// For depth 2, index 5: four samples per byte, byte 5 / 4 = 1, shift (4 - 1 -
					// 1) * 2 = 4, so the sample is bits 4 and 5 of byte 1.
					uint currentValue = (uint) m_scanLine[index / sliceFactor] >> ((sliceFactor - 1 - (index % sliceFactor)) * BitDepth);
					// Keeps the low BitDepth bits, for example 0xF for depth 4; the mask is also
					// the maximum sample used for scaling.
					uint sampleMask = ~(uint.MaxValue << BitDepth);
					uint sample = currentValue & sampleMask;
					byte alphaBlack = GetAlpha(sample);
					byte singleByteGreyscale = ToSingleByte(sample, sampleMask);
					return new PngColor(alphaBlack, singleByteGreyscale, singleByteGreyscale, singleByteGreyscale);
				}
				case 8: // Greyscale
				{
					byte black = m_scanLine[index];
					return new PngColor(GetAlpha(black), black, black, black);
				}
				case 16: // Greyscale
				{
					int sampleIndex = index * 2;
					ushort black = ReadUInt16BigEndian(m_scanLine[sampleIndex + 0], m_scanLine[sampleIndex + 1]);
					// Transparency is checked against the full 16-bit value before scaling.
					byte alphaSingleByteBlack = GetAlpha(black);
					byte singleByteBlack = ToSingleByte(black);
					return new PngColor(alphaSingleByteBlack, singleByteBlack, singleByteBlack, singleByteBlack);
				}
				default:
					throw new NotSupportedException($"Unrecognized bit depth ({BitDepth}).");
			}
		}

		/// <summary>
		/// Alpha comes straight from the data, so the transparent colour is not consulted for this
		/// colour type.
		/// </summary>
		private PngColor GetGreyscaleWithAlphaPixel(int index)
		{
			switch (BitDepth)
			{
				case 8:
				{
					int pixelOffset = index * 2;
					byte black = m_scanLine[pixelOffset + 0];
					return new PngColor(a: m_scanLine[pixelOffset + 1], r: black, g: black, b: black);
				}
				case 16:
				{
					int pixelOffset = index * 4;
					byte black = ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 0], m_scanLine[pixelOffset + 1]), maxOutSample: 255);
					return new PngColor(
						a: ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 2], m_scanLine[pixelOffset + 3]), maxOutSample: 255),
						r: black, g: black, b: black
					);
				}
				default:
					throw new NotSupportedException($"Unrecognized bit depth ({BitDepth}).");
			}
		}

		private PngColor GetPngColorPixel(int index)
		{
			switch (BitDepth)
			{
				case 8:
				{
					int pixelOffset = index * 3;
					byte r = m_scanLine[pixelOffset + 0];
					byte g = m_scanLine[pixelOffset + 1];
					byte b = m_scanLine[pixelOffset + 2];
					return new PngColor(GetAlpha(r, g, b), r, g, b);
				}
				case 16:
				{
					int pixelOffset = index * 6;
					ushort r = ReadUInt16BigEndian(m_scanLine[pixelOffset + 0], m_scanLine[pixelOffset + 1]);
					ushort g = ReadUInt16BigEndian(m_scanLine[pixelOffset + 2], m_scanLine[pixelOffset + 3]);
					ushort b = ReadUInt16BigEndian(m_scanLine[pixelOffset + 4], m_scanLine[pixelOffset + 5]);
					return new PngColor(GetAlpha(r, g, b), ToSingleByte(r), ToSingleByte(g), ToSingleByte(b));
				}
				default:
					throw new NotSupportedException($"Unrecognized bit depth ({BitDepth}).");
			}
		}

		private PngColor GetPngColorWithAlphaPixel(int index)
		{
			switch (BitDepth)
			{
				case 8:
				{
					// Bytes are stored red, green, blue, alpha, while the PngColor constructor
					// takes alpha first.
					int pixelOffset = index * 4;
					return new PngColor(
						a: m_scanLine[pixelOffset + 3],
						r: m_scanLine[pixelOffset + 0],
						g: m_scanLine[pixelOffset + 1],
						b: m_scanLine[pixelOffset + 2]
					);
				}
				case 16:
				{
					int pixelOffset = index * 8;
					byte r = ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 0], m_scanLine[pixelOffset + 1]));
					byte g = ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 2], m_scanLine[pixelOffset + 3]));
					byte b = ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 4], m_scanLine[pixelOffset + 5]));
					return new PngColor(
						a: ToSingleByte(ReadUInt16BigEndian(m_scanLine[pixelOffset + 6], m_scanLine[pixelOffset + 7])),
						r: r, g: g, b: b
					);
				}
				default:
					throw new NotSupportedException($"Unrecognized bit depth ({BitDepth}).");
			}
		}

		private PngColor GetIndexedPngColorPixel(int index)
		{
			// A missing palette is detected only when a palette pixel is read, not when the line
			// is built.
			PngPalette palette = Palette ?? throw new InvalidOperationException("A palette is required.");
			switch (BitDepth)
			{
				case 1:
				case 2:
				case 4:
				{
					int sliceFactor = 8 / BitDepth;
					uint currentValue = (uint) m_scanLine[index / sliceFactor] >> ((sliceFactor - 1 - (index % sliceFactor)) * BitDepth);
					uint indexMask = ~(uint.MaxValue << BitDepth);
					int indexInPalette = (int)(currentValue & indexMask);
					// An index beyond the palette, such as 15 with ten entries, throws
					// IndexOutOfRangeException from the palette.
					return palette[indexInPalette];
				}
				case 8:
					return palette[m_scanLine[index]];
				default:
					throw new NotSupportedException($"Unrecognized bit depth ({BitDepth}).");
			}
		}
	}
}
