/*
 * Holds a chunk's declared length and four-letter type, and reads the chunk's property flags from
 * the letter case of the type name.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal readonly struct PngChunkHeader
	{
		internal PngChunkHeader(int length, string chunkType)
		{
			if (chunkType == null)
				throw new ArgumentNullException(nameof(chunkType));

			Length = length;
			ChunkType = chunkType;
		}

		internal int Length { get; }
		internal string ChunkType { get; }
		/// <summary>
		/// Each flag tests the case of one letter; a type string shorter than four characters makes
		/// these reads throw IndexOutOfRangeException.
		/// </summary>
		internal bool IsCritical => char.IsUpper(ChunkType[0]);
		internal bool IsPublic => char.IsUpper(ChunkType[1]);
		internal bool IsRecognized => char.IsUpper(ChunkType[2]);
		internal bool IsSafeToCopy => char.IsLower(ChunkType[3]);
	}
}
