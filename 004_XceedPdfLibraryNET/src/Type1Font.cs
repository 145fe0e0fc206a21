/*
 * Wraps a Type1 font read from a document. It is always read-only because its only constructor
 * sets IsReadOnly, so it cannot encode new text. Saving copies the original font dictionary,
 * points /ToUnicode at the font's CMap when there is one, and writes the result under the same
 * reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
	internal class Type1Font : SimpleFont
	{
		private const string SubTypeName = "Type1";

		internal Type1Font(IObjectFinder objectFinder, IDictionary<NameToken, IToken> fontDictionary, IndirectObjectReference reference)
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

		internal override byte[] GetBytesFromUnicodes(int[] unicodes)
		{
			// Empty input still passes to the base; any non-empty input throws for a read-only
			// font.
			if (IsReadOnly && unicodes.Length > 0)
			{
				throw new NotSupportedException("Font " + Name + " is a Type1 font. This type of font is currently not supported.");
			}

			return base.GetBytesFromUnicodes(unicodes);
		}

		internal override IList<ObjectToken> Write(Stream stream, PdfDocument document, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document");
			}

			if (existingObjectTokens == null)
			{
				throw new ArgumentNullException("existingObjectTokens");
			}

			if (saveOptions == null)
			{
				throw new ArgumentNullException("saveOptions");
			}

			var writtenTokens = (List<ObjectToken>)base.Write(stream, document, existingObjectTokens, saveOptions);

			if ((ObjectReference == null) || WriterHelper.IsObjectReferencePartOfList(ObjectReference, existingObjectTokens))
			{
				return writtenTokens;
			}

			var originalFontObjectToken = document.ObjectFinder.GetIndirectObject(ObjectReference);
			if (originalFontObjectToken == null)
			{
				throw new InvalidDataException("Can't find font object " + ObjectReference);
			}

			var originalFontDictionary = originalFontObjectToken.Data as DictionaryToken;
			if (originalFontDictionary == null)
			{
				throw new InvalidDataException("Type1 font object data must be a dictionary.");
			}

			// Working on a copy means replacing /ToUnicode does not change the dictionary held by
			// the object finder.
			var clonedFontDictionary = new Dictionary<NameToken, IToken>(originalFontDictionary.Data);

			if (ToUnicodeCMap != null)
			{
				writtenTokens.AddRange(ToUnicodeCMap.Write(stream, saveOptions));

				clonedFontDictionary[NameToken.ToUnicode] = new IndirectObjectReferenceToken(ToUnicodeCMap.ObjectReference);
			}

			var writtenFontDictionary = WriterHelper.CleanTokenForSave(document, new DictionaryToken(clonedFontDictionary), saveOptions);

			// On a full rewrite, objects referenced from the cleaned dictionary are written before
			// it, checked against what is existing or already written.
			if (saveOptions.FullRewrite())
			{
				var rewrittenObjects = existingObjectTokens.Concat(writtenTokens).ToList();
				writtenTokens.AddRange(WriterHelper.WriteIndirectObjectReferences(stream, document, writtenFontDictionary, rewrittenObjects, saveOptions));
			}

			writtenTokens.Add(WriterHelper.WriteObjectToken(stream, ObjectReference, writtenFontDictionary, saveOptions.WriteContext));

			return writtenTokens;
		}
	}
}
