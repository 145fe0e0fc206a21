/*
 * Pairs a chunk's header and raw data bytes with the stream position they were read from; the data
 * array must be non-null.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngChunk
	{
		internal PngChunk(long position, PngChunkHeader header, byte[] data)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			Position = position;
			Header = header;
			Data = data;
		}

		internal long Position { get; }
		internal PngChunkHeader Header { get; }
		internal byte[] Data { get; }
	}
}
