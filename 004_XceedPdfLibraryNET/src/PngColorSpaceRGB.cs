/*
 * Stores a rendering intent and exposes, through ColorSpace, one shared static CIE XYZ description
 * with fixed gamma and chromaticity values, whatever the intent is.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	[Serializable()]
	internal sealed class PngColorSpaceRGB
	{
		internal PngColorSpaceRGB(PngRenderingIntent renderingIntent)
		{
			RenderingIntent = renderingIntent;
		}

		internal PngRenderingIntent RenderingIntent { get; }
		internal PngColorSpaceCIEXYZ ColorSpace => RGBToXYZ;

		private static readonly PngColorSpaceCIEXYZ RGBToXYZ = new PngColorSpaceCIEXYZ(
			gamma: 45455,
			dimensions: new PngColorSpaceCIEXYZDimensions(
				whitePoint: new PngPointXY(31270, 32900),
				red: new PngPointXY(64000, 33000),
				green: new PngPointXY(30000, 60000),
				blue: new PngPointXY(15000, 6000)
			)
		);
	}
}
