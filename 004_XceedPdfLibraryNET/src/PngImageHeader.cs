/*
 * Holds validated image header values and the fixed eight-byte file signature. The constructor
 * rejects a non-positive width or height and any bit depth not listed for the colour type;
 * compression, filter and interlace methods are stored without checks.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngImageHeader
	{
		internal static readonly byte[] Signature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

		/// <summary>
		/// Keyed by the exact colour-type flag combination, so a combination missing from the
		/// table, such as Palette alone, allows no bit depth.
		/// </summary>
		private static readonly Dictionary<PngColorType, HashSet<byte>> AllowedBitDepths = new Dictionary<PngColorType, HashSet<byte>>
		{
			{ PngColorType.None, new HashSet<byte> { 1, 2, 4, 8, 16 } },
			{ PngColorType.Color, new HashSet<byte> { 8, 16 } },
			{ PngColorType.Palette | PngColorType.Color, new HashSet<byte> { 1, 2, 4, 8 } },
			{ PngColorType.Alpha, new HashSet<byte> { 8, 16 } },
			{ PngColorType.Color | PngColorType.Alpha, new HashSet<byte> { 8, 16 } }
		};

		internal PngImageHeader(int width, int height, byte bitDepth, PngColorType colorType, PngCompressionMethod compressionMethod, PngFilterMethod filterMethod, PngInterlaceMethod interlaceMethod)
		{
			if (width <= 0)
				throw new ArgumentOutOfRangeException(nameof(width), "The width must be greater than 0.");

			if (height <= 0)
				throw new ArgumentOutOfRangeException(nameof(height), "The height must be greater than 0.");

			if (!IsBitDepthAllowed(bitDepth, colorType))
				throw new ArgumentException($"The bit depth {bitDepth} is not allowed for color type {colorType}.", nameof(bitDepth));

			Width = width;
			Height = height;
			BitDepth = bitDepth;
			ColorType = colorType;
			CompressionMethod = compressionMethod;
			FilterMethod = filterMethod;
			InterlaceMethod = interlaceMethod;
		}

		internal int Width { get; }
		internal int Height { get; }
		internal byte BitDepth { get; }
		internal PngColorType ColorType { get; }
		internal PngCompressionMethod CompressionMethod { get; }
		internal PngFilterMethod FilterMethod { get; }
		internal PngInterlaceMethod InterlaceMethod { get; }

		internal static bool IsBitDepthAllowed(int bitDepth, PngColorType colorType)
		{
			// Takes an int so out-of-range values are rejected before the byte cast; 264 would
			// otherwise wrap to 8 and pass.
			if ((bitDepth < byte.MinValue) || (bitDepth > byte.MaxValue))
				return false;

			return AllowedBitDepths.TryGetValue(colorType, out var depths) && depths.Contains((byte)bitDepth);
		}
	}
}
