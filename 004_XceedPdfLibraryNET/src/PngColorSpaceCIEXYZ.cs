/*
 * Immutable holder of an optional gamma and optional chromaticity dimensions; SetGamma and
 * SetDimensions return a new instance with one value replaced and leave the original unchanged.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	[Serializable()]
	internal sealed class PngColorSpaceCIEXYZ
	{
		internal PngColorSpaceCIEXYZ(uint? gamma, PngColorSpaceCIEXYZDimensions? dimensions)
		{
			Gamma = gamma;
			Dimensions = dimensions;
		}

		internal uint? Gamma { get; }
		internal PngColorSpaceCIEXYZDimensions? Dimensions { get; }

		internal PngColorSpaceCIEXYZ SetGamma(uint? gamma) => new PngColorSpaceCIEXYZ(gamma, Dimensions);

		internal PngColorSpaceCIEXYZ SetDimensions(PngColorSpaceCIEXYZDimensions? dimensions) => new PngColorSpaceCIEXYZ(Gamma, dimensions);
	}
}
