/*
 * Immutable set of four chromaticity points, a white point and red, green and blue primaries, each
 * held as a pair of unsigned integers.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	[Serializable()]
	internal readonly struct PngColorSpaceCIEXYZDimensions
	{
		internal PngColorSpaceCIEXYZDimensions(PngPointXY whitePoint, PngPointXY red, PngPointXY green, PngPointXY blue)
		{
			WhitePoint = whitePoint;
			Red = red;
			Green = green;
			Blue = blue;
		}

		internal PngPointXY WhitePoint { get; }
		internal PngPointXY Red { get; }
		internal PngPointXY Green { get; }
		internal PngPointXY Blue { get; }
	}
}
