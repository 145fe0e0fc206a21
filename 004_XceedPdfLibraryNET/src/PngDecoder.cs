/*
 * Turns a compressed PNG image data stream into a flat row-major array of PngColor, one entry per
 * pixel. Decode first decompresses, capped at the byte count the header implies, then picks the
 * non-interlaced or Adam7 path. Both paths walk the bytes line by line with PngFilterLine, reverse
 * each line's filter in place against the previous line of the same pass, and then copy the line's
 * pixels into the result at the positions set by row, start column and column step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Xceed.PdfLibrary.NET
{
	internal static class PngDecoder
	{
		internal static PngColor[] Decode(Stream dataStream, PngImageHeader header, PngPalette palette, ulong? transparentColor)
		{
			byte[] data;
			using (var stream = DecompressStream(dataStream, header.CompressionMethod, GetDataLength(header)))
				data = stream.ToArray();

			switch (header.InterlaceMethod)
			{
				case PngInterlaceMethod.None:
					return DecodeWithNoInterlace(data, header, palette, transparentColor);
				case PngInterlaceMethod.Adam7:
					return DecodeWithAdam7(data, header, palette, transparentColor);
				default:
					throw new NotSupportedException($"Unrecognized interlace method {header.InterlaceMethod}.");
			}
		}

		private static MemoryStream DecompressStream(Stream stream, PngCompressionMethod compressionType)
			=> DecompressStream(stream, compressionType, long.MaxValue);

		private static MemoryStream DecompressStream(Stream stream, PngCompressionMethod compressionType, long maxLength)
		{
			// Only "zlib/deflate" is recognized by now
			if (compressionType != PngCompressionMethod.DeflateWithSlidingWindow)
				throw new NotSupportedException("Unknown compression method.");

			stream.Flush();
			// Skips the two-byte zlib header, because DeflateStream reads raw deflate data; the
			// input stream must support seeking.
			stream.Seek(2, SeekOrigin.Begin);
			var outputStream = new MemoryStream();
			// Disposing the DeflateStream also closes the caller's stream, since leaveOpen is not
			// set.
			using (var decompressionStream = new DeflateStream(stream, CompressionMode.Decompress))
			{
				byte[] buffer = new byte[81920];
				long remaining = maxLength;
				int read;
				// Reads in 80 KiB chunks and stops once maxLength bytes have been produced, so any
				// extra decompressed output is dropped; the Min keeps the int cast in range.
				while ((remaining > 0) && ((read = decompressionStream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining))) > 0))
				{
					outputStream.Write(buffer, 0, read);
					remaining -= read;
				}
			}
			outputStream.Seek(0, SeekOrigin.Begin);
			return outputStream;
		}

		private static long GetDataLength(PngImageHeader header)
		{
			if (header.InterlaceMethod != PngInterlaceMethod.Adam7)
				return checked((long)header.Height * PngFilterLine.GetFilterLineLength(header.Width, header.BitDepth, header.ColorType));

			long length = 0;
			for (int pass = 0; pass < PngAdam7InterlaceMethod.PassCount; pass++)
			{
				int scanLinesCount = PngAdam7InterlaceMethod.GetScanLinesCount(header, pass);
				int pixelCountInScanLine = PngAdam7InterlaceMethod.GetPixelsCountPerScanLine(header, pass);
				// Sums each pass's line count times its line size; a pass with zero pixels adds
				// nothing, because its filter line length is 0.
				length = checked(length + (long)scanLinesCount * PngFilterLine.GetFilterLineLength(pixelCountInScanLine, header.BitDepth, header.ColorType));
			}
			return length;
		}

		private static void ReverseFilter(PngScanLine currentScanLine, PngScanLine? maybeAboveScanLine, PngImageHeader header, PngFilterType filterType)
		{
			// The first line of an image or of a pass has no line above, so null data and offset 0
			// are passed on to DecodeRow.
			var aboveScanLine = maybeAboveScanLine.HasValue ? maybeAboveScanLine.Value.Data : null;
			var aboveScanLineStartAt = maybeAboveScanLine.HasValue ? maybeAboveScanLine.Value.StartAt : 0;

			// Bytes per pixel rounds up to whole bytes, for example 1 for any depth below 8 and 8
			// for 16-bit RGBA.
			PngPredictor.DecodeRow(
				data: currentScanLine.Data, offset: currentScanLine.StartAt, length: currentScanLine.Length,
				previousData: aboveScanLine, previousOffset: aboveScanLineStartAt,
				bytesPerPixel: PngPixelLine.GetBytesPerPixel(header.BitDepth, header.ColorType),
				filterType: filterType);
		}

		private static void ApplyPixelLine(PngColor[] pixels, PngPixelLine pixelLine, int imageWidth, int rowIndex, int columnIndex, int columnIncrement)
		{
			// Start index of the first pixel in the flat array; each later pixel moves by
			// columnIncrement. For width 20, row 0, column 4, step 8, a two-pixel line lands at
			// indexes 4 and 12.
			int startAt = (rowIndex * imageWidth) + columnIndex;
			for (int index = 0, length = pixelLine.Length; index < length; index++)
			{
				pixels[startAt] = pixelLine[index];
				startAt += columnIncrement;
			}
		}

		private static PngColor[] DecodeWithNoInterlace(byte[] data, PngImageHeader header, PngPalette palette, ulong? transparentColor)
		{
			// Pixels and PngColors
			PngColor[] result = new PngColor[checked(header.Width * header.Height)];

			// Decode
			PngScanLine? previousScanLine = null;
			// Lines are consumed until the decompressed bytes run out, not for a fixed Height
			// count; a shorter stream leaves the remaining pixels at their default value, and a
			// partial trailing line makes PngFilterLine throw.
			for (int dataIndex = 0, rowIndex = 0, length = data.Length; dataIndex < length; rowIndex++)
			{
				PngFilterLine filterLine = new PngFilterLine(data, dataIndex, header.Width, header.BitDepth, header.ColorType, palette, transparentColor);
				PngScanLine scanLine = filterLine.ScanLine;
				// The filter is reversed before the pixels are read, since both use the same
				// bytes; the reversed line then serves as the above line for the next one.
				ReverseFilter(scanLine, previousScanLine, header, filterLine.FilterType);
				ApplyPixelLine(result, scanLine.Pixels, header.Width, rowIndex, columnIndex: 0, columnIncrement: 1);
				previousScanLine = scanLine;
				dataIndex += filterLine.Length;
			}

			return result;
		}

		private static PngColor[] DecodeWithAdam7(byte[] data, PngImageHeader header, PngPalette palette, ulong? transparentColor)
		{
			// Pixels and PngColors
			PngColor[] result = new PngColor[checked(header.Width * header.Height)];

			// Decode
			for (int pass = 0, dataIndex = 0; pass < PngAdam7InterlaceMethod.PassCount; pass++)
			{
				var pattern = PngAdam7InterlaceMethod.GetPatternForPass(pass);
				int scanLinesCount = PngAdam7InterlaceMethod.GetScanLinesCount(header, pass);
				int pixelCountInScanLine = PngAdam7InterlaceMethod.GetPixelsCountPerScanLine(header, pass);

				// An empty pass holds no data in the stream
				if (pixelCountInScanLine == 0)
					continue;

				// Each pass is filtered on its own, so the above line is cleared at the start of
				// every pass.
				PngScanLine ? previousScanLine = null;
				// Rows start at the pass's start row and advance by its row step, while dataIndex
				// keeps running across passes.
				for (int scanLineIndex = 0, rowIndex = pattern.RowIndex; scanLineIndex < scanLinesCount; scanLineIndex++)
				{
					// If the data ends before all passes are read, PngFilterLine throws
					// ArgumentOutOfRangeException here.
					PngFilterLine filterLine = new PngFilterLine(data, dataIndex, pixelCountInScanLine, header.BitDepth, header.ColorType, palette, transparentColor);
					PngScanLine scanLine = filterLine.ScanLine;
					ReverseFilter(scanLine, previousScanLine, header, filterLine.FilterType);
					ApplyPixelLine(result, scanLine.Pixels, header.Width, rowIndex, pattern.ColumnIndex, pattern.ColumnIncrement);
					previousScanLine = scanLine;
					rowIndex += pattern.RowIncrement;
					dataIndex += filterLine.Length;
				}
			}

			return result;
		}
	}
}
