/*
 * Reads the size, bit depth and colour type of JPEG 2000 data from either a JP2 box-structured
 * file or a raw codestream. TryExtract reads a 12-byte probe and checks it against the JP2
 * signature box, then against the SOC marker followed by SIZ. On a match it buffers the probe plus
 * the rest of the stream into one array. ParseJp2 walks the top-level boxes and hands the jp2h box
 * to ParseJp2hSubBoxes, which reads ihdr and colr. ParseJ2k reads fixed SIZ offsets instead. Both
 * wrap the header and the full byte array in a Jpeg2000ImageSource, or return null so TryExtract
 * reports false.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal static class Jpeg2000Extractor
	{
		// JP2 file signature box: 0000 000C 6A50 2020 0D0A 870A
		private static readonly byte[] Jp2Signature =
		{
			0x00, 0x00, 0x00, 0x0C,
			0x6A, 0x50, 0x20, 0x20,
			0x0D, 0x0A, 0x87, 0x0A
		};

		// J2K codestream SOC marker: FF 4F
		private const byte SocMarker1 = 0xFF;
		private const byte SocMarker2 = 0x4F;

		// J2K SIZ marker: FF 51
		private const byte SizMarker1 = 0xFF;
		private const byte SizMarker2 = 0x51;

		// JP2 box type constants (UInt32 big-endian)
		private const uint BoxTypeJp2h = 0x6A703268; // "jp2h"
		private const uint BoxTypeIhdr = 0x69686472; // "ihdr"
		private const uint BoxTypeColr = 0x636F6C72; // "colr"

		// JP2 EnumCS values
		private const int EnumCsRgb = 16;
		private const int EnumCsGray = 17;
		private const int EnumCsYCbCr = 18;

		// Minimum bytes needed to identify the format.
		private const int ProbeLength = 12;

		// Minimum codestream length up to the first component's Ssiz byte.
		private const int MinJ2kLength = 43;

		/// <summary>
		/// Returns false for an unrecognised format or for a JP2 file without an ihdr box; in those
		/// cases up to twelve bytes have still been read from the stream.
		/// </summary>
		internal static bool TryExtract(Stream stream, out Jpeg2000ImageSource imageSource)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (!stream.CanRead)
				throw new ArgumentException("The stream is not readable.", "stream");

			// The probe bytes are put back in front by ReadRemainder, so every parser offset
			// counts from the start of the data.
			byte[] probe = ReadProbe(stream, ProbeLength);

			if (MatchesJp2Signature(probe))
			{
				byte[] jp2Data = ReadRemainder(stream, probe);
				imageSource = ParseJp2(jp2Data);
			}
			else if (MatchesJ2kSignature(probe))
			{
				byte[] j2kData = ReadRemainder(stream, probe);
				imageSource = ParseJ2k(j2kData);
			}
			else
			{
				imageSource = null;
			}

			return imageSource != null;
		}

		/// <summary>
		/// Read may return fewer bytes than asked, hence the loop. A short stream gives a trimmed
		/// array, for example a 5-byte stream gives 5 bytes, which both signature checks then
		/// reject by length.
		/// </summary>
		private static byte[] ReadProbe(Stream stream, int size)
		{
			byte[] probe = new byte[size];
			int total = 0;

			while (total < size)
			{
				int bytesRead = stream.Read(probe, total, size - total);
				if (bytesRead <= 0)
					break;

				total += bytesRead;
			}

			if (total == size)
				return probe;

			var trimmed = new byte[total];
			Buffer.BlockCopy(probe, 0, trimmed, 0, total);
			return trimmed;
		}

		private static byte[] ReadRemainder(Stream stream, byte[] probe)
		{
			using (var ms = new MemoryStream())
			{
				ms.Write(probe, 0, probe.Length);
				stream.CopyTo(ms);
				return ms.ToArray();
			}
		}

		private static bool MatchesJp2Signature(byte[] probe)
		{
			if (probe.Length < Jp2Signature.Length)
				return false;

			for (int i = 0; i < Jp2Signature.Length; i++)
			{
				if (probe[i] != Jp2Signature[i])
					return false;
			}

			return true;
		}

		private static bool MatchesJ2kSignature(byte[] probe)
		{
			// A raw codestream is recognised only when SIZ follows SOC directly, so the first four
			// bytes must be FF 4F FF 51.
			return probe.Length >= 4
				&& probe[0] == SocMarker1 && probe[1] == SocMarker2
				&& probe[2] == SizMarker1 && probe[3] == SizMarker2;
		}

		// ── JP2 file format parsing ──────────────────────────────────────

		private static Jpeg2000ImageSource ParseJp2(byte[] data)
		{
			int width = 0;
			int height = 0;
			byte bitDepth = 0;
			Jpeg2000ColorType colorType = Jpeg2000ColorType.Unknown;
			bool hasIhdr = false;
			bool hasColr = false;

			int offset = 0;
			// Each box starts with a 4-byte big-endian length and a 4-byte type, so at least 8
			// bytes must remain to read a box header.
			while (offset + 8 <= data.Length)
			{
				uint length = BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(offset));
				uint boxType = BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(offset + 4));

				int headerLength;
				long totalLength;

				// A length of 1 means an 8-byte length follows the type (16-byte header) and 0
				// means the box runs to the end. Any other value includes the header, so a length
				// of 22 gives a 14-byte payload and the next box 22 bytes on.
				if (length == 1)
				{
					// 64-bit extended length
					if (offset + 16 > data.Length)
						break;
					totalLength = (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSubList(offset + 8));
					headerLength = 16;
				}
				else if (length == 0)
				{
					// Box extends to end of file
					totalLength = (long)(data.Length - offset);
					headerLength = 8;
				}
				else
				{
					totalLength = length;
					headerLength = 8;
				}

				// Impossible lengths end the walk instead of throwing, and keeping totalLength
				// within the remaining data keeps the int casts below within the array size.
				if (totalLength < headerLength || totalLength > (long)(data.Length - offset))
					break;

				int payloadStart = offset + headerLength;
				int payloadLength = (int)(totalLength - headerLength);

				// Only jp2h is inspected; every other box, including the codestream, is skipped by
				// its length.
				if (boxType == BoxTypeJp2h)
				{
					ParseJp2hSubBoxes(data, payloadStart, payloadLength,
						out width, out height, out bitDepth, out colorType, out hasIhdr, out hasColr);
				}

				offset += (int)totalLength;
			}

			// A missing colr box is tolerated and leaves the colour type Unknown, but without ihdr
			// there is no size, so null is returned.
			if (!hasIhdr)
				return null;

			var header = new Jpeg2000ImageHeader(width, height, bitDepth, colorType);
			return new Jpeg2000ImageSource(new Jpeg2000ImageDescriptor(header, data));
		}

		private static void ParseJp2hSubBoxes(byte[] data, int start, int length,
			out int width, out int height, out byte bitDepth,
			out Jpeg2000ColorType colorType, out bool hasIhdr, out bool hasColr)
		{
			width = 0;
			height = 0;
			bitDepth = 0;
			colorType = Jpeg2000ColorType.Unknown;
			hasIhdr = false;
			hasColr = false;

			int offset = start;
			// The end is clamped to the array length, so sub-boxes are never read past the data.
			int end = (int)Math.Min((long)start + length, (long)data.Length);

			while (offset + 8 <= end)
			{
				uint boxLength = BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(offset));
				uint boxType = BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(offset + 4));

				int headerLength;
				long totalLength;

				if (boxLength == 1)
				{
					if (offset + 16 > end)
						break;
					totalLength = (long)BinaryPrimitives.ReadUInt64BigEndian(data.AsSubList(offset + 8));
					headerLength = 16;
				}
				else if (boxLength == 0)
				{
					totalLength = end - offset;
					headerLength = 8;
				}
				else
				{
					totalLength = boxLength;
					headerLength = 8;
				}

				if (totalLength < headerLength || totalLength > (long)(end - offset))
					break;

				int payloadStart = offset + headerLength;
				int payloadLength = (int)(totalLength - headerLength);

				// The ihdr payload stores height before width, 4 bytes each, then a 2-byte
				// component count, so the bits-per-component byte sits at offset 10 of a payload
				// of at least 14 bytes.
				if (boxType == BoxTypeIhdr && payloadLength >= 14)
				{
					height = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(payloadStart));
					width = (int)BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(payloadStart + 4));
					byte bpcByte = data[payloadStart + 10];
					// The low seven bits hold depth minus one and the high bit is dropped, so 0x07
					// and 0x87 both give 8.
					bitDepth = (byte)((bpcByte & 0x7F) + 1);
					hasIhdr = true;
				}
				else if (boxType == BoxTypeColr && payloadLength >= 3)
				{
					byte method = data[payloadStart];
					// Method 1 stores the enumerated colour space as 4 bytes after the method,
					// precedence and approximation bytes, hence offset 3 and a 7-byte minimum. Any
					// other method gives Unknown.
					if (method == 1 && payloadLength >= 7)
					{
						// METH 1: EnumCS enumerated colorspace
						uint enumCs = BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(payloadStart + 3));
						switch ((int)enumCs)
						{
							case EnumCsRgb:
								colorType = Jpeg2000ColorType.RGB;
								break;
							case EnumCsGray:
								colorType = Jpeg2000ColorType.Gray;
								break;
							case EnumCsYCbCr:
								colorType = Jpeg2000ColorType.YCbCr;
								break;
							default:
								colorType = Jpeg2000ColorType.Unknown;
								break;
						}
					}
					else
					{
						colorType = Jpeg2000ColorType.Unknown;
					}
					hasColr = true;
				}

				offset += (int)totalLength;
			}
		}

		// ── J2K codestream parsing ───────────────────────────────────────

		private static Jpeg2000ImageSource ParseJ2k(byte[] data)
		{
			// J2K SIZ marker layout:
			//   [0..1]  SOC marker  (FF 4F)
			//   [2..3]  SIZ marker  (FF 51)
			//   [4..5]  Lsiz
			//   [6..7]  Rsiz
			//   [8..11] Xsiz   (reference grid width)
			//   [12..15] Ysiz   (reference grid height)
			//   [16..19] XOsiz  (image area X offset)
			//   [20..23] YOsiz  (image area Y offset)
			//   [24..27] XTsiz  (tile width)
			//   [28..31] YTsiz  (tile height)
			//   [32..35] XTOsiz (tile grid X offset)
			//   [36..39] YTOsiz (tile grid Y offset)
			//   [40..41] Csiz   (component count)
			//   [42+]   per-component info (3 bytes each)

			if (data.Length < MinJ2kLength)
				return null;

			// Verify SIZ
			if (data[2] != SizMarker1 || data[3] != SizMarker2)
				return null;

			// The 43-byte minimum guarantees that data[42], the first component's Ssiz byte,
			// exists. Width and height are the reference grid sizes minus the image offsets.
			int xsiz = (int)(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(8)) - BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(16)));
			int ysiz = (int)(BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(12)) - BinaryPrimitives.ReadUInt32BigEndian(data.AsSubList(20)));
			ushort csiz = BinaryPrimitives.ReadUInt16BigEndian(data.AsSubList(40));

			// Bit depth from first component's Ssiz (offset 42).
			byte encodedSampleBits = data[42];
			// Decoded like the ihdr byte: 0x07 gives 8 bits per sample.
			byte pdfBitsPerSample = (byte)((encodedSampleBits & 0x7F) + 1);

			// Determine color type from component count.
			Jpeg2000ColorType colorType;
			// With no colour box in a raw codestream, the colour type is guessed from the
			// component count: 1 is Gray, 4 is CMYK, and any other count, including 2 and 3, is
			// RGB.
			switch (csiz)
			{
				case 1:
					colorType = Jpeg2000ColorType.Gray;
					break;
				case 4:
					colorType = Jpeg2000ColorType.CMYK;
					break;
				default:
					colorType = Jpeg2000ColorType.RGB;
					break;
			}

			var header = new Jpeg2000ImageHeader(xsiz, ysiz, pdfBitsPerSample, colorType);
			return new Jpeg2000ImageSource(new Jpeg2000ImageDescriptor(header, data));
		}
	}
}
