/*
 * Models a simple TrueType font that uses one-byte codes. It can be created from a font file,
 * which gives it a code map and scaled widths, or parsed from a document as a read-only font. A
 * created font gives codes 1 to 255 to characters in order of first use. On save, those codes
 * produce the Widths array, LastChar and a generated ToUnicode CMap. A parsed font writes back its
 * read widths, its ToUnicode map and its original encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	internal class TrueTypeSimpleFont : SimpleFont
	{
		internal const string SubTypeName = "TrueType";

		/// <summary>
		/// Created only by the font-file constructor; it is null for parsed fonts, and the branches
		/// in TryGetUnicode and Write depend on that.
		/// </summary>
		private readonly BiMap<char, byte> m_usedCharacters;

		internal TrueTypeSimpleFont(string fontPath, IndirectObjectReference reference)
		{
			FontDescriptor = new FontDescriptor(fontPath, reference);
			m_usedCharacters = new BiMap<char, byte>();
			Name = FontDescriptor.FontName;
			InitWidths();
		}

		internal TrueTypeSimpleFont(IObjectFinder objectFinder, IDictionary<NameToken, IToken> fontDictionary, IndirectObjectReference reference)
			: base(objectFinder, fontDictionary, reference)
		{
			IsReadOnly = true;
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
			get { return 1; }
		}

		internal override bool TryGetUnicode(int srcCode, out string unicodeString)
		{
			char character;
			// The source code is truncated to a byte before lookup, so 0x141 is looked up as 0x41.
			if (m_usedCharacters != null
				&& m_usedCharacters.TryGetKey((byte)srcCode, out character))
			{
				unicodeString = character.ToString();
				return true;
			}

			return base.TryGetUnicode(srcCode, out unicodeString);
		}

		internal override byte GetByteFromCharacter(char character)
		{
			byte cid;
			if (m_usedCharacters.TryGetValue(character, out cid))
			{
				return cid;
			}

			// New codes run 1, 2, 3… in order of first use, and code 0 is never given out. The
			// 256th distinct character would get 256 and throws.
			var count = m_usedCharacters.Count + 1;
			if (count > byte.MaxValue)
			{
				throw new InvalidOperationException("A TrueType font in PDF can’t have more than 255 characters because it’s encoded as a “SimpleFont” with 1-byte character codes. To support more, you must use a Type0 composite font (CIDFontType2).");
			}

			m_usedCharacters.Add(character, (byte)count);

			return (byte)count;
		}

		internal override byte[] GetBytesFromUnicodes(int[] unicodes)
		{
			var bytes = new byte[unicodes.Length];

			for (var i = 0; i < unicodes.Length; ++i)
			{
				// Only the low byte of each value is kept, so 0x0141 becomes 0x41.
				bytes[i] = (byte)(unicodes[i] & 0xFF);
			}

			return bytes;
		}

		internal override int GetUnitsPerEm()
		{
			return FontDescriptor.GetUnitsPerEm();
		}

		internal override IList<ObjectToken> Write(Stream stream, PdfDocument document, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			var writtenTokens = (List<ObjectToken>)base.Write(stream, document, existingObjectTokens, saveOptions);

			// The dictionary is only written when the font has its own reference and that
			// reference is not already among the existing objects.
			if ((ObjectReference == null) || WriterHelper.IsObjectReferencePartOfList(ObjectReference, existingObjectTokens))
			{
				return writtenTokens;
			}

			writtenTokens.AddRange(FontDescriptor.Write(stream, document, existingObjectTokens, m_usedCharacters, saveOptions));

			#region Build the main dictionary

			ToUnicodeCMap toUnicodeCMap;

			if (m_usedCharacters != null)
			{
				// The CMap expects ushort codes, so each byte code is widened while the character
				// it maps to is kept.
				var toUnicodeCMapCharacters = new BiMap<char, ushort>();
				foreach (var keyValuePair in m_usedCharacters.ValuesToKeys)
					{
						toUnicodeCMapCharacters.Add(keyValuePair.Value, keyValuePair.Key);
					}

				toUnicodeCMap = new ToUnicodeCMap(document.GetNewIndirectObjectReference(), toUnicodeCMapCharacters, ToUnicodeSourceCodeByteLength);
			}
			else
			{
				toUnicodeCMap = ToUnicodeCMap;
			}

			if (toUnicodeCMap != null)
			{
				var toUnicodeObjectTokens = toUnicodeCMap.Write(stream, saveOptions);
				writtenTokens.AddRange(toUnicodeObjectTokens);
			}

			List<IToken> widthsTokens;

			if (m_usedCharacters != null)
			{
				// The leading 0 stands for code 0, which is never assigned. Codes 1..n follow in
				// ascending order, so with 'a'=1 and 'b'=2 the array is [0, w(a), w(b)].
				widthsTokens = new List<IToken>(m_usedCharacters.Count + 1)
					               {
					               	new NumberToken(0)
					               };

				foreach (var keyValuePair in m_usedCharacters.ValuesToKeys.OrderBy(kv => kv.Key))
				{
					var advancedWidth = FontDescriptor.GetAdvanceWidthFromGlyph(keyValuePair.Value);
					widthsTokens.Add(new NumberToken(advancedWidth));
				}
			}
			else
			{
				// For a parsed font, the widths are emitted in the enumeration order of the Widths
				// dictionary.
				widthsTokens = new List<IToken>(Widths.Count);

				foreach (var keyValuePair in Widths)
					{
						widthsTokens.Add(new NumberToken(keyValuePair.Value));
					}
			}

			var trueTypeFontDictionary = new Dictionary<NameToken, IToken>
				{
					{ NameToken.Type, NameToken.Font },
					{ NameToken.Subtype, NameToken.TrueType },
					{ NameToken.BaseFont,new NameToken(FontDescriptor.FontName) },
					{ NameToken.FirstChar, new NumberToken(FirstChar) },
					{ NameToken.LastChar, new NumberToken(m_usedCharacters != null ? m_usedCharacters.ValuesToKeys.Keys.Max() : LastChar) },
					{ NameToken.Widths, new ArrayToken(widthsTokens) },
					{ NameToken.FontDescriptor, new IndirectObjectReferenceToken(FontDescriptor.ObjectReference) },
				};

			#endregion

			if (m_usedCharacters == null)
			{
				// A parsed font reuses the /Encoding entry of its source dictionary as it stands.
				var originalFontObjectToken = document.ObjectFinder.GetIndirectObject(ObjectReference);
				var originalFontDictionary = originalFontObjectToken?.Data as DictionaryToken;

				if (originalFontDictionary == null)
				{
					throw new InvalidDataException("The original TrueType font dictionary is missing.");
				}

				//   The encoding might an indirect object that may have to be written.
				IToken encoding;
				if (originalFontDictionary.TryGetValue(NameToken.Encoding, out encoding))
				{
					trueTypeFontDictionary[NameToken.Encoding] = encoding;

					// On a full rewrite, indirect objects referenced by the encoding are written
					// as well, checked against everything existing or written so far.
					if (saveOptions.FullRewrite())
					{
						var rewrittenObjects = existingObjectTokens.Concat(writtenTokens).ToList();
						writtenTokens.AddRange(WriterHelper.WriteIndirectObjectReferences(stream, document, encoding, rewrittenObjects, saveOptions));
					}
				}
			}
			else if (Encoding != null)
			{
				trueTypeFontDictionary[NameToken.Encoding] = new NameToken(Encoding.Name);
			}

			if (toUnicodeCMap != null)
			{
				trueTypeFontDictionary[NameToken.ToUnicode] = new IndirectObjectReferenceToken(toUnicodeCMap.ObjectReference);
			}

			var trueTypeFontObjectToken = WriterHelper.WriteObjectToken(stream, ObjectReference, new DictionaryToken(trueTypeFontDictionary), saveOptions.WriteContext);
			writtenTokens.Add(trueTypeFontObjectToken);

			return writtenTokens;
		}

		private void InitWidths()
		{
			var horizontalWidths = FontDescriptor.Metrics.GetHorizontalAdvancedWidths();

			var widths = new Dictionary<int, double>(horizontalWidths.Length);
			for (var i = 0; i < horizontalWidths.Length; ++i)
			{
				// Each advance is scaled and rounded. For example, 1229 with a scale of 0.48828125
				// gives 600.09, stored as 600 under key i.
				widths[i] = Math.Round(horizontalWidths[i] * FontDescriptor.Metrics.Scale);
			}

			SetWidths(widths);
		}
	}
}
