/*
 * Carries the encryption and tagging state used while a document is written, and applies
 * encryption to each written object's token.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class PdfWriteContext
	{
		internal PdfWriteContext(Encryption encryption, IndirectObjectReference encryptionDictionaryObjectReference, PdfATaggedPdfWriter taggedPdfWriter)
		{
			Encryption = encryption;
			EncryptionDictionaryObjectReference = encryptionDictionaryObjectReference;
			TaggedPdfWriter = taggedPdfWriter;
		}

		internal Encryption Encryption { get; }
		internal IndirectObjectReference EncryptionDictionaryObjectReference { get; }
		internal PdfATaggedPdfWriter TaggedPdfWriter { get; }

		internal IToken Encrypt(IToken token, IndirectObjectReference indirectObjectReference)
		{
			if (token == null)
				throw new ArgumentNullException("token");

			if (indirectObjectReference == null)
				throw new ArgumentNullException("indirectObjectReference");

			// Tokens pass through unchanged when the document has no encryption, and also for the
			// encryption dictionary itself, whose strings the PDF format keeps unencrypted.
			if (Encryption == null || (EncryptionDictionaryObjectReference != null && EncryptionDictionaryObjectReference.Equals(indirectObjectReference)))
				return token;

			return Encryption.Encrypt(token, indirectObjectReference);
		}
	}
}
