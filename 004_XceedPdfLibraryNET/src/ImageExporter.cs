/*
 * Writes an image XObject from a PDF document to a stream. GetExportExtension chooses or checks
 * the output extension, and for PNG it calls ValidatePngExport, which throws for any image the PNG
 * path cannot handle. WriteValidatedExport then writes either the decoded stream bytes for JPEG
 * and JPEG 2000, or a PNG built by WritePngExport. The PNG path reads the Decode array, color
 * space, palette and soft mask from the image dictionary and resolves indirect objects through the
 * document's object finder. All sample repacking goes through the shared GetSample and SetSample
 * helpers. GetExportExtension must run before WriteValidatedExport, because the PNG writer reads
 * Width, Height and BitsPerComponent with .Value and relies on the earlier checks of filters,
 * depth and color space.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Every member is static and works only from its arguments, so no state is shared between
    /// calls.
    /// </summary>
    internal static class ImageExporter
    {
        /// <summary>
        /// With no requested extension, the stored filter decides: DCTDecode anywhere in the chain
        /// gives .jpg, otherwise JPXDecode gives .jp2, otherwise the image must pass PNG
        /// validation. An explicit extension is matched case-insensitively but returned with its
        /// original casing, so ".JPEG" on a DCT image comes back as ".JPEG". A mismatch or an
        /// unknown extension throws NotSupportedException.
        /// </summary>
        internal static string GetExportExtension(XObject xObject, ImageObjectDictionary imageDictionary, string requestedExtension)
        {
            if (string.IsNullOrEmpty(requestedExtension))
            {
                // DCTDecode is tested first, so a filter list that names both DCTDecode and
                // JPXDecode yields .jpg.
                if (HasFilter(imageDictionary, StreamToken.DCTDecode))
                    return ".jpg";

                if (HasFilter(imageDictionary, StreamToken.JPXDecode))
                    return ".jp2";

                // Validation throws on failure, so reaching the return means WritePngExport can
                // handle this image.
                ValidatePngExport(xObject, imageDictionary);
                return ".png";
            }

            // ToLowerInvariant lets ".PNG" and ".png" reach the same case label whatever the
            // current culture is.
            switch (requestedExtension.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg":
                    // JPEG export writes the stream bytes as they are rather than re-encoding, so
                    // the extension is accepted only when the image is already stored with
                    // DCTDecode.
                    if (!HasFilter(imageDictionary, StreamToken.DCTDecode))
                        throw new NotSupportedException("The image is not stored as JPEG and cannot be exported with a .jpg extension.");

                    return requestedExtension;

                case ".jp2":
                    if (!HasFilter(imageDictionary, StreamToken.JPXDecode))
                        throw new NotSupportedException("The image is not stored as JPEG 2000 and cannot be exported with a .jp2 extension.");

                    return requestedExtension;

                case ".png":
                    ValidatePngExport(xObject, imageDictionary);
                    return requestedExtension;

                default:
                    throw new NotSupportedException("The extension '" + requestedExtension + "' is not supported.");
            }
        }

        /// <summary>
        /// Expects an extension that GetExportExtension has already accepted for this same image.
        /// This method only checks that the extension is one of the four known values, so the
        /// per-image checks must come from that earlier call. The extension must be non-null,
        /// because it is lowercased before the switch.
        /// </summary>
        internal static void WriteValidatedExport(Stream stream, XObject xObject, ImageObjectDictionary imageDictionary, string extension)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            if (xObject == null)
                throw new ArgumentNullException("xObject");

            string normalizedExtension = extension.ToLowerInvariant();

            switch (normalizedExtension)
            {
                case ".jpg":
                case ".jpeg":
                    // The output is whatever StreamToken.Decode returns, written in one call; no
                    // color handling or PNG conversion happens on this path.
                    byte[] jpegData = xObject.StreamToken.Decode();
                    stream.Write(jpegData, 0, jpegData.Length);
                    return;

                case ".jp2":
                    byte[] jp2Data = xObject.StreamToken.Decode();
                    stream.Write(jp2Data, 0, jp2Data.Length);
                    return;

                case ".png":
                    WritePngExport(stream, xObject, imageDictionary);
                    return;

                default:
                    throw new NotSupportedException("The extension '" + extension + "' is not supported.");
            }
        }

        /// <summary>
        /// Picks one of three branches: image mask, Indexed palette, or direct color. Each branch
        /// hands its samples to the PngImageWriter method that matches its color type. Decode
        /// arrays and soft masks are applied here before writing. Width, Height and
        /// BitsPerComponent are read with .Value, which relies on ValidatePngExport having
        /// confirmed that they are present.
        /// </summary>
        private static void WritePngExport(Stream stream, XObject xObject, ImageObjectDictionary imageDictionary)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");

            int width = imageDictionary.Width.Value;
            int height = imageDictionary.Height.Value;
            // The decoded bytes are rows of width × components × bits, and each row is padded to a
            // whole byte.
            byte[] data = xObject.StreamToken.Decode();

            // Image masks are handled before BitsPerComponent is read, because a mask may omit it;
            // mask samples are treated as 1-bit.
            if (imageDictionary.ImageMask)
            {
                // After the Decode array is applied, the mask bits are written unchanged as 1-bit
                // grayscale.
                data = ApplyImageMaskDecodeArray(data, imageDictionary, width, height);
                PngImageWriter.WriteFromGray(stream, data, width, height, 1);
                return;
            }

            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;
            byte[] paletteData;
            // Indexed is tested before the color flags below, because its raw color space is a
            // four-element array that none of the other checks match.
            if (TryGetIndexedPaletteData(xObject, imageDictionary, out paletteData))
            {
                // The palette holds RGB triples, so a 48-byte palette gives 16 entries.
                int paletteEntryCount = paletteData.Length / 3;
                int outputBitsPerComponent;
                // Index samples are repacked to the smallest PNG depth that can hold every palette
                // index, with any Decode array applied on the way; outputBitsPerComponent reports
                // that depth.
                data = ApplyIndexedDecodeArray(data, imageDictionary, paletteEntryCount, out outputBitsPerComponent);
                // The soft mask is requested at 8 bits whatever the index depth is, so alpha
                // arrives as one byte per pixel, which is the layout TryGetIndexedPaletteAlphaData
                // requires.
                byte[] indexedAlphaData = GetSoftMaskAlphaData(xObject, imageDictionary, 8);
                byte[] paletteAlphaData;
                // When every pixel that uses a palette entry has the same alpha, the alpha can be
                // stored per palette entry. Otherwise each pixel needs its own alpha, and the RGBA
                // writer is used.
                if (TryGetIndexedPaletteAlphaData(data, indexedAlphaData, width, height, outputBitsPerComponent, paletteData.Length / 3, out paletteAlphaData))
                {
                    PngImageWriter.WriteFromIndexed(stream, data, paletteData, paletteAlphaData, width, height, outputBitsPerComponent);
                }
                else
                {
                    PngImageWriter.WriteFromIndexedRgba(stream, data, paletteData, indexedAlphaData, width, height, outputBitsPerComponent);
                }
                return;
            }

            // Each flag is computed on its own. TryGetIccBasedComponentCount returns false for a
            // color space that is not an ICCBased array, and throws only for an ICCBased array it
            // cannot read.
            bool isDeviceRgb = IsDeviceRgb(imageDictionary);
            bool isDeviceCmyk = IsDeviceCmyk(imageDictionary);
            int iccBasedComponentCount;
            bool hasIccBasedColorSpace = TryGetIccBasedComponentCount(xObject, imageDictionary, out iccBasedComponentCount);
            bool isCalGray = IsCalGray(imageDictionary);
            bool isCalRgb = IsCalRgb(imageDictionary);
            // ICCBased with N = 3 joins the RGB path and N = 4 joins the CMYK path; N = 1, like
            // DeviceGray, falls through to the grayscale branch.
            bool isRgb = isDeviceRgb || isCalRgb || (hasIccBasedColorSpace && iccBasedComponentCount == 3);
            bool isCmyk = isDeviceCmyk || (hasIccBasedColorSpace && iccBasedComponentCount == 4);
            // Alpha is requested at the image's own depth, which is the depth rule
            // ValidateSoftMaskAlphaData enforces. It is null when the image has no SMask.
            byte[] alphaData = GetSoftMaskAlphaData(xObject, imageDictionary, bitsPerComponent);

            if (isCmyk)
            {
                // Decode has to be applied to the CMYK samples before conversion, because the
                // conversion reads them as plain 0–255 ink amounts.
                data = ApplyDecodeArray(data, imageDictionary, 4);
                // The conversion always yields 8-bit RGB, so both writes below pass a depth of 8;
                // validation admits only 8-bit CMYK and an 8-bit mask.
                byte[] rgbData = ConvertCmykToRgb(data, width, height);
                if (alphaData != null)
                    PngImageWriter.WriteFromRgba(stream, rgbData, alphaData, width, height, 8);
                else
                    PngImageWriter.WriteFromRgb(stream, rgbData, width, height, 8);
            }
            else if (isRgb)
            {
                // The CalRGB conversion applies the Decode array per sample itself, so
                // ApplyDecodeArray is skipped here; otherwise the samples would be mapped twice.
                if (isCalRgb)
                    data = ConvertCalRgbToRgb(data, xObject, imageDictionary);
                else
                    data = ApplyDecodeArray(data, imageDictionary, 3);

                if (alphaData != null)
                    PngImageWriter.WriteFromRgba(stream, data, alphaData, width, height, bitsPerComponent);
                else
                    PngImageWriter.WriteFromRgb(stream, data, width, height, bitsPerComponent);
            }
            else
            {
                // CalGray also applies Decode inside its conversion. DeviceGray and ICCBased gray
                // take the ApplyDecodeArray path instead.
                if (isCalGray)
                    data = ConvertCalGrayToGray(data, xObject, imageDictionary);
                else
                    data = ApplyDecodeArray(data, imageDictionary, 1);

                if (alphaData != null)
                    PngImageWriter.WriteFromGrayAlpha(stream, data, alphaData, width, height, bitsPerComponent);
                else
                    PngImageWriter.WriteFromGray(stream, data, width, height, bitsPerComponent);
            }
        }

        /// <summary>
        /// Uses an ordinal match against every entry of the filter chain, so the filter's position
        /// in the chain does not matter. A missing filter list counts as no match.
        /// </summary>
        private static bool HasFilter(ImageObjectDictionary imageDictionary, string filterName)
        {
            IList<string> filters = imageDictionary.Filter;
            return filters != null && filters.Any(filter => string.Equals(filter, filterName, StringComparison.Ordinal));
        }

        /// <summary>
        /// Runs the checks in the order the write path needs them: filters, size, the image-mask
        /// shortcut, bit depth, then color space, where the first matching family returns. Each
        /// family checks its soft mask, the PNG depth for the color type the writer will use, and
        /// the Decode array length. Any failure throws NotSupportedException, and an image that
        /// matches no family throws at the end.
        /// </summary>
        private static void ValidatePngExport(XObject xObject, ImageObjectDictionary imageDictionary)
        {
            if (!CanDecodeRawSamplesForPng(imageDictionary))
                throw new NotSupportedException("Only unfiltered, Flate-compressed, RunLength-compressed, LZW-compressed, ASCII85-encoded, ASCIIHex-encoded, or ASCII-wrapped raw image samples can currently be exported as PNG.");

            if (!imageDictionary.Width.HasValue || !imageDictionary.Height.HasValue)
                throw new NotSupportedException("The image cannot be exported because its size is missing.");

            if (imageDictionary.ImageMask)
            {
                ValidateImageMaskPngExport(imageDictionary);
                return;
            }

            // Non-mask images must declare a depth, because every later sample calculation reads
            // BitsPerComponent.Value.
            if (!imageDictionary.BitsPerComponent.HasValue)
                throw new NotSupportedException("The image cannot be exported because its bit depth is missing.");

            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;
            bool hasSoftMask = imageDictionary.SMask != null;

            bool isCalGray = IsCalGray(imageDictionary);
            if (IsDeviceGray(imageDictionary) || isCalGray)
            {
                if (isCalGray)
                    ValidateCalGrayColorSpace(xObject, imageDictionary);

                if (hasSoftMask)
                    ValidateSoftMaskAlphaData(xObject, imageDictionary, bitsPerComponent);

                // Without a soft mask the target type has no flags, which means plain gray; with a
                // soft mask only the Alpha flag is added.
                PngColorType grayColorType = hasSoftMask ? PngColorType.Alpha : PngColorType.None;
                PngImageWriter.ValidatePngBitDepth(bitsPerComponent, grayColorType);
                ValidateDecodeArray(imageDictionary, 1);
                return;
            }

            bool isCalRgb = IsCalRgb(imageDictionary);
            if (IsDeviceRgb(imageDictionary) || isCalRgb)
            {
                if (isCalRgb)
                    ValidateCalRgbColorSpace(xObject, imageDictionary);

                if (hasSoftMask)
                    ValidateSoftMaskAlphaData(xObject, imageDictionary, bitsPerComponent);

                // RGB targets the Color type, with Alpha added when a soft mask exists.
                PngColorType rgbColorType = hasSoftMask ? PngColorType.Color | PngColorType.Alpha : PngColorType.Color;
                PngImageWriter.ValidatePngBitDepth(bitsPerComponent, rgbColorType);
                ValidateDecodeArray(imageDictionary, 3);
                return;
            }

            int iccBasedComponentCount;
            bool hasIccBasedColorSpace = TryGetIccBasedComponentCount(xObject, imageDictionary, out iccBasedComponentCount);

            // CMYK is tested before the general ICCBased case, so an N = 4 profile gets the
            // 8-bit-only rule instead of the looser depth check below.
            if (IsDeviceCmyk(imageDictionary) || (hasIccBasedColorSpace && iccBasedComponentCount == 4))
            {
                // ConvertCmykToRgb reads one byte per ink, so any other depth is refused here
                // rather than misread later.
                if (bitsPerComponent != 8)
                    throw new NotSupportedException("Only 8-bit DeviceCMYK and ICCBased CMYK images can currently be exported as PNG.");

                // The mask is checked at 8 bits, because the RGB data built from CMYK is always
                // 8-bit.
                if (hasSoftMask)
                    ValidateSoftMaskAlphaData(xObject, imageDictionary, 8);

                PngColorType cmykColorType = hasSoftMask ? PngColorType.Color | PngColorType.Alpha : PngColorType.Color;
                PngImageWriter.ValidatePngBitDepth(bitsPerComponent, cmykColorType);
                ValidateDecodeArray(imageDictionary, 4);
                return;
            }

            // Only N = 1 or N = 3 can reach this point: N = 4 has already returned above, and the
            // ICC lookup throws for any other count.
            if (hasIccBasedColorSpace)
            {
                if (hasSoftMask)
                    ValidateSoftMaskAlphaData(xObject, imageDictionary, bitsPerComponent);

                // N = 1 maps to the gray types and N = 3 to the color types, with Alpha added when
                // there is a soft mask.
                PngColorType iccColorType = iccBasedComponentCount == 1
                    ? hasSoftMask ? PngColorType.Alpha : PngColorType.None
                    : hasSoftMask ? PngColorType.Color | PngColorType.Alpha : PngColorType.Color;
                PngImageWriter.ValidatePngBitDepth(bitsPerComponent, iccColorType);
                ValidateDecodeArray(imageDictionary, iccBasedComponentCount);
                return;
            }

            byte[] indexedPaletteData;
            // TryGetIndexedPaletteData returns false for a color space that is not Indexed. It
            // throws for an Indexed space it cannot use, such as one whose base is not DeviceRGB.
            if (TryGetIndexedPaletteData(xObject, imageDictionary, out indexedPaletteData))
            {
                if (hasSoftMask)
                    ValidateSoftMaskAlphaData(xObject, imageDictionary, 8);

                // The index depth is checked against the palette type. A Decode array, if present,
                // must hold two numbers, because an index is a single component.
                PngImageWriter.ValidatePngBitDepth(bitsPerComponent, PngColorType.Palette | PngColorType.Color);
                ValidateDecodeArray(imageDictionary, 1);
                return;
            }

            throw new NotSupportedException("Only DeviceRGB, DeviceGray, DeviceCMYK, ICCBased Gray/RGB/CMYK, CalGray, CalRGB, Indexed and ImageMask images with PNG-compatible bit depths can currently be exported as PNG.");
        }

        /// <summary>
        /// Accepts no filters at all; one filter from Flate, ASCII85, ASCIIHex, RunLength or LZW;
        /// or exactly two filters with an ASCII decoding first and a compression second. For
        /// example, [ASCII85Decode FlateDecode] passes, while [FlateDecode ASCII85Decode], two
        /// ASCII filters, or any chain of three are rejected.
        /// </summary>
        private static bool CanDecodeRawSamplesForPng(ImageObjectDictionary imageDictionary)
        {
            IList<string> filters = imageDictionary.Filter;
            if (filters == null || filters.Count == 0)
                return true;

            if (filters.Count == 1)
            {
                return string.Equals(filters[0], StreamToken.FlateDecode, StringComparison.Ordinal) ||
                    string.Equals(filters[0], StreamToken.Ascii85Decode, StringComparison.Ordinal) ||
                    string.Equals(filters[0], StreamToken.AsciiHexDecode, StringComparison.Ordinal) ||
                    string.Equals(filters[0], StreamToken.RunLengthDecode, StringComparison.Ordinal) ||
                    string.Equals(filters[0], StreamToken.LZWDecode, StringComparison.Ordinal);
            }

            if (filters.Count == 2)
            {
                bool isTextFilter = string.Equals(filters[0], StreamToken.Ascii85Decode, StringComparison.Ordinal) ||
                    string.Equals(filters[0], StreamToken.AsciiHexDecode, StringComparison.Ordinal);
                bool isCompressionFilter = string.Equals(filters[1], StreamToken.FlateDecode, StringComparison.Ordinal) ||
                    string.Equals(filters[1], StreamToken.RunLengthDecode, StringComparison.Ordinal) ||
                    string.Equals(filters[1], StreamToken.LZWDecode, StringComparison.Ordinal);
                return isTextFilter && isCompressionFilter;
            }

            return false;
        }

        /// <summary>
        /// A missing BitsPerComponent is accepted for masks and treated as 1. Any declared value
        /// other than 1 is refused, and so is an SMask on the mask itself.
        /// </summary>
        private static void ValidateImageMaskPngExport(ImageObjectDictionary imageDictionary)
        {
            if (imageDictionary.BitsPerComponent.HasValue && imageDictionary.BitsPerComponent.Value != 1)
                throw new NotSupportedException("Only 1-bit image masks can currently be exported as PNG.");
            if (imageDictionary.SMask != null)
                throw new NotSupportedException("Image masks with soft masks cannot currently be exported as PNG.");

            PngImageWriter.ValidatePngBitDepth(1, PngColorType.None);
            ValidateDecodeArray(imageDictionary, 1);
        }

        /// <summary>
        /// An absent Decode array is always accepted. A present one needs exactly two numbers per
        /// component, for example six for RGB or eight for CMYK. Only the count is checked here,
        /// not the values.
        /// </summary>
        private static void ValidateDecodeArray(ImageObjectDictionary imageDictionary, int componentCount)
        {
            IList<double> decode = imageDictionary.Decode;
            if (decode == null)
                return;

            if (decode.Count != checked(componentCount * 2))
                throw new NotSupportedException("The image Decode array does not match the image color component count.");
        }

        private static bool IsCalGray(ImageObjectDictionary imageDictionary)
        {
            return IsArrayColorSpace(imageDictionary, "CalGray");
        }

        private static bool IsCalRgb(ImageObjectDictionary imageDictionary)
        {
            return IsArrayColorSpace(imageDictionary, "CalRGB");
        }

        private static bool IsDeviceGray(ImageObjectDictionary imageDictionary)
        {
            return IsDeviceColorSpace(imageDictionary, "DeviceGray");
        }

        private static bool IsDeviceRgb(ImageObjectDictionary imageDictionary)
        {
            return IsDeviceColorSpace(imageDictionary, "DeviceRGB");
        }

        private static bool IsDeviceCmyk(ImageObjectDictionary imageDictionary)
        {
            return IsDeviceColorSpace(imageDictionary, "DeviceCMYK");
        }

        /// <summary>
        /// Matches only when the parsed color space list holds exactly one entry equal to
        /// colorSpaceName; a list with any other number of entries never matches.
        /// </summary>
        private static bool IsDeviceColorSpace(ImageObjectDictionary imageDictionary, string colorSpaceName)
        {
            IList<string> colorSpace = imageDictionary.ColorSpace;
            return colorSpace != null && colorSpace.Count == 1 && string.Equals(colorSpace[0], colorSpaceName, StringComparison.Ordinal);
        }

        /// <summary>
        /// Inspects the raw token for a two-element array whose first element is the given name,
        /// such as [/CalRGB &lt;&lt;...&gt;&gt;]. The second element is not examined here.
        /// </summary>
        private static bool IsArrayColorSpace(ImageObjectDictionary imageDictionary, string colorName)
        {
            ArrayToken colorSpace = imageDictionary.RawColorSpace as ArrayToken;
            if (colorSpace == null)
                return false;

            if (colorSpace.Data.Count != 2)
                return false;

            NameToken name = colorSpace.Data[0] as NameToken;
            return name != null && string.Equals(name.Data, colorName, StringComparison.Ordinal);
        }

        /// <summary>
        /// WhitePoint is required, BlackPoint defaults to zeros and Gamma defaults to 1. The shared
        /// readers throw on wrong types or counts, and the values are then range-checked.
        /// </summary>
        private static void ValidateCalGrayColorSpace(XObject xObject, ImageObjectDictionary imageDictionary)
        {
            DictionaryToken calGrayDictionary;
            if (!TryGetCalibratedDictionary(xObject, imageDictionary, "CalGray", out calGrayDictionary))
                throw new NotSupportedException("The image is not a CalGray image.");

            double[] whitePoint = GetCalibratedArray(calGrayDictionary, NameToken.WhitePoint, 3, null, true);
            double[] blackPoint = GetCalibratedArray(calGrayDictionary, NameToken.BlackPoint, 3, new double[] { 0, 0, 0 }, false);
            double gamma = GetCalibratedNumber(calGrayDictionary, NameToken.Gamma, 1.0);

            ValidateCalibratedWhitePoint(whitePoint);
            ValidateCalibratedBlackPoint(blackPoint);

            if (gamma <= 0)
                throw new NotSupportedException("The CalGray Gamma value must be greater than zero.");
        }

        /// <summary>
        /// Returns false when the raw color space is not a two-element array headed by
        /// wantedColorSpaceName, so callers can tell "not this space" apart from "this space but
        /// unreadable". Once the name matches, the second element is followed through at most one
        /// indirect reference and must be a dictionary; otherwise the method throws.
        /// </summary>
        private static bool TryGetCalibratedDictionary(XObject xObject, ImageObjectDictionary imageDictionary, string wantedColorSpaceName, out DictionaryToken calRgbDictionary)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");

            calRgbDictionary = null;

            ArrayToken colorSpace = imageDictionary.RawColorSpace as ArrayToken;
            if (colorSpace == null)
                return false;

            if (colorSpace.Data.Count != 2)
                return false;

            NameToken name = colorSpace.Data[0] as NameToken;
            if (name == null || !string.Equals(name.Data, wantedColorSpaceName, StringComparison.Ordinal))
                return false;

            IToken dictionaryToken = colorSpace.Data[1];
            IndirectObjectReferenceToken dictionaryReference = dictionaryToken as IndirectObjectReferenceToken;
            if (dictionaryReference != null)
            {
                // A reference that resolves to nothing leaves dictionaryToken null, which then
                // fails the dictionary test and throws below.
                ObjectToken dictionaryObject = xObject.Document.ObjectFinder.GetIndirectObject(dictionaryReference.Data);
                dictionaryToken = dictionaryObject != null ? dictionaryObject.Data : null;
            }

            DictionaryToken dictionary = dictionaryToken as DictionaryToken;
            if (dictionary == null)
                throw new NotSupportedException("The Cal color space dictionary cannot be resolved.");

            calRgbDictionary = dictionary;
            return true;
        }

        /// <summary>
        /// A missing key throws when required is true; otherwise the method returns defaultValue,
        /// which is the caller's own array instance. A present value must be an array of exactly
        /// expectedCount number tokens, for example 9 for Matrix; anything else throws.
        /// </summary>
        private static double[] GetCalibratedArray(DictionaryToken dictionary, NameToken key, int expectedCount, double[] defaultValue, bool required)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");
            if (key == null)
                throw new ArgumentNullException("key");

            IToken value;
            if (!dictionary.TryGetValue(key, out value))
            {
                if (required)
                    throw new NotSupportedException("The color space is missing " + key.Data + ".");

                return defaultValue;
            }

            ArrayToken array = value as ArrayToken;
            if (array == null || array.Data.Count != expectedCount)
                throw new NotSupportedException(string.Format("The {0} array must contain {1} numbers.", key.Data, expectedCount));

            double[] result = new double[expectedCount];
            for (int i = 0; i < expectedCount; i++)
            {
                NumberToken numberToken = array.Data[i] as NumberToken;
                if (numberToken == null)
                    throw new NotSupportedException(string.Format("The {0} array must contain {1} numbers.", key.Data, expectedCount));

                result[i] = numberToken.Data;
            }

            return result;
        }

        /// <summary>
        /// A missing key gives defaultValue, and a present value that is not a number token throws.
        /// </summary>
        private static double GetCalibratedNumber(DictionaryToken dictionary, NameToken key, double defaultValue)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");

            IToken value;
            if (!dictionary.TryGetValue(key, out value))
                return defaultValue;

            NumberToken numberToken = value as NumberToken;
            if (numberToken == null)
                throw new NotSupportedException("The " + key.Data + " value must be a number.");

            return numberToken.Data;
        }

        /// <summary>
        /// X and Z must be positive, and Y must equal 1 within 0.000001. For example, [0.9505 1
        /// 1.089] passes, while a Y of 0.99 throws. The array must hold at least three values,
        /// which GetCalibratedArray guarantees for a required entry.
        /// </summary>
        private static void ValidateCalibratedWhitePoint(double[] whitePoint)
        {
            if (whitePoint[0] <= 0 || Math.Abs(whitePoint[1] - 1) > 0.000001 || whitePoint[2] <= 0)
                throw new NotSupportedException("The WhitePoint must have X and Z greater than zero and Y equal to 1.");
        }

        /// <summary>
        /// Each component may be zero but not negative, so the default [0 0 0] passes.
        /// </summary>
        private static void ValidateCalibratedBlackPoint(double[] blackPoint)
        {
            if (blackPoint[0] < 0 || blackPoint[1] < 0 || blackPoint[2] < 0)
                throw new NotSupportedException("The BlackPoint values must be greater than or equal to zero.");
        }

        /// <summary>
        /// Returns ImageObjectDictionary.Null when the image has no SMask; otherwise it returns the
        /// mask's parsed dictionary for the caller to decode with. The mask must be an image with
        /// acceptable filters, the same Width and Height as the image, DeviceGray, a one-component
        /// Decode if it has one, and a depth equal to expectedBitsPerComponent, which itself must
        /// be 8 or 16. As a result, a 4-bit gray image with a soft mask is rejected, even though
        /// 4-bit gray on its own passes.
        /// </summary>
        private static ImageObjectDictionary ValidateSoftMaskAlphaData(XObject xObject, ImageObjectDictionary imageDictionary, int expectedBitsPerComponent)
        {
            StreamToken softMask = GetSoftMaskStreamToken(xObject, imageDictionary);
            if (softMask == null)
                return ImageObjectDictionary.Null;

            ImageObjectDictionary softMaskDictionary;
            if (!ImageObjectDictionary.TryCreate(softMask.StreamDictionary, out softMaskDictionary))
                throw new NotSupportedException("The image soft mask is not an image.");

            if (!CanDecodeRawSamplesForPng(softMaskDictionary))
                throw new NotSupportedException("Only unfiltered, Flate-compressed, RunLength-compressed, LZW-compressed, ASCII85-encoded, ASCIIHex-encoded, or ASCII-wrapped raw image samples can currently be exported as PNG.");

            // The sizes are compared as nullable ints, so a mask that lacks a size fails against
            // an image that has one.
            if (softMaskDictionary.Width != imageDictionary.Width || softMaskDictionary.Height != imageDictionary.Height)
                throw new NotSupportedException("The image soft mask size does not match the image size.");

            switch (expectedBitsPerComponent)
            {
                case 8:
                case 16:
                    if (softMaskDictionary.BitsPerComponent != expectedBitsPerComponent)
                        throw new NotSupportedException("The image soft mask bit depth must match the image bit depth.");
                    if (!IsDeviceGray(softMaskDictionary))
                        throw new NotSupportedException("Only DeviceGray soft masks can currently be exported as PNG alpha.");
                    ValidateDecodeArray(softMaskDictionary, 1);
                    return softMaskDictionary;
            }

            throw new NotSupportedException("Only 8-bit and 16-bit soft masks can currently be exported as PNG alpha.");
        }

        /// <summary>
        /// Returns null only when SMask is absent. A reference that does not resolve to a stream
        /// throws, so a mask that is present but unreadable is never silently dropped.
        /// </summary>
        private static StreamToken GetSoftMaskStreamToken(XObject xObject, ImageObjectDictionary imageDictionary)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");

            IndirectObjectReference softMaskReference = imageDictionary.SMask;
            if (softMaskReference == null)
                return null;

            StreamToken softMask = xObject.Document.ObjectFinder.GetIndirectObject(softMaskReference)?.Data as StreamToken;
            if (softMask != null)
                return softMask;

            throw new NotSupportedException("The image soft mask cannot be resolved.");
        }

        /// <summary>
        /// Reads all four CalRGB entries, so malformed ones throw during validation rather than
        /// during writing. Matrix is read only for its type and count check; its values are not
        /// range-checked.
        /// </summary>
        private static void ValidateCalRgbColorSpace(XObject xObject, ImageObjectDictionary imageDictionary)
        {
            DictionaryToken calRgbDictionary;
            if (!TryGetCalibratedDictionary(xObject, imageDictionary, "CalRGB", out calRgbDictionary))
                throw new NotSupportedException("The image is not a CalRGB image.");

            double[] whitePoint = GetCalibratedArray(calRgbDictionary, NameToken.WhitePoint, 3, null, true);
            double[] blackPoint = GetCalibratedArray(calRgbDictionary, NameToken.BlackPoint, 3, new double[] { 0, 0, 0 }, false);
            double[] gamma = GetCalibratedArray(calRgbDictionary, NameToken.Gamma, 3, new double[] { 1, 1, 1 }, false);
            GetCalibratedArray(calRgbDictionary, NameToken.Matrix, 9, new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, false);

            ValidateCalibratedWhitePoint(whitePoint);
            ValidateCalibratedBlackPoint(blackPoint);
            ValidateCalRgbGamma(gamma);
        }

        /// <summary>
        /// Each of the three exponents must be positive before it is used as a Math.Pow exponent on
        /// sample values.
        /// </summary>
        private static void ValidateCalRgbGamma(double[] gamma)
        {
            if (gamma[0] <= 0 || gamma[1] <= 0 || gamma[2] <= 0)
                throw new NotSupportedException("The CalRGB Gamma values must be greater than zero.");
        }

        /// <summary>
        /// False means the color space is not [/ICCBased ...]. Once it is, the profile stream is
        /// resolved through at most one indirect reference and its N entry is read. N is cast
        /// inside checked, so 3.7 truncates to 3 while a value outside the int range throws
        /// OverflowException. Only 1, 3 and 4 are accepted; any other count throws.
        /// </summary>
        private static bool TryGetIccBasedComponentCount(XObject xObject, ImageObjectDictionary imageDictionary, out int componentCount)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");

            componentCount = 0;

            ArrayToken colorSpace = imageDictionary.RawColorSpace as ArrayToken;
            if (colorSpace == null)
                return false;

            if (colorSpace.Data.Count != 2)
                return false;

            NameToken name = colorSpace.Data[0] as NameToken;
            if (name == null || !string.Equals(name.Data, "ICCBased", StringComparison.Ordinal))
                return false;

            IToken profileToken = colorSpace.Data[1];
            IndirectObjectReferenceToken profileReference = profileToken as IndirectObjectReferenceToken;
            if (profileReference != null)
            {
                ObjectToken profileObject = xObject.Document.ObjectFinder.GetIndirectObject(profileReference.Data);
                profileToken = profileObject != null ? profileObject.Data : null;
            }

            StreamToken profile = profileToken as StreamToken;
            if (profile == null)
                throw new NotSupportedException("The ICCBased color space profile cannot be resolved.");

            IToken componentCountToken;
            NumberToken numberToken;
            if (!profile.StreamDictionary.TryGetValue(NameToken.N, out componentCountToken) ||
                ((numberToken = componentCountToken as NumberToken) == null))
            {
                throw new NotSupportedException("The ICCBased color space profile does not define its component count.");
            }

            componentCount = checked((int)numberToken.Data);
            if (componentCount != 1 && componentCount != 3 && componentCount != 4)
                throw new NotSupportedException("Only ICCBased Gray, RGB and CMYK images can currently be exported as PNG.");

            return true;
        }

        /// <summary>
        /// Recognizes [/Indexed base hival lookup] and returns the palette as RGB triples trimmed
        /// to (hival + 1) × 3 bytes. For example, hival 15 needs 48 bytes: a 50-byte table is cut
        /// to 48, and a 45-byte one throws. Only the name DeviceRGB is accepted as the base, so an
        /// array base throws.
        /// </summary>
        private static bool TryGetIndexedPaletteData(XObject xObject, ImageObjectDictionary imageDictionary, out byte[] paletteData)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");

            paletteData = null;

            ArrayToken colorSpace = imageDictionary.RawColorSpace as ArrayToken;
            if (colorSpace == null)
                return false;

            if (colorSpace.Data.Count != 4)
                return false;

            NameToken name = colorSpace.Data[0] as NameToken;
            if (name == null || !string.Equals(name.Data, "Indexed", StringComparison.Ordinal))
                return false;

            NameToken baseColorSpaceName = colorSpace.Data[1] as NameToken;
            if (baseColorSpaceName == null || !string.Equals(baseColorSpaceName.Data, NameToken.DeviceRGB.Data, StringComparison.Ordinal))
                throw new NotSupportedException("Only Indexed images with a DeviceRGB base color space can currently be exported as PNG.");

            NumberToken hivalToken = colorSpace.Data[2] as NumberToken;
            if (hivalToken == null)
                throw new NotSupportedException("The Indexed color space has an invalid hival value.");

            // Keeping hival between 0 and 255 limits the palette to 1–256 entries, which is the
            // range GetIndexedPngBitDepth accepts.
            int maxIndex = checked((int)hivalToken.Data);
            if (maxIndex < 0 || maxIndex > 255)
                throw new NotSupportedException("The Indexed color space hival value must be between 0 and 255.");

            byte[] lookupData = GetIndexedPaletteData(xObject, colorSpace.Data[3]);
            int expectedLength = checked((maxIndex + 1) * 3);
            if (lookupData.Length < expectedLength)
                throw new NotSupportedException("The Indexed color space palette is shorter than expected.");

            // Array.Resize trims the extra bytes by copying them into a new, shorter array.
            if (lookupData.Length != expectedLength)
                Array.Resize(ref lookupData, expectedLength);

            paletteData = lookupData;
            return true;
        }

        /// <summary>
        /// The lookup table may be a hexadecimal string, a literal string, a stream, or an indirect
        /// reference to any of these; anything else throws. A stream is returned as its Decode
        /// result.
        /// </summary>
        private static byte[] GetIndexedPaletteData(XObject xObject, IToken lookupToken)
        {
            if (xObject == null)
                throw new ArgumentNullException("xObject");
            if (lookupToken == null)
                throw new ArgumentNullException("lookupToken");

            HexadecimalToken hexadecimal = lookupToken as HexadecimalToken;
            if (hexadecimal != null)
                return hexadecimal.DataBytes;

            StringToken literal = lookupToken as StringToken;
            if (literal != null)
                return StringHelper.Iso88591.GetBytes(literal.Data);

            StreamToken stream = lookupToken as StreamToken;
            if (stream != null)
                return stream.Decode();

            IndirectObjectReferenceToken reference = lookupToken as IndirectObjectReferenceToken;
            if (reference != null)
            {
                ObjectToken indirectObject = xObject.Document.ObjectFinder.GetIndirectObject(reference.Data);
                StreamToken referencedStream = indirectObject?.Data as StreamToken;
                if (referencedStream != null)
                    return referencedStream.Decode();

                StringToken referencedString = indirectObject?.Data as StringToken;
                if (referencedString != null)
                    return StringHelper.Iso88591.GetBytes(referencedString.Data);

                HexadecimalToken referencedHexadecimal = indirectObject?.Data as HexadecimalToken;
                if (referencedHexadecimal != null)
                    return referencedHexadecimal.DataBytes;
            }

            throw new NotSupportedException("The Indexed color space lookup table cannot be resolved.");
        }

        /// <summary>
        /// Rows are whole bytes of 1-bit samples, so a mask 10 pixels wide and 3 rows high must be
        /// (10 + 7) / 8 × 3 = 6 bytes. With no Decode, or the default [0 1], the input array itself
        /// is returned. Otherwise each bit is mapped through decode[0] + sample × (decode[1] −
        /// decode[0]), clamped to 0–1 and rounded, so [1 0] inverts every bit.
        /// </summary>
        private static byte[] ApplyImageMaskDecodeArray(byte[] data, ImageObjectDictionary imageDictionary, int width, int height)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            ValidateDecodeArray(imageDictionary, 1);

            int expectedLength = checked((width + 7) / 8 * height);
            if (data.Length != expectedLength)
                throw new ArgumentException("The image mask data length does not match the image dimensions.", "data");

            IList<double> decode = imageDictionary.Decode;
            if (decode == null || IsDefaultDecodeArray(decode, 1))
                return data;

            // The new array starts as zeros, so the padding bits at the end of each row stay zero.
            byte[] result = new byte[expectedLength];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sample = GetSample(data, x, y, 0, width, 1, 1);
                    int value = (int)Math.Round(MathUtils.Clamp(decode[0] + (sample * (decode[1] - decode[0])), 0, 1), MidpointRounding.AwayFromZero);
                    SetSample(result, x, y, 0, width, 1, 1, value);
                }
            }

            return result;
        }

        /// <summary>
        /// True only when every component's pair is exactly 0 and 1. The array must hold at least
        /// componentCount × 2 entries, which ValidateDecodeArray checks first.
        /// </summary>
        private static bool IsDefaultDecodeArray(IList<double> decode, int componentCount)
        {
            for (int i = 0; i < componentCount; i++)
            {
                if (decode[i * 2] != 0 || decode[i * 2 + 1] != 1)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads one component of one pixel from row-padded, packed data. stride is the number of
        /// bytes per row. At 8 and 16 bits the sample is read directly, with 16-bit values stored
        /// high byte first; smaller depths are extracted from a shared byte. For example, at 4 bits
        /// with one component and width 5, the stride is 3; pixel x = 3 has bitOffset 12, so it
        /// lies in byte 1 with shift 0 and the low nibble is returned.
        /// </summary>
        private static int GetSample(byte[] data, int x, int y, int component, int width, int bitsPerComponent, int componentCount)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            int stride = checked((width * componentCount * bitsPerComponent + 7) / 8);
            int sampleX = checked(x * componentCount + component);
            if (bitsPerComponent == 8)
                return data[checked(y * stride + sampleX)];

            if (bitsPerComponent == 16)
            {
                int index = checked(y * stride + sampleX * 2);
                return (data[index] << 8) | data[index + 1];
            }

            int bitOffset = checked(sampleX * bitsPerComponent);
            int byteOffset = checked(y * stride + bitOffset / 8);
            // The shift counts from the high end of the byte, so the leftmost sample sits in the
            // most significant bits.
            int shift = 8 - bitsPerComponent - bitOffset % 8;
            int mask = (1 << bitsPerComponent) - 1;
            return (data[byteOffset] >> shift) & mask;
        }

        /// <summary>
        /// Writes at the same position GetSample reads, so the two round-trip. Sub-byte writes
        /// clear the target bits with the inverted mask before ORing the value in, which leaves
        /// neighbouring samples untouched. Values are expected to lie between 0 and 2^bits − 1;
        /// every caller clamps into that range first.
        /// </summary>
        private static void SetSample(byte[] data, int x, int y, int component, int width, int bitsPerComponent, int componentCount, int value)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            int stride = checked((width * componentCount * bitsPerComponent + 7) / 8);
            int sampleX = checked(x * componentCount + component);
            if (bitsPerComponent == 8)
            {
                // checked makes an out-of-range 8-bit value throw OverflowException instead of
                // wrapping.
                data[checked(y * stride + sampleX)] = checked((byte)value);
                return;
            }

            if (bitsPerComponent == 16)
            {
                int index = checked(y * stride + sampleX * 2);
                data[index] = checked((byte)(value >> 8));
                data[index + 1] = checked((byte)(value & 255));
                return;
            }

            int bitOffset = checked(sampleX * bitsPerComponent);
            int byteOffset = checked(y * stride + bitOffset / 8);
            int shift = 8 - bitsPerComponent - bitOffset % 8;
            int mask = ((1 << bitsPerComponent) - 1) << shift;
            data[byteOffset] = checked((byte)((data[byteOffset] & ~mask) | (value << shift)));
        }

        /// <summary>
        /// Repacks index samples from the stored depth to outputBitsPerComponent, the smallest PNG
        /// palette depth for paletteEntryCount, and applies Decode on the way. Without Decode a
        /// sample maps to sample / max × max, which leaves it unchanged before clamping to the last
        /// palette index. With Decode [3 0] on 2-bit data, sample 0 becomes 3 and sample 3 becomes
        /// 0. When there is neither a Decode array nor a depth change, the input array is returned
        /// as it is.
        /// </summary>
        private static byte[] ApplyIndexedDecodeArray(byte[] indexData, ImageObjectDictionary imageDictionary, int paletteEntryCount, out int outputBitsPerComponent)
        {
            if (indexData == null)
                throw new ArgumentNullException("indexData");

            int width = imageDictionary.Width.Value;
            int height = imageDictionary.Height.Value;
            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;
            IList<double> decode = imageDictionary.Decode;
            outputBitsPerComponent = GetIndexedPngBitDepth(paletteEntryCount);

            if (decode == null)
            {
                if (outputBitsPerComponent == bitsPerComponent)
                    return indexData;
            }
            else
            {
                ValidateDecodeArray(imageDictionary, 1);
            }

            // The length check runs only when repacking is needed, because the loop below reads
            // every row by position.
            int inputStride = checked((width * bitsPerComponent + 7) / 8);
            int expectedLength = checked(inputStride * height);
            if (indexData.Length != expectedLength)
                throw new ArgumentException("The indexed image data length does not match the image dimensions.", "indexData");

            int outputStride = checked((width * outputBitsPerComponent + 7) / 8);
            byte[] result = new byte[checked(outputStride * height)];
            int paletteSampleMaxValue = (1 << bitsPerComponent) - 1;
            int outputMaxIndex = paletteEntryCount - 1;
            double decodeMin = decode != null ? decode[0] : 0;
            double decodeMax = decode != null ? decode[1] : paletteSampleMaxValue;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sample = GetSample(indexData, x, y, 0, width, bitsPerComponent, 1);
                    // Clamping to outputMaxIndex keeps an index that points past the palette from
                    // overflowing the packed output; for example, an 8-bit sample of 200 with a
                    // 4-entry palette becomes 3.
                    int value = (int)Math.Round(MathUtils.Clamp(decodeMin + ((double)sample / paletteSampleMaxValue * (decodeMax - decodeMin)), 0, outputMaxIndex), MidpointRounding.AwayFromZero);
                    SetSample(result, x, y, 0, width, outputBitsPerComponent, 1, value);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 1 for up to 2 entries, 2 for up to 4, 4 for up to 16 and 8 for up to 256, so 5
        /// entries need 4 bits. A count of zero or less throws, and more than 256 cannot come from
        /// TryGetIndexedPaletteData, because hival is at most 255.
        /// </summary>
        private static int GetIndexedPngBitDepth(int paletteEntryCount)
        {
            if (paletteEntryCount <= 0)
                throw new ArgumentOutOfRangeException("paletteEntryCount");

            if (paletteEntryCount <= 2)
                return 1;
            if (paletteEntryCount <= 4)
                return 2;
            if (paletteEntryCount <= 16)
                return 4;
            if (paletteEntryCount <= 256)
                return 8;

            throw new NotSupportedException("Indexed PNG palettes cannot contain more than 256 colors.");
        }

        /// <summary>
        /// Returns null when there is no SMask. Otherwise it returns the mask's decoded bytes after
        /// validation and after the mask's own Decode array, laid out as one-component gray at the
        /// mask's depth.
        /// </summary>
        private static byte[] GetSoftMaskAlphaData(XObject xObject, ImageObjectDictionary imageDictionary, int expectedBitsPerComponent)
        {
            StreamToken softMask = GetSoftMaskStreamToken(xObject, imageDictionary);
            if (softMask == null)
                return null;

            ImageObjectDictionary softMaskDictionary = ValidateSoftMaskAlphaData(xObject, imageDictionary, expectedBitsPerComponent);

            // softMaskDictionary supplies the mask's own Decode, size and depth, so the image's
            // Decode array never affects alpha.
            return ApplyDecodeArray(softMask.Decode(), softMaskDictionary, 1);
        }

        /// <summary>
        /// With no Decode, or an all-default one, the original array is returned. Otherwise each
        /// component is mapped through its pair, clamped to 0–1 and scaled back to the sample
        /// range. For 8-bit data with [1 0], sample 0 becomes 255, 255 becomes 0, and 51 becomes
        /// round(0.8 × 255) = 204. The output keeps the input's depth and layout.
        /// </summary>
        private static byte[] ApplyDecodeArray(byte[] data, ImageObjectDictionary imageDictionary, int componentCount)
        {
            IList<double> decode = imageDictionary.Decode;
            if (decode == null)
                return data;

            ValidateDecodeArray(imageDictionary, componentCount);
            if (IsDefaultDecodeArray(decode, componentCount))
                return data;

            int width = imageDictionary.Width.Value;
            int height = imageDictionary.Height.Value;
            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;
            // A same-sized array is enough, because neither the depth nor the component count
            // changes; padding bits stay zero.
            byte[] result = new byte[data.Length];
            int sampleMaxValue = (1 << bitsPerComponent) - 1;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    for (int component = 0; component < componentCount; component++)
                    {
                        int sample = GetSample(data, x, y, component, width, bitsPerComponent, componentCount);
                        int value = (int)Math.Round(MathUtils.Clamp(decode[component * 2] + ((double)sample / sampleMaxValue * (decode[component * 2 + 1] - decode[component * 2])), 0, 1) * sampleMaxValue, MidpointRounding.AwayFromZero);
                        SetSample(result, x, y, component, width, bitsPerComponent, componentCount, value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Tries to express per-pixel alpha as one alpha value per palette entry. It returns false
        /// as soon as two pixels with the same index carry different alpha, which sends the caller
        /// to the RGBA writer. It returns true with a null table when there is no alpha or every
        /// entry is opaque; otherwise the table is cut after the last entry below 255. For example,
        /// a 4-entry palette whose entry 0 has alpha 0 and whose other entries are opaque yields
        /// the one-byte table [0].
        /// </summary>
        private static bool TryGetIndexedPaletteAlphaData(byte[] indexData, byte[] alphaData, int width, int height, int bitsPerComponent, int paletteEntryCount, out byte[] paletteAlphaData)
        {
            paletteAlphaData = null;
            if (alphaData == null)
                return true;

            int pixelCount = checked(width * height);
            // Alpha must be exactly one byte per pixel, which holds for the 8-bit soft mask the
            // caller requests.
            if (alphaData.Length != pixelCount)
                throw new ArgumentException("The alpha data length does not match the image dimensions.", "alphaData");

            byte[] result = new byte[paletteEntryCount];
            bool[] hasIndex = new bool[paletteEntryCount];
            // Entries start opaque, so unused palette entries need no alpha and can be trimmed
            // from the end.
            for (int i = 0; i < result.Length; i++)
                result[i] = 255;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int pixelIndex = checked(y * width + x);
                    int indexValue = GetSample(indexData, x, y, 0, width, bitsPerComponent, 1);
                    // Each index is checked against paletteEntryCount before it is used to index
                    // result and hasIndex.
                    if (indexValue >= paletteEntryCount)
                        throw new NotSupportedException("The indexed image data references a palette entry that does not exist.");

                    byte alpha = alphaData[pixelIndex];
                    if (hasIndex[indexValue] && result[indexValue] != alpha)
                        return false;

                    result[indexValue] = alpha;
                    hasIndex[indexValue] = true;
                }
            }

            // Walks back from the end past opaque entries; if all are opaque, paletteAlphaData
            // stays null.
            int lastNonOpaque = result.Length - 1;
            while (lastNonOpaque >= 0 && result[lastNonOpaque] == 255)
                lastNonOpaque--;

            if (lastNonOpaque < 0)
                return true;

            Array.Resize(ref result, lastNonOpaque + 1);
            paletteAlphaData = result;
            return true;
        }

        /// <summary>
        /// Uses the plain subtractive formula channel = 255 × (1 − ink) × (1 − black), with no
        /// color profile. For example, C=255 with M, Y and K at 0 gives (0, 255, 255), and K=128
        /// alone gives 127 in each channel. The input must be 8-bit, four bytes per pixel, so its
        /// length is width × height × 4.
        /// </summary>
        private static byte[] ConvertCmykToRgb(byte[] cmykData, int width, int height)
        {
            if (cmykData == null)
                throw new ArgumentNullException("cmykData");

            int pixelCount = checked(width * height);
            int expectedLength = checked(pixelCount * 4);
            if (cmykData.Length != expectedLength)
                throw new ArgumentException("The CMYK image data length does not match the image dimensions.", "cmykData");

            byte[] rgbData = new byte[checked(pixelCount * 3)];
            for (int i = 0; i < pixelCount; i++)
            {
                int cmykOffset = i * 4;
                int rgbOffset = i * 3;
                double cyan = cmykData[cmykOffset] / 255.0;
                double magenta = cmykData[cmykOffset + 1] / 255.0;
                double yellow = cmykData[cmykOffset + 2] / 255.0;
                double black = cmykData[cmykOffset + 3] / 255.0;

                // The product always lies between 0 and 255, so the checked byte cast cannot
                // throw.
                rgbData[rgbOffset] = checked((byte)Math.Round(255.0 * (1.0 - cyan) * (1.0 - black)));
                rgbData[rgbOffset + 1] = checked((byte)Math.Round(255.0 * (1.0 - magenta) * (1.0 - black)));
                rgbData[rgbOffset + 2] = checked((byte)Math.Round(255.0 * (1.0 - yellow) * (1.0 - black)));
            }

            return rgbData;
        }

        /// <summary>
        /// Re-reads the CalRGB parameters and builds one matrix that converts CalRGB to XYZ adapted
        /// to D65. Each pixel is then converted to sRGB at the same depth. Only 8- and 16-bit data
        /// is converted, and its length must equal the padded row size × height. Decode is applied
        /// per sample in GetDecodedSampleRatio.
        /// </summary>
        private static byte[] ConvertCalRgbToRgb(byte[] calRgbData, XObject xObject, ImageObjectDictionary imageDictionary)
        {
            if (calRgbData == null)
                throw new ArgumentNullException("calRgbData");

            DictionaryToken calRgbDictionary;
            if (!TryGetCalibratedDictionary(xObject, imageDictionary, "CalRGB", out calRgbDictionary))
                throw new NotSupportedException("The image is not a CalRGB image.");

            double[] whitePoint = GetCalibratedArray(calRgbDictionary, NameToken.WhitePoint, 3, null, true);
            double[] blackPoint = GetCalibratedArray(calRgbDictionary, NameToken.BlackPoint, 3, new double[] { 0, 0, 0 }, false);
            double[] gamma = GetCalibratedArray(calRgbDictionary, NameToken.Gamma, 3, new double[] { 1, 1, 1 }, false);
            double[] calRgbToD65Matrix = CreateCalRgbToD65Matrix(
                GetCalibratedArray(calRgbDictionary, NameToken.Matrix, 9, new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, false),
                whitePoint);

            ValidateCalibratedWhitePoint(whitePoint);
            ValidateCalibratedBlackPoint(blackPoint);
            ValidateCalRgbGamma(gamma);

            int width = imageDictionary.Width.Value;
            int height = imageDictionary.Height.Value;
            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;
            // Only 8 and 16 bits pass, so sub-byte CalRGB images that passed the PNG depth check
            // still throw here.
            switch (bitsPerComponent)
            {
                case 8:
                case 16:
                    break;
                default:
                    throw new NotSupportedException("Only 8-bit and 16-bit CalRGB images can currently be converted to RGB.");
            }

            ValidateDecodeArray(imageDictionary, 3);
            IList<double> decode = imageDictionary.Decode;
            int expectedLength = checked((width * 3 * bitsPerComponent + 7) / 8 * height);
            if (calRgbData.Length != expectedLength)
                throw new ArgumentException("The CalRGB image data length does not match the image dimensions.", "calRgbData");

            byte[] rgbData = new byte[expectedLength];
            int sampleMaxValue = (1 << bitsPerComponent) - 1;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double rEncoded = GetDecodedSampleRatio(calRgbData, x, y, 0, width, bitsPerComponent, 3, decode);
                    double gEncoded = GetDecodedSampleRatio(calRgbData, x, y, 1, width, bitsPerComponent, 3, decode);
                    double bEncoded = GetDecodedSampleRatio(calRgbData, x, y, 2, width, bitsPerComponent, 3, decode);
                    int r;
                    int g;
                    int b;
                    ConvertCalRgbSampleToSrgb(rEncoded, gEncoded, bEncoded, gamma, calRgbToD65Matrix, sampleMaxValue, out r, out g, out b);
                    SetSample(rgbData, x, y, 0, width, bitsPerComponent, 3, r);
                    SetSample(rgbData, x, y, 1, width, bitsPerComponent, 3, g);
                    SetSample(rgbData, x, y, 2, width, bitsPerComponent, 3, b);
                }
            }

            return rgbData;
        }

        /// <summary>
        /// Returns adaptation × CalRGB-to-XYZ, so a single multiply per pixel both converts to XYZ
        /// and moves the white point to D65.
        /// </summary>
        private static double[] CreateCalRgbToD65Matrix(double[] calRgbMatrix, double[] whitePoint)
        {
            if (calRgbMatrix == null)
                throw new ArgumentNullException("calRgbMatrix");
            if (whitePoint == null)
                throw new ArgumentNullException("whitePoint");

            double[] bradfordAdaptation = CreateBradfordD65AdaptationMatrix(whitePoint);
            // The CalRGB Matrix lists the X, Y and Z of each component in turn. Placing entries 0,
            // 3 and 6 in the first row gives a row-major matrix whose rows produce X, Y and Z from
            // (r, g, b).
            double[] calRgbToXyz = new double[]
            {
                calRgbMatrix[0], calRgbMatrix[3], calRgbMatrix[6],
                calRgbMatrix[1], calRgbMatrix[4], calRgbMatrix[7],
                calRgbMatrix[2], calRgbMatrix[5], calRgbMatrix[8]
            };
            return MultiplyColorMatrix(bradfordAdaptation, calRgbToXyz);
        }

        /// <summary>
        /// Returns a row-major 3×3 matrix that maps XYZ under sourceWhitePoint to XYZ under the D65
        /// white given by the constants. A white point within 0.000001 of D65 in every component
        /// gets the identity matrix.
        /// </summary>
        private static double[] CreateBradfordD65AdaptationMatrix(double[] sourceWhitePoint)
        {
            if (sourceWhitePoint == null)
                throw new ArgumentNullException("sourceWhitePoint");

            const double d65X = 0.95047;
            const double d65Y = 1.0;
            const double d65Z = 1.08883;

            if (Math.Abs(sourceWhitePoint[0] - d65X) < 0.000001 &&
                Math.Abs(sourceWhitePoint[1] - d65Y) < 0.000001 &&
                Math.Abs(sourceWhitePoint[2] - d65Z) < 0.000001)
            {
                return new double[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
            }

            // The source white is multiplied by a fixed 3×3 matrix whose rows are the coefficients
            // on these three lines.
            double sourceR = 0.8951 * sourceWhitePoint[0] + 0.2664 * sourceWhitePoint[1] - 0.1614 * sourceWhitePoint[2];
            double sourceG = -0.7502 * sourceWhitePoint[0] + 1.7135 * sourceWhitePoint[1] + 0.0367 * sourceWhitePoint[2];
            double sourceBlue = 0.0389 * sourceWhitePoint[0] - 0.0685 * sourceWhitePoint[1] + 1.0296 * sourceWhitePoint[2];
            // These are the same three rows applied to the D65 constants; for example, 0.8951 ×
            // 0.95047 + 0.2664 × 1 − 0.1614 × 1.08883 ≈ 0.94143 gives d65R.
            double d65R = 0.9414285350000001;
            double d65G = 1.040417467;
            double d65Blue = 1.089532651;
            // Each channel is scaled by the ratio of the D65 response to the source white's
            // response.
            double rRatio = d65R / sourceR;
            double gRatio = d65G / sourceG;
            double blueRatio = d65Blue / sourceBlue;

            // Each entry (row i, column j) is the sum over k of a second fixed matrix's (i, k)
            // element × ratio k × the first matrix's (k, j) element. This is that second matrix ×
            // diag(ratios) × the first matrix, written out term by term.
            return new double[]
            {
                0.9869929 * rRatio * 0.8951 + -0.1470543 * gRatio * -0.7502 + 0.1599627 * blueRatio * 0.0389,
                0.9869929 * rRatio * 0.2664 + -0.1470543 * gRatio * 1.7135 + 0.1599627 * blueRatio * -0.0685,
                0.9869929 * rRatio * -0.1614 + -0.1470543 * gRatio * 0.0367 + 0.1599627 * blueRatio * 1.0296,
                0.4323053 * rRatio * 0.8951 + 0.5183603 * gRatio * -0.7502 + 0.0492912 * blueRatio * 0.0389,
                0.4323053 * rRatio * 0.2664 + 0.5183603 * gRatio * 1.7135 + 0.0492912 * blueRatio * -0.0685,
                0.4323053 * rRatio * -0.1614 + 0.5183603 * gRatio * 0.0367 + 0.0492912 * blueRatio * 1.0296,
                -0.0085287 * rRatio * 0.8951 + 0.0400428 * gRatio * -0.7502 + 0.9684867 * blueRatio * 0.0389,
                -0.0085287 * rRatio * 0.2664 + 0.0400428 * gRatio * 1.7135 + 0.9684867 * blueRatio * -0.0685,
                -0.0085287 * rRatio * -0.1614 + 0.0400428 * gRatio * 0.0367 + 0.9684867 * blueRatio * 1.0296
            };
        }

        /// <summary>
        /// Multiplies two row-major 3×3 matrices stored as 9-element arrays; when the result is
        /// applied to a column vector, right acts first and left second.
        /// </summary>
        private static double[] MultiplyColorMatrix(double[] left, double[] right)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            if (right == null)
                throw new ArgumentNullException("right");

            return new double[]
            {
                left[0] * right[0] + left[1] * right[3] + left[2] * right[6],
                left[0] * right[1] + left[1] * right[4] + left[2] * right[7],
                left[0] * right[2] + left[1] * right[5] + left[2] * right[8],
                left[3] * right[0] + left[4] * right[3] + left[5] * right[6],
                left[3] * right[1] + left[4] * right[4] + left[5] * right[7],
                left[3] * right[2] + left[4] * right[5] + left[5] * right[8],
                left[6] * right[0] + left[7] * right[3] + left[8] * right[6],
                left[6] * right[1] + left[7] * right[4] + left[8] * right[7],
                left[6] * right[2] + left[7] * right[5] + left[8] * right[8]
            };
        }

        /// <summary>
        /// Normalizes a sample to 0–1 by dividing by 2^bits − 1. If Decode is present, the ratio is
        /// then mapped through the component's pair and clamped. For example, an 8-bit sample of
        /// 128 gives about 0.502, and with Decode [1 0] it becomes about 0.498.
        /// </summary>
        private static double GetDecodedSampleRatio(byte[] data, int x, int y, int component, int width, int bitsPerComponent, int componentCount, IList<double> decode)
        {
            int sample = GetSample(data, x, y, component, width, bitsPerComponent, componentCount);
            int sampleMaxValue = (1 << bitsPerComponent) - 1;
            double ratio = (double)sample / sampleMaxValue;
            if (decode == null)
                return ratio;

            double decodeMin = decode[component * 2];
            double decodeMax = decode[component * 2 + 1];
            return MathUtils.Clamp(decodeMin + ratio * (decodeMax - decodeMin), 0, 1);
        }

        /// <summary>
        /// Raises each component to its Gamma to get linear values, and multiplies by the adapted
        /// CalRGB matrix to get D65 XYZ. It then converts to linear sRGB and encodes each channel
        /// with ToSrgbSample at the image's depth.
        /// </summary>
        private static void ConvertCalRgbSampleToSrgb(double rEncoded, double gEncoded, double bEncoded, double[] gamma, double[] calRgbToD65Matrix, int maxSample, out int r, out int g, out int b)
        {
            double rLinear = Math.Pow(MathUtils.Clamp(rEncoded, 0, 1), gamma[0]);
            double gLinear = Math.Pow(MathUtils.Clamp(gEncoded, 0, 1), gamma[1]);
            double bLinear = Math.Pow(MathUtils.Clamp(bEncoded, 0, 1), gamma[2]);

            double calRgbX = calRgbToD65Matrix[0] * rLinear + calRgbToD65Matrix[1] * gLinear + calRgbToD65Matrix[2] * bLinear;
            double calRgbY = calRgbToD65Matrix[3] * rLinear + calRgbToD65Matrix[4] * gLinear + calRgbToD65Matrix[5] * bLinear;
            double calRgbZ = calRgbToD65Matrix[6] * rLinear + calRgbToD65Matrix[7] * gLinear + calRgbToD65Matrix[8] * bLinear;

            // Converts D65 XYZ to linear sRGB with a fixed matrix. Colors outside the sRGB range
            // can fall below 0 or above 1 here; ToSrgbSample clamps them.
            double linearR = 3.2406 * calRgbX - 1.5372 * calRgbY - 0.4986 * calRgbZ;
            double linearG = -0.9689 * calRgbX + 1.8758 * calRgbY + 0.0415 * calRgbZ;
            double linearB = 0.0557 * calRgbX - 0.204 * calRgbY + 1.057 * calRgbZ;

            r = ToSrgbSample(linearR, maxSample);
            g = ToSrgbSample(linearG, maxSample);
            b = ToSrgbSample(linearB, maxSample);
        }

        /// <summary>
        /// Clamps a linear value to 0–1, applies the sRGB transfer curve (linear below 0.0031308, a
        /// 1/2.4 power above it), and scales to maxSample with midpoint rounding away from zero.
        /// For example, 1.0 gives maxSample, and 0.001 at 8 bits gives 12.92 × 0.001 × 255 ≈ 3.29,
        /// stored as 3.
        /// </summary>
        private static int ToSrgbSample(double value, int maxSample)
        {
            value = MathUtils.Clamp(value, 0, 1);
            double srgb = value <= 0.0031308 ? 12.92 * value : 1.055 * Math.Pow(value, 1.0 / 2.4) - 0.055;
            return checked((int)Math.Round(MathUtils.Clamp(srgb, 0, 1) * maxSample, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Applies Decode, raises the result to Gamma and sRGB-encodes it at the image's own depth,
        /// so the output layout matches the input layout. For example, with Gamma 2.2, an 8-bit
        /// sample of 128 (ratio about 0.502) becomes about 0.220 linear and encodes to 129.
        /// </summary>
        private static byte[] ConvertCalGrayToGray(byte[] calGrayData, XObject xObject, ImageObjectDictionary imageDictionary)
        {
            if (calGrayData == null)
                throw new ArgumentNullException("calGrayData");

            DictionaryToken calGrayDictionary;
            if (!TryGetCalibratedDictionary(xObject, imageDictionary, "CalGray", out calGrayDictionary))
                throw new NotSupportedException("The image is not a CalGray image.");

            // Gamma is read again and checked here, because nothing from the earlier validation is
            // kept.
            double gamma = GetCalibratedNumber(calGrayDictionary, NameToken.Gamma, 1.0);
            if (gamma <= 0)
                throw new NotSupportedException("The CalGray Gamma value must be greater than zero.");

            int width = imageDictionary.Width.Value;
            int height = imageDictionary.Height.Value;
            int bitsPerComponent = imageDictionary.BitsPerComponent.Value;

            ValidateDecodeArray(imageDictionary, 1);
            IList<double> decode = imageDictionary.Decode;
            // The length uses padded rows, so sub-byte CalGray depths are read and written through
            // GetSample and SetSample like 8- and 16-bit data.
            int expectedLength = checked((width * bitsPerComponent + 7) / 8 * height);
            if (calGrayData.Length != expectedLength)
                throw new ArgumentException("The CalGray image data length does not match the image dimensions.", "calGrayData");

            byte[] grayData = new byte[expectedLength];
            int sampleMaxValue = (1 << bitsPerComponent) - 1;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    double encoded = GetDecodedSampleRatio(calGrayData, x, y, 0, width, bitsPerComponent, 1, decode);
                    int gray = ToSrgbSample(Math.Pow(encoded, gamma), sampleMaxValue);
                    SetSample(grayData, x, y, 0, width, bitsPerComponent, 1, gray);
                }
            }

            return grayData;
        }
    }
}
