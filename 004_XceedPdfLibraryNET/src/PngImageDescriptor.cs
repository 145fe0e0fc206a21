/*
 * Bundles a PNG's header, palette, colour spaces and decoded pixel colours; only the pixel data is
 * required to be non-null.
 */
using System;
using System.Collections.ObjectModel;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class PngImageDescriptor
	{
		internal PngImageDescriptor(PngImageHeader header, PngPalette palette, PngColorSpaceCIEXYZ colorSpaceCIEXYZ, PngColorSpaceRGB colorSpaceRGB, ReadOnlyCollection<PngColor> data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			Header = header;
			Palette = palette;
			ColorSpaceCIEXYZ = colorSpaceCIEXYZ;
			ColorSpaceRGB = colorSpaceRGB;
			Data = data;
		}

		internal PngImageHeader Header { get; }
		internal PngPalette Palette { get; }
		internal PngColorSpaceCIEXYZ ColorSpaceCIEXYZ { get; }
		internal PngColorSpaceRGB ColorSpaceRGB { get; }
		internal ReadOnlyCollection<PngColor> Data { get; }

		/// <summary>
		/// True only when the colour type carries the Alpha flag, that is greyscale with alpha or
		/// RGB with alpha; a transparent colour value does not set it.
		/// </summary>
		internal bool IsUsingAlphaChannel => (Header.ColorType & PngColorType.Alpha) == PngColorType.Alpha;
	}
}
