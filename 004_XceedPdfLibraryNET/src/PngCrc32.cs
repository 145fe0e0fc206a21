/*
 * Computes a CRC-32 incrementally: a 256-entry table is built once from the reflected polynomial,
 * Start seeds the register with all ones, each Add folds bytes in and returns a new value, and
 * Calculate applies the final XOR. The struct is immutable, so the result of every Add must be
 * kept.
 */
using System.Collections;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	// See https://www.w3.org/TR/PNG-CRCAppendix.html
	internal readonly struct PngCrc32
	{
		/// <summary>
		/// (reversed binary encoded polynomial 0x04C11DB7)
		/// </summary>
		private const uint Polynomial = 0xEDB88320;

		private static readonly uint[] CrcLookup;

		static PngCrc32() 
		{
			uint[] crcLookup = new uint[256];

			for (uint n = 0; n < 256; n++) 
			{
				uint c = n;
				for (int k = 0; k < 8; k++) 
				{
					if ((c & 1) != 0)
						c = Polynomial ^ (c >> 1);
					else
						c = c >> 1;
				}
				crcLookup[n] = c;
			}

			CrcLookup = crcLookup;
		}

		/// <summary>
		/// Null in a default-constructed value; Value then substitutes the start value, so
		/// default(PngCrc32) behaves like Start.
		/// </summary>
		private readonly uint? m_crc32;

		private PngCrc32(uint crc32)
		{
			m_crc32 = crc32;
		}

		internal static PngCrc32 Start => new PngCrc32(0xFFFFFFFF);

		internal uint Calculate() => Value ^ 0xFFFFFFFF;

		internal PngCrc32 Add(IList<byte> data)
		{
			uint c = Value;
			for (int i = 0; i < data.Count; i++) 
			{
				// The low byte of the register XOR the input byte selects the table entry, which
				// is combined with the register shifted right by eight.
				var index = (c ^ data[i]) & 0xff;
				c = CrcLookup[index] ^ (c >> 8);
			}
			return new PngCrc32(c);
		}

		private uint Value => m_crc32 ?? 0xFFFFFFFF;
	}
}
