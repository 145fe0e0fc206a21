/*
 * Reads a JPEG's frame header to get width, height, precision and colour type. TryExtract requires
 * the stream to begin with the FF and SOI bytes and then copies the whole stream into an array
 * with those two bytes restored. ExtractImageHeader walks marker segments from offset 0.
 * ReadMarkerSegment sizes each segment, and VisitMarkerSegment passes start-of-frame segments to
 * VisitSOFn, which sets m_imageHeader and so ends the walk. Running out of data before a frame
 * header, or meeting an unknown marker, throws.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class JpegExtractor
	{
		private const byte MarkerStart = 0xFF; 

		private readonly byte[] m_data;
		/// <summary>
		/// Stays null until the first SOF segment is read; its presence is the walk's stop
		/// condition.
		/// </summary>
		private JpegImageHeader? m_imageHeader;

		private JpegExtractor(byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException("data");

			m_data = data;
		}

		/// <summary>
		/// Returns false only when the SOI bytes are missing; after that the result is true or an
		/// exception from the segment walk.
		/// </summary>
		internal static bool TryExtract(Stream stream, out JpegImageSource imageSource)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (!stream.CanRead)
				throw new ArgumentException("The stream is not readable.", "stream");

			imageSource = null;
			byte[] data;
			if (!HasValidHeader(stream, out data))
				return false;

			imageSource = CreateImage(data);
			return imageSource != null;
		}

		private static bool HasValidHeader(Stream stream, out byte[] data)
		{
			data = null;
			// These two bytes are consumed from the stream and are written back first, so offsets
			// in data count from the file start.
			if (stream.ReadByte() != MarkerStart || (byte)stream.ReadByte() != (byte)JpegMarker.SOI)
				return false;

			using (var ms = new MemoryStream())
			{
				ms.WriteByte(MarkerStart);
				ms.WriteByte((byte)JpegMarker.SOI);
				stream.CopyTo(ms);
				ms.Position = 0;
				data = ms.ToArray();
			}

			return true;
		}

		private static JpegImageSource CreateImage(byte[] data)
		{
			var extractor = new JpegExtractor(data);
			extractor.ExtractImageHeader();
			return extractor.CreateImage();
		}

		/// <summary>
		/// Returns null when fewer than two bytes remain at position, which ExtractImageHeader
		/// turns into an exception. The walk relies on each segment's end landing exactly on the
		/// next 0xFF byte, or the check below throws.
		/// </summary>
		private static JpegMarkerSegment? ReadMarkerSegment(byte[] data, int position)
		{
			if (position < 0)
				throw new ArgumentOutOfRangeException("position");
			if (position + 2 > data.Length)
				return null;

			// Check if the data is at the start of a marker
			if (data[position] != MarkerStart)
				throw new InvalidOperationException(string.Format("The marker is expected to start with a byte value of 0x{0:X2} at position ({1}).", MarkerStart, position));
			
			var markerType = (JpegMarker)data[position + 1];
			switch (markerType)
			{
				case JpegMarker.RST0:
				case JpegMarker.RST1:
				case JpegMarker.RST2:
				case JpegMarker.RST3:
				case JpegMarker.RST4:
				case JpegMarker.RST5:
				case JpegMarker.RST6:
				case JpegMarker.RST7:
				case JpegMarker.SOI:
				case JpegMarker.EOI:
					// Stand alone markers of size 2 bytes
					return new JpegMarkerSegment(position, markerType, 0);

				case JpegMarker.SOF0:
				case JpegMarker.SOF1:
				case JpegMarker.SOF2:
				case JpegMarker.SOF3:
				case JpegMarker.DHT:
				case JpegMarker.SOF5:
				case JpegMarker.SOF6:
				case JpegMarker.SOF7:
				case JpegMarker.SOF9:
				case JpegMarker.SOF10:
				case JpegMarker.SOF11:
				case JpegMarker.DAC:
				case JpegMarker.SOF13:
				case JpegMarker.SOF14:
				case JpegMarker.SOF15:
				case JpegMarker.SOS:
				case JpegMarker.DQT:
				case JpegMarker.DNL:
				case JpegMarker.DRI:
				case JpegMarker.DHP:
				case JpegMarker.EXP:
				case JpegMarker.APP0:
				case JpegMarker.APP1:
				case JpegMarker.APP2:
				case JpegMarker.APP3:
				case JpegMarker.APP4:
				case JpegMarker.APP5:
				case JpegMarker.APP6:
				case JpegMarker.APP7:
				case JpegMarker.APP8:
				case JpegMarker.APP9:
				case JpegMarker.APP10:
				case JpegMarker.APP11:
				case JpegMarker.APP12:
				case JpegMarker.APP13:
				case JpegMarker.APP14:
				case JpegMarker.APP15:
				case JpegMarker.VER:
				case JpegMarker.DTI:
				case JpegMarker.DTT:
				case JpegMarker.SRF:
				case JpegMarker.SRS:
				case JpegMarker.DCR:
				case JpegMarker.DQS:
				case JpegMarker.COM:
					// other markers of variable length
					if (position + 4 > data.Length)
						throw new InvalidOperationException(string.Format("The marker segment {0} is expected to specify the marker segment's length at position ({1}).", markerType, position));
					// The 16-bit big-endian length follows the marker bytes; for example bytes 00
					// 11 give 17.
					int markerLength = BinaryPrimitives.ReadUInt16BigEndian(data.AsSubList(position + 2, 2));

					return new JpegMarkerSegment(position, markerType, markerLength);

				default:
					throw new NotSupportedException(string.Format("Unrecognize marker type {0}.", markerType));
			}
		}

		/// <summary>
		/// Gray for 1 component, CMYK for 4, and RGB for any other count, including 2 and 3.
		/// </summary>
		private static JpegColorType GetColorType(byte componentCount)
		{
			// Based on JPEG spec 4.5.1
			switch (componentCount)
			{
				case 1: 
					return JpegColorType.Gray;
				case 4: 
					return JpegColorType.CMYK;
				default:
					return JpegColorType.RGB;
			}
		}

		private void ExtractImageHeader()
		{
			int position = 0;
			// Each pass moves position to the end of the segment just read, so the loop stops at
			// the first SOF segment or throws.
			while (!m_imageHeader.HasValue)
			{
				JpegMarkerSegment? markerSegment = ReadMarkerSegment(m_data, position);
				if (!markerSegment.HasValue)
					throw new InvalidOperationException("Failed to retrieve the width and height of the image.");

				JpegMarkerSegment ms = markerSegment.Value;

				var payload = m_data.AsSubList(ms.PayloadPosition, ms.PayloadLength);
				VisitMarkerSegment(ms, payload);
				position = ms.EndPosition;
			}
		}

		private JpegImageSource CreateImage()
		{
			if (!m_imageHeader.HasValue)
				throw new InvalidOperationException("The image has no header.");

			return new JpegImageSource(new JpegImageDescriptor(m_imageHeader.Value, m_data));
		}

		private void VisitMarkerSegment(JpegMarkerSegment markerSegment, SubList<byte>  payload)
		{
			// Only the SOF cases set the header; DHT and DAC, whose codes lie among the SOF codes,
			// fall to the default case and are skipped.
			switch (markerSegment.Marker)
			{
				case JpegMarker.SOF0:
				case JpegMarker.SOF1:
				case JpegMarker.SOF2:
				case JpegMarker.SOF3:
				case JpegMarker.SOF5:
				case JpegMarker.SOF6:
				case JpegMarker.SOF7:
				case JpegMarker.SOF9:
				case JpegMarker.SOF10:
				case JpegMarker.SOF11:
				case JpegMarker.SOF13:
				case JpegMarker.SOF14:
				case JpegMarker.SOF15:
					VisitSOFn(markerSegment, payload);
					break;
				case JpegMarker.EOI:
					VisitEOI(markerSegment);
					break;
				default:
					break;
			}
		}

		private void VisitEOI(JpegMarkerSegment markerSegment)
		{
		}

		/// <summary>
		/// The payload holds precision, height and width (two bytes each) and component count. For
		/// example 08 01 E0 02 80 03 gives precision 8, height 480, width 640 and RGB.
		/// </summary>
		private void VisitSOFn(JpegMarkerSegment markerSegment, SubList<byte>  payload)
		{
			// Ignore this segment if we've already seen one
			if (m_imageHeader.HasValue)
				return;

				// Based on JPEG spec 4.5.1.2
			if (payload.Length < 6)
				throw new ArgumentException(string.Format("The marker segment {0} is shorter than expected at position ({1}).", markerSegment.Marker, markerSegment.StartPosition));

			byte precision = payload[0];
			int height = BinaryPrimitives.ReadUInt16BigEndian(payload.Slice(1, 2));
			int width = BinaryPrimitives.ReadUInt16BigEndian(payload.Slice(3, 2));
			var colorType = GetColorType(payload[5]);

			m_imageHeader = new JpegImageHeader(width, height, precision, colorType);
		}
	}
}
