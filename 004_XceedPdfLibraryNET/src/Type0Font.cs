/*
 * Models a composite font whose two-byte codes are resolved through one descendant CID font
 * (CIDFontType0 or CIDFontType2). A font can be created from a font file for writing, or parsed
 * from an existing font dictionary, in which case it is marked read-only. A created font assigns
 * code numbers to characters the first time they are encoded and keeps them in a two-way map. Text
 * decoding, width lookup and saving all read that map. On save the map drives the font descriptor,
 * the generated ToUnicode CMap and the descendant font.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
	internal class Type0Font : Font
	{
		private const string SubTypeName = "Type0";
		/// <summary>
		/// Descendant font that holds the widths, glyph mapping and descriptor data; code lookups
		/// and writing are delegated to it.
		/// </summary>
		private CIDFont m_cIdFont;

		/// <summary>
		/// Character-to-code map filled by GetCidFromCharacter. Only the font-file constructor
		/// creates it, so it stays null for fonts read from a document, and the null checks below
		/// tell the two kinds apart.
		/// </summary>
		private readonly BiMap<char, ushort> m_usedCharacters;

		private readonly IToken m_encoding;

		internal Type0Font(string fontPath, IndirectObjectReference reference)
		{
			FontDescriptor = new FontDescriptor(fontPath, reference);
			m_usedCharacters = new BiMap<char, ushort>();
			m_cIdFont = new CIDFontType2(FontDescriptor);
			Name = FontDescriptor.FontName;
		}

		internal Type0Font(IObjectFinder objectFinder, IDictionary<NameToken, IToken> fontDictionary, IndirectObjectReference reference)
			: base(objectFinder, fontDictionary, reference)
		{
			// The descendant dictionary, not the Type0 dictionary, supplies the /Type, /Subtype
			// and descriptor checked and read below.
			IDictionary<NameToken, IToken> descendantFontDictionaries = GetDescendantFonts(fontDictionary, objectFinder);

			IToken descendantFontType;
			if (!descendantFontDictionaries.TryGetValue(NameToken.Type, out descendantFontType) || !NameToken.Font.Equals(descendantFontType as NameToken))
			{
				throw new InvalidDataException("DescendantFonts type must be Font.");
			}

			IToken descendantFontSubType;
			var descendantFontSubTypeText = descendantFontDictionaries.TryGetValue(NameToken.Subtype, out descendantFontSubType) ? descendantFontSubType as NameToken : null;
			if (descendantFontSubTypeText == null)
			{
				throw new InvalidDataException("DescendantFonts subType must be defined.");
			}

			FontDescriptor = GetFontDescriptor(descendantFontDictionaries, objectFinder);
			switch (descendantFontSubTypeText.Data)
			{
				case "CIDFontType0":
					m_cIdFont = new CIDFontType0(objectFinder, descendantFontDictionaries, FontDescriptor);
					break;
				case "CIDFontType2":
					m_cIdFont = new CIDFontType2(objectFinder, descendantFontDictionaries, FontDescriptor);
					break;
				default:
					throw new InvalidDataException("DescendantFonts subType must be CidFontType0 or CidFontType2.");
			}

			// Parsed fonts keep their original codes and are not given new characters.
			fontDictionary.TryGetValue(NameToken.Encoding, out m_encoding);
			IsReadOnly = true;
		}

		internal IToken CIDToGIDMap
		{
			get { return m_cIdFont.CIDToGIDMap; }
		}

		internal override string SubType
		{
			get { return SubTypeName; }
		}

		internal override bool CanWriteGeneratedToUnicodeCMap
		{
			get
			{
				return true;
			}
		}

		internal override int ToUnicodeSourceCodeByteLength
		{
			get { return 2; }
		}

		internal bool CanWriteIdentityHCMap
		{
			// True only for fonts built from a font file, the only ones whose codes this class
			// assigns itself.
			get { return m_usedCharacters != null; }
		}

		internal override int GetCharacterFromBytes(byte[] bytes, int position, out int length)
		{
			if (bytes == null)
			{
				throw new ArgumentNullException("bytes");
			}

			// Two bytes must remain from position onward. For example, with 3 bytes, position 1 is
			// accepted and position 2 throws.
			if (position < 0
				|| position + 1 >= bytes.Length)
			{
				throw new InvalidDataException("A Type0 font character code must contain 2 bytes.");
			}

			length = 2;

			// Big-endian code: bytes 0x01 0x2C give 0x012C = 300.
			return (bytes[position] << 8) | bytes[position + 1];
		}

		internal override byte[] GetBytesFromUnicodes(int[] unicodes)
		{
			// Only the low 16 bits of each value are kept, high byte first, so 0x4E2D becomes 4E
			// 2D.
			var bytes = new byte[unicodes.Length * 2];

			for (var i = 0; i < unicodes.Length; ++i)
			{
				bytes[i * 2] = (byte)((unicodes[i] >> 8) & 0xFF);
				bytes[i * 2 + 1] = (byte)(unicodes[i] & 0xFF);
			}

			return bytes;
		}

		internal override double GetCharacterWidth(int characterCode)
		{
			// If the characterCode is not included in this font, it is a cid value, so try to directly find the cid value.
			double characterWidth;
			// Unless this font assigned it, the code is first tried as a key of the descendant
			// widths, so a code that is itself a CID is answered directly.
			if ((m_usedCharacters == null || !m_usedCharacters.ValuesToKeys.ContainsKey((ushort)characterCode))
				&& m_cIdFont.Widths.TryGetValue(characterCode, out characterWidth))
			{
				return m_cIdFont.GetWidthFromCode(characterCode);
			}

			// Otherwise (or if the cid value was not found), try to find the corresponding raw code value to find the character's width.
			char character;
			if (m_usedCharacters != null
				&& m_usedCharacters.ValuesToKeys.TryGetValue((ushort)characterCode, out character))
			{
				// A code assigned by GetCidFromCharacter is replaced by its character. For
				// example, if 'A' got code 1 and 1 has no width entry, the width is looked up for
				// 65.
				characterCode = character;
			}

			return m_cIdFont.GetWidthFromCode(characterCode);
		}

		internal override IList<ObjectToken> Write(Stream stream, PdfDocument document, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions)
		{
			var writtenTokens = (List<ObjectToken>)base.Write(stream, document, existingObjectTokens, saveOptions);

			// An object already in the existing list is not written again; only the base output is
			// returned.
			if ((ObjectReference != null) && WriterHelper.IsObjectReferencePartOfList(ObjectReference, existingObjectTokens))
			{
				return writtenTokens;
			}

			writtenTokens.AddRange(FontDescriptor.Write(stream, document, existingObjectTokens, m_usedCharacters, saveOptions));

			// A created font gets a fresh CMap built from its assigned codes, with 2-byte source
			// codes; a parsed font reuses the CMap it was read with.
			var toUnicodeCMap = (m_usedCharacters != null)
				? new ToUnicodeCMap(document.GetNewIndirectObjectReference(), m_usedCharacters, 2)
				: ToUnicodeCMap;

			var toUnicodeObjectTokens = toUnicodeCMap.Write(stream, saveOptions);
			writtenTokens.AddRange(toUnicodeObjectTokens);

			// The descendant font must be written last before the next line, because the
			// DescendantFonts entry points to the last token in writtenTokens. Adding anything in
			// between would make it point to the wrong object.
			writtenTokens.AddRange(m_cIdFont.Write(stream, document, m_usedCharacters, saveOptions));

			//   One element array.
			var descendtFontsTokens = new List<IToken>()
				{
					new IndirectObjectReferenceToken(writtenTokens.Last().IndirectObjectReference)
				};

			#region Build the main dictionary

			// For a created font, Identity-H makes each two-byte code equal its CID, which matches
			// the codes GetBytesFromString emits; a parsed font keeps its original encoding.
			var type0FontDictionary = new Dictionary<NameToken, IToken>
				{
					{ NameToken.Type, NameToken.Font },
					{ NameToken.Subtype, NameToken.Type0 },
					{ NameToken.BaseFont, new NameToken(Name) },
					{ NameToken.Encoding, m_encoding ?? new NameToken("Identity-H") },
					{ NameToken.DescendantFonts, new ArrayToken(descendtFontsTokens) },
					{ NameToken.ToUnicode, new IndirectObjectReferenceToken(toUnicodeCMap.ObjectReference)},
				};

			#endregion

			var type0FontObjectToken = WriterHelper.WriteObjectToken(stream, ObjectReference, new DictionaryToken(type0FontDictionary), saveOptions.WriteContext);

			writtenTokens.Add(type0FontObjectToken);

			return writtenTokens;
		}

		internal ushort GetCidFromCharacter(char character)
		{
			ushort cid;
			// Codes are given out in order of first use, starting at 1. Encoding "Hi" gives H=1
			// and i=2, and a later 'H' returns 1 again.
			if (m_usedCharacters.TryGetValue(character, out cid))
			{
				return cid;
			}

			cid = (ushort)(m_usedCharacters.Count + 1);
			m_usedCharacters.Add(character, cid);

			// Called for each new character; its return value is not used.
			m_cIdFont.GetWidthFromCode(character);

			return cid;
		}

		internal override byte[] GetBytesFromString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new byte[] { };
			}

			// Each character takes two bytes, so "Hi" in a new font becomes 00 01 00 02.
			var bytes = new byte[text.Length * 2];

			for (var i = 0; i < text.Length; ++i)
			{
				var cidAs2Bytes = EncodeCidAs2Bytes(GetCidFromCharacter(text[i]));

				bytes[i * 2] = cidAs2Bytes[0];
				bytes[i * 2 + 1] = cidAs2Bytes[1];
			}

			return bytes;
		}

		internal override bool TryGetUnicode(int srcCode, out string unicodeString)
		{
			char character;
			// Codes assigned by this font are resolved through the map first; otherwise the base
			// lookup is used.
			if (m_usedCharacters != null
				&& m_usedCharacters.TryGetKey((ushort)srcCode, out character))
			{
				unicodeString = character.ToString();
				return true;
			}

			return base.TryGetUnicode(srcCode, out unicodeString);
		}

		internal bool TryGetGlyphIdFromCid(int cid, out int glyphId)
		{
			return m_cIdFont.TryGetGlyphIdFromCid(cid, out glyphId);
		}

		private const int MaxHexadecimalLength = 8;
		private static byte[] EncodeCidAs2Bytes(ushort cid)
		{
			return new[]
			       	{
			       		(byte) ((cid >> 8) & 0xFF),
			       		(byte) (cid & 0xFF)
			       	};
		}

		/// <summary>
		/// Accepts DescendantFonts as an inline array or as an indirect reference. The reference
		/// may resolve to a dictionary or to an array; any other form throws.
		/// </summary>
		private IDictionary<NameToken, IToken> GetDescendantFonts(IDictionary<NameToken, IToken> fontDictionary, IObjectFinder objectFinder)
		{
			if (fontDictionary == null)
			{
				throw new ArgumentNullException("fontDictionary");
			}

			if (objectFinder == null)
			{
				throw new ArgumentNullException("objectFinder");
			}

			IToken descendantFonts;
			if (!fontDictionary.TryGetValue(NameToken.DescendantFonts, out descendantFonts))
			{
				throw new InvalidDataException("DescendantFonts not found for TypeFont0.");
			}

			var indirectObjectReferenceDescendantFonts = descendantFonts as IndirectObjectReferenceToken;
			if (indirectObjectReferenceDescendantFonts != null)
			{
				var actualDescendantFontsToken = objectFinder.GetIndirectObject(indirectObjectReferenceDescendantFonts.Data);

				var fontAsDictionaryToken = actualDescendantFontsToken.Data as DictionaryToken;
				if (fontAsDictionaryToken != null)
				{
					return fontAsDictionaryToken.Data;
				}

				var fontAsArrayToken = actualDescendantFontsToken.Data as ArrayToken;
				if (fontAsArrayToken != null)
				{
					return GetDescendantFontsForArrayToken(fontAsArrayToken, objectFinder);
				}
			}
			else
			{
				var descendantFontsAsArrayToken = descendantFonts as ArrayToken;
				if (descendantFontsAsArrayToken != null)
				{
					return GetDescendantFontsForArrayToken(descendantFontsAsArrayToken, objectFinder);
				}
			}

			throw new InvalidDataException("DescendantFonts must be a one element array token or an indirectReference object.");
		}

		private IDictionary<NameToken, IToken> GetDescendantFontsForArrayToken(ArrayToken descendantFontsArrayToken, IObjectFinder objectFinder)
		{
			if (descendantFontsArrayToken == null)
			{
				throw new ArgumentNullException("descendantFontsArrayToken");
			}

			if (objectFinder == null)
			{
				throw new ArgumentNullException("objectFinder");
			}

			// The array must hold exactly one element, either an indirect reference to a
			// dictionary or an inline dictionary.
			if (descendantFontsArrayToken.Data.Count == 1)
			{
				var descendantFontsIndirectObjectReferenceToken = descendantFontsArrayToken.Data[0] as IndirectObjectReferenceToken;
				if (descendantFontsIndirectObjectReferenceToken != null)
				{
					var resolvedToken = objectFinder.GetIndirectObject(descendantFontsIndirectObjectReferenceToken.Data);

					var descendantFont = resolvedToken.Data as DictionaryToken;
					if (descendantFont == null)
					{
						throw new InvalidDataException("DescendantFonts font object data must be a DictionaryToken.");
					}
					else
					{
						return descendantFont.Data;
					}
				}

				var font = descendantFontsArrayToken.Data[0] as DictionaryToken;
				if (font != null)
				{
					return font.Data;
				}

				throw new InvalidDataException("Unsupported DescendantFonts type.");
			}
			else
			{
				throw new InvalidDataException("DescendantFonts ArrayToken must contain only 1 item.");
			}
		}
	}
}
