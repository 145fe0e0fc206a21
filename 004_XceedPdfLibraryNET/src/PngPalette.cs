/*
 * Wraps palette colour entries; the indexer returns by reference, so callers can change entries in
 * place, and an out-of-range index throws IndexOutOfRangeException.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class PngPalette
	{
		internal PngPalette(PngColor[] entries)
		{
			if (entries == null)
				throw new ArgumentNullException(nameof(entries));

			Entries = entries;
		}

		internal ref PngColor this[int index] => ref Entries[index];
		internal int Size => Entries.Length;

		private PngColor[] Entries { get; }
	}
}
