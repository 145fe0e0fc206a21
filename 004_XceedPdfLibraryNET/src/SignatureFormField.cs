/*
 * Handles a PDF signature form field in three ways: it reads a signed field's signature
 * dictionary, checks that signature against the bytes the document was loaded from, and writes the
 * field with a signature dictionary and a visible appearance when saving. Initialize parses /V
 * into SignatureInfo, /ByteRange into m_byteRange, and /Contents with its file offsets into
 * m_contents. ValidateSignature relies on that state and on the document scanner's input bytes.
 * Validation runs in stages: byte-range format, CMS decoding, the cryptographic check, digest
 * comparison, and finally a check of whether objects appended afterwards touched only form-field
 * material. When the document has a pending signature request naming this field, Write emits a
 * signature dictionary with reserved ByteRange and Contents slots, records where it starts in the
 * stream, and builds the appearance from the request options. UpdateByteRange, UpdateContents and
 * UpdateSignatureInfo let other code store the final values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace Xceed.PdfLibrary.NET
{
	/// <summary>
	/// The field is written with /FT Sig. Flags are read through the button flag enum and written
	/// through the text box flag enum, and each direction carries only ReadOnly and Required.
	/// </summary>
	public class SignatureFormField : FormField
	{
		/// <summary>
		/// Fraction of the padded field width given to the image column when the image is placed
		/// Left or Right; for example, a 190-wide available area gives a 66.5-wide column.
		/// </summary>
		private const double DefaultImageAreaRatio = 0.35;
		/// <summary>
		/// Holds [seg1Start, seg1Length, seg2Start, seg2Length] from /ByteRange. It stays null
		/// unless the array has exactly four whole numbers between 0 and int.MaxValue.
		/// </summary>
		private int[] m_byteRange;
		/// <summary>
		/// Raw bytes of the /Contents hex string: a DER-encoded CMS structure, possibly followed by
		/// zero bytes that fill the reserved space.
		/// </summary>
		private byte[] m_contents;
		/// <summary>
		/// File offset where the /Contents token starts, or -1 if never set. ValidateSignature
		/// requires it to equal seg1Length, so the first segment ends exactly where the hex string
		/// begins.
		/// </summary>
		private int m_contentsStart = -1;
		/// <summary>
		/// File offset where the /Contents token ends, or -1 if never set. ValidateSignature
		/// requires seg2Start to equal it.
		/// </summary>
		private int m_contentsEnd = -1;

		public bool IsSigned
		{
			get
			{
				// Becomes true as soon as a /V dictionary is loaded or UpdateSignatureInfo runs,
				// even if the byte range or contents were never parsed.
				return SignatureInfo != null;
			}
		}

		public SignatureInfo SignatureInfo { get; private set; }

		/// <summary>
		/// Stream offset at which Write began the signature dictionary object. It is set only when
		/// this field is the target of the pending signature request.
		/// </summary>
		internal long SignatureObjectStartPosition { get; private set; }
		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public SignatureFormField(Rectangle bounds)
			: base(bounds)
		{
		}

		/// <summary>
		/// Used when loading an existing field from a page; Initialize then fills in the signature
		/// state.
		/// </summary>
		internal SignatureFormField(Page parentPage)
			: base(parentPage)
		{
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Checks the integrity (cryptographic validity, document integrity) of the signature.
		/// </summary>
		/// <returns>The signature validation result.</returns>
		public SignatureValidationResult ValidateSignature()
		{
			SignatureValidationResult result = new SignatureValidationResult(this);

			// An unsigned field returns Unsigned before any byte work. Each later check returns on
			// its first failure, so Status reports the earliest stage that failed.
			if (!IsSigned)
			{
				result.Status = SignatureValidationStatus.Unsigned;
				return result;
			}

			if (m_byteRange == null || m_byteRange.Length != 4 || m_contents == null)
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			// The signed bytes come from the scanner's InputBytes, the bytes the document was
			// loaded from, not from unsaved in-memory edits.
			DocumentScanner documentScanner = GetParentPage().Document.GetDocumentScanner();
			if (documentScanner == null || documentScanner.InputBytes == null)
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			byte[] docBytes = documentScanner.InputBytes;
			int seg1Start = m_byteRange[0];
			int seg1Length = m_byteRange[1];
			int seg2Start = m_byteRange[2];
			int seg2Length = m_byteRange[3];

			// The ByteRange is made up of 2 segments of bytes, with segment 1 (the [A,B) range) before segment 2 (the [C,D) range)
			// A must be 0, B (segment 1 length) must be greater than 0, C > B (segment 2 starts after segment 1) and D (segment 2 length) must also be greater than 0
			// The signature contents must lie exactly between the two segments, and both segments must fit inside the document
			// The following lines enforce these assumptions with the aim to make sure that the parsed [/ByteRange] is consistent
			// Reference http://www.adobe.com/content/dam/acom/en/devnet/acrobat/pdfs/PPKAppearances.pdf page 4, also http://www.adobe.com/devnet-docs/acrobatetk/tools/Appsec/changepage.html
			long entireByteRangeLength = (long)seg2Start + (long)seg2Length;
			// Trace: a 10000-byte file with ByteRange [0 1000 5098 4902] and a contents token from
			// 1000 to 5098. seg1Start is 0, seg1Length 1000 is positive, seg2Start 5098 is greater
			// than 1000, seg2Length is positive, both offsets match, and 5098 + 4902 = 10000 fits
			// in the file, so the check passes. The sum is computed in long so that two large ints
			// cannot wrap to a small value.
			if (seg1Start != 0 || seg1Length <= 0 || seg2Start <= seg1Length || seg2Length <= 0 || seg1Length != m_contentsStart || seg2Start != m_contentsEnd || entireByteRangeLength > docBytes.Length)
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			// The segments are kept as separate buffers because they are hashed one after the
			// other below, and they are also concatenated for the CMS content.
			byte[] seg1Buffer = new byte[seg1Length];
			Buffer.BlockCopy(docBytes, seg1Start, seg1Buffer, 0, seg1Length);

			byte[] seg2Buffer = new byte[seg2Length];
			Buffer.BlockCopy(docBytes, seg2Start, seg2Buffer, 0, seg2Length);

			// Cuts the zero fill after the outer DER structure so that Decode receives only the
			// CMS bytes.
			byte[] cms = TrimPdfSignatureContents(m_contents);

			// The signed content is segment 1 followed directly by segment 2, which is the file
			// with the /Contents hex string removed.
			byte[] signedDataBuffer = new byte[seg1Buffer.Length + seg2Buffer.Length];
			Buffer.BlockCopy(seg1Buffer, 0, signedDataBuffer, 0, seg1Buffer.Length);
			Buffer.BlockCopy(seg2Buffer, 0, signedDataBuffer, seg1Buffer.Length, seg2Buffer.Length);

			#region CMS parsing

			SignedCms signedCms;
			try
			{
				// In detached mode the CMS blob carries no content of its own, so the concatenated
				// ranges are supplied as the signed content. Any decode exception is reported as
				// InvalidFormat instead of being thrown.
				signedCms = new SignedCms(new ContentInfo(signedDataBuffer), detached: true);
				signedCms.Decode(cms);
			}
			catch (Exception)
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			if (signedCms.SignerInfos.Count == 0)
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			// A PDF should contain only 1 signer
			SignerInfo signerInfo = signedCms.SignerInfos[0];
			// Only the first signer is examined; any further SignerInfos are ignored.
			result.SignerCertificate = signerInfo.Certificate;

			#endregion

			#region CMS checks

			try
			{
				// With verifySignatureOnly set to true, the signature value is checked against the
				// signer certificate and the detached content, but the certificate chain is not
				// validated. Trust is evaluated separately by IsCertificateTrusted.
				signedCms.CheckSignature(verifySignatureOnly: true);
				result.IsCryptographicallyValid = true;
			}
			catch
			{
				result.IsCryptographicallyValid = false;
				result.Status = SignatureValidationStatus.InvalidSignature;
				return result;
			}

			#endregion

			#region CMS attributes parsing and basic integrity check

			// The signer's digest algorithm OID decides which hash is recomputed. Without it the
			// digest cannot be reproduced, so the result is InvalidFormat.
			string digestAlgorithmOID = signerInfo.DigestAlgorithm?.Value;
			if (String.IsNullOrEmpty(digestAlgorithmOID))
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			// Hash the bytes in the byte ranges then compare that digest against the CMS_messageDigest
			byte[] docDigest;
			// Hashing segment 1 and then segment 2 yields the same digest as hashing the
			// concatenated buffer.
			using (HashAlgorithm alg = PfxSigningCredential.CreateHashFromOid(digestAlgorithmOID))
			{
				alg.TransformBlock(seg1Buffer, 0, seg1Buffer.Length, null, 0);
				alg.TransformFinalBlock(seg2Buffer, 0, seg2Buffer.Length);
				docDigest = alg.Hash;
			}

			byte[] cmsDigest;
			try
			{
				// GetMessageDigestFromSignedAttributes throws when the attribute is missing or is
				// not an OCTET STRING; both cases are reported as InvalidFormat.
				cmsDigest = GetMessageDigestFromSignedAttributes(signerInfo);
			}
			catch
			{
				result.Status = SignatureValidationStatus.InvalidFormat;
				return result;
			}

			// The signed messageDigest attribute must equal the digest recomputed over the byte
			// ranges. A mismatch means the bytes in those ranges differ from what the signer
			// hashed.
			result.ByteRangeDigestMatchesCms = AreEquals(cmsDigest, docDigest);
			if (!result.ByteRangeDigestMatchesCms)
			{
				result.Status = SignatureValidationStatus.InvalidDigest;
				return result;
			}

			#endregion

			#region Document modification checks

			// If segment 2 ends at the last byte of the file, nothing was appended after signing.
			// Otherwise the appended objects are inspected below.
			bool isSignatureOfWholeDocument = (entireByteRangeLength == docBytes.Length);

			// Trust is evaluated for every signature that reaches this point. An untrusted
			// certificate can yield only Untrusted, never a Valid or Certified status.
			result.CertificateTrusted = IsCertificateTrusted(result.SignerCertificate);

			// Certified signatures are judged by DocumentPermissions, while other signatures are
			// judged by their field lock settings.
			if (SignatureInfo.IsCertified)
			{
				// CERTIFIED MODIFICATION REPORTS
				if (isSignatureOfWholeDocument)
				{
					result.Status = (result.CertificateTrusted) ? SignatureValidationStatus.CertifiedNoChanges : SignatureValidationStatus.Untrusted;
				}
				else
				{
					// The NoChange permission rejects any appended data outright. Every other
					// permission level accepts appended objects that touch only form fields, with
					// no lock list applied.
					switch (result.Field.SignatureInfo.DocumentPermissions)
					{
						case DocumentSignaturePermissions.NoChange:
						{
							result.Status = SignatureValidationStatus.InvalidDocumentModified;
							break;
						}
						default:
						{
							if (IsOnlyFormFieldsChanges())
							{
								result.Status = (result.CertificateTrusted) ? SignatureValidationStatus.CertifiedNoChanges : SignatureValidationStatus.Untrusted;
							}
							else
							{
								result.Status = SignatureValidationStatus.InvalidDocumentModified;
							}
							break;
						}
					}
				}
			}
			else
			{
				// UNCERTIFIED SIGNATURE REPORTS
				if (isSignatureOfWholeDocument)
				{
					result.Status = (result.CertificateTrusted) ? SignatureValidationStatus.Valid : SignatureValidationStatus.Untrusted;
				}
				else
				{
					// The signature's lock list and lock method restrict which widget changes
					// still count as form-field-only.
					if (IsOnlyFormFieldsChanges(result.Field.SignatureInfo.LockFields, result.Field.SignatureInfo.LockFieldsMethod))
						result.Status = (result.CertificateTrusted) ? SignatureValidationStatus.ValidButChanged : SignatureValidationStatus.Untrusted;
					else
						result.Status = SignatureValidationStatus.InvalidDocumentModified;
				}
			}

			#endregion

			return result;
		}

		#endregion

		#region Internal methods

		internal override void LoadFormFieldFlags(IDictionary<NameToken, IToken> dict)
		{
			// Only ReadOnly and Required are read from the generic flags; no other button flag is
			// kept.
			ButtonFormFieldFlags flags = (ButtonFormFieldFlags)FormField.GetGenericFlags(dict);

			// We don't support no toggle to off, per the PDF spec this is not allowed to be set for button form fields
			SetIsReadonly(flags.HasFlag(ButtonFormFieldFlags.ReadOnly));
			SetIsRequired(flags.HasFlag(ButtonFormFieldFlags.Required));
		}

		internal override void Initialize(IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict)
		{
			// The base field data is loaded first. The signature-specific parsing below runs only
			// when /V is present.
			base.Initialize(objectReference, dict);

			IToken valueToken;
			if (dict.TryGetValue(NameToken.V, out valueToken))
			{
				// /V may be an inline dictionary or an indirect reference. GetDictionary resolves
				// either one and throws InvalidDataException for anything else.
				IDictionary<NameToken, IToken> signDict = GetDictionary(GetParentPage().Document, valueToken);

				SignatureInfo = new SignatureInfo(signDict);

				IToken byteRangeToken;
				if (signDict.TryGetValue(NameToken.ByteRange, out byteRangeToken))
				{
					ArrayToken byteRangeArrayToken = byteRangeToken as ArrayToken;
					if (byteRangeArrayToken != null && byteRangeArrayToken.Length == 4)
					{
						// A ByteRange containing any non-number entry leaves m_byteRange
						// unchanged.
						if (byteRangeArrayToken.Data.All(x => x is NumberToken))
						{
							double[] values = byteRangeArrayToken.Data.Cast<NumberToken>().Select(token => token.Data).ToArray();
							// Reset before the range check so that a previously stored value
							// cannot survive a rejected array.
							m_byteRange = null;
							// Each value must be a whole number from 0 to int.MaxValue. For
							// example, a 1000.5 or a negative entry leaves m_byteRange null, which
							// ValidateSignature later reports as InvalidFormat.
							if (values.All(value => value >= 0 && value <= int.MaxValue && value == Math.Truncate(value)))
							{
								m_byteRange = values.Select(value => (int)value).ToArray();
							}
						}
					}
				}


				IToken contentsToken;
				if (signDict.TryGetValue(NameToken.Contents, out contentsToken))
				{
					HexadecimalToken contentsTokenHex = contentsToken as HexadecimalToken;

					if (contentsTokenHex != null)
					{
						// The token's start and end file offsets are stored with its bytes so that
						// ValidateSignature can match them against the byte range.
						UpdateContents(contentsTokenHex.DataBytes, contentsTokenHex.FileStart, contentsTokenHex.FileEnd);
					}
				}
			}
		}

		/// <summary>
		/// Mirror of LoadFormFieldFlags: only ReadOnly and Required are encoded, here through the
		/// text box flag values.
		/// </summary>
		internal override uint GetNumberFromGenericFlags()
		{
			TextBoxFormFieldFlags flags = 0;

			if (IsReadOnly)
				flags = flags | TextBoxFormFieldFlags.ReadOnly;
			if (IsRequired)
				flags = flags | TextBoxFormFieldFlags.Required;

			return (uint)flags;
		}

		/// <summary>
		/// Nothing is written when the field already exists in the file, is not dirty, and no full
		/// rewrite is requested. Otherwise it returns the objects written, in order: the signature
		/// dictionary if pending, then the appearance stream, then the field dictionary.
		/// </summary>
		internal override IList<ObjectToken> Write(Stream stream, SaveOptions saveOptions)
		{
			List<ObjectToken> objectTokens = new List<ObjectToken>();
			PdfDocument doc = GetParentPage().Document;

			bool isNewObject = GetParentPage().Document.IsNewObject(ObjectReference);
			bool isDirty = IsDirty();

			bool rewrite = isNewObject || isDirty || saveOptions.FullRewrite();

			// Permissions are enforced only for a new or changed field; a full rewrite of an
			// untouched field skips these checks.
			if (isNewObject || isDirty)
			{
				GetParentPage().Document.EnsurePermission(Permissions.ModifyAnnotations, "Add or modify form fields");
				GetParentPage().Document.EnsurePermission(Permissions.FillFormFields, "Fill form fields");
			}

			if (rewrite)
			{
				IDictionary<NameToken, IToken> dict = GetBaseFormFieldDict();
				dict[NameToken.FieldType] = NameToken.SignatureType;

				// Only the field whose Name matches the pending request receives a new signature
				// dictionary and /V here.
				if (doc.PendingSignatureRequest?.Field.Name == Name)
				{
					// The three ByteRange numbers after the leading 0 are written with a ten-digit
					// zero-padded format, so they occupy a fixed width. The zero bytes after a
					// shorter CMS in Contents are the fill that TrimPdfSignatureContents removes
					// during validation.
					Dictionary<NameToken, IToken> signDict = new Dictionary<NameToken, IToken>()
					{
						{ NameToken.ByteRange, new ArrayToken(new List<IToken>() { new NumberToken(0), new NumberToken(0, "0000000000"), new NumberToken(0, "0000000000"), new NumberToken(0, "0000000000") }) },
						//Note that the value passed as the length of the byte array to HexadecimaToken.Create is arbitrary.
						//The actual length of the data is not written out when we call HexadeciamlToken.Write. The actual number of bytes to be written out
						//is determined by the length of the HexadecimalToken.Data's byte array, and ignores the actual length value passed.
						//However, it is important that the number be bigger than what a signature is expected to be, as we can't pad signature here, and the rest
						//signing process doesn't allow for expansion of buffer either - we would get an exception some time later.
						{ NameToken.Contents, new HexadecimalToken(WriterHelper.ToHexAsciiBytes(new byte[2048]), -1, -1) },
						{ NameToken.Type, NameToken.SignatureType },
						{ NameToken.Filter, NameToken.AdobePPKLite },
						{ NameToken.SubFilter, NameToken.AdobePPKCS7Detached },
					};


					// When the request has no options, defaults are used. options.Write adds its
					// entries to signDict before the dictionary is written.
					SignatureOptions options = doc.PendingSignatureRequest.Options ?? new SignatureOptions();
					options.Write(signDict);

					// The reference is reserved first so that /V can point at the signature
					// dictionary and, for a certified signature, the catalog's DocumentPermissions
					// can point at it too.
					IndirectObjectReference signDictReference = doc.GetNewIndirectObjectReference();
					dict[NameToken.V] = new IndirectObjectReferenceToken(signDictReference);

					if (options.IsCertified)
					{
						// Since DocumentPermissions exists - only one signature with an object reference
						// Make sure we don't already have the permissions, however unlikely it is that a PDF would be Certified on multiple signatures, unless from a poor encoder;
						if (doc.Catalog.DocumentPermissionsObjReference == null)
							doc.Catalog.DocumentPermissionsObjReference = signDictReference;
					}

					// Captured immediately before writing, so it marks the start of the signature
					// dictionary object in the output.
					SignatureObjectStartPosition = stream.Position;
					ObjectToken signToken = WriterHelper.WriteCleanObjectToken(stream, GetParentPage().Document, signDictReference, new DictionaryToken(signDict), saveOptions);
					objectTokens.Add(signToken);
				}


				// The appearance is written before the field dictionary because
				// WritePreRenderAppearance stores the /AP entry into dict.
				objectTokens.AddRange(WritePreRenderAppearance(stream, dict, saveOptions));

				AddTaggedPdfObjectReference(dict, saveOptions);


				ObjectToken objectToken = WriterHelper.WriteCleanObjectToken(stream, GetParentPage().Document, ObjectReference, new DictionaryToken(dict), saveOptions);

				objectTokens.Add(objectToken);

				// The dirty flag is cleared only after both writes succeed; an exception leaves
				// the field dirty.
				SetIsDirty(false);
			}

			return objectTokens;
		}

		/// <summary>
		/// Replaces any loaded signature info with info built from the options, which makes
		/// IsSigned true.
		/// </summary>
		internal void UpdateSignatureInfo(SignatureOptions options)
		{
			SignatureInfo = new SignatureInfo(options);
		}

		/// <summary>
		/// The argument order matches the /ByteRange array and the indexes that ValidateSignature
		/// reads.
		/// </summary>
		internal void UpdateByteRange(int segment1Start, int segment1Length,
										 int segment2Start, int segment2Length)
		{
			m_byteRange = new[] { segment1Start, segment1Length, segment2Start, segment2Length };
		}

		/// <summary>
		/// The offsets must be absolute file positions of the /Contents token, because
		/// ValidateSignature compares them with the ByteRange entries.
		/// </summary>
		internal void UpdateContents(byte[] newContents, int contentsStart, int contentsEnd)
		{
			m_contents = newContents;
			m_contentsStart = contentsStart;
			m_contentsEnd = contentsEnd;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Returns an inline dictionary as-is or follows an indirect reference through
		/// ObjectFinder. Any other token, or a reference to a non-dictionary object, throws
		/// InvalidDataException.
		/// </summary>
		private static IDictionary<NameToken, IToken> GetDictionary(PdfDocument pdfDoc, IToken token)
		{
			if (pdfDoc == null)
				throw new ArgumentNullException("pdfDoc");

			DictionaryToken dictToken = token as DictionaryToken;
			if (dictToken != null)
			{
				return dictToken.Data;
			}
			IndirectObjectReferenceToken indirectObjReftoken = token as IndirectObjectReferenceToken;
			if (indirectObjReftoken != null)
			{
				ObjectToken objToken = pdfDoc.ObjectFinder.GetIndirectObject(indirectObjReftoken.Data);
				DictionaryToken rootDictionary = objToken.Data as DictionaryToken;

				if (rootDictionary != null)
					return rootDictionary.Data;
			}

			throw new InvalidDataException("SignatureField can't get Dictionary for token " + token);
		}

		/// <summary>
		/// Reads the outer DER SEQUENCE header (tag 0x30) and keeps only the bytes it declares.
		/// Example: a buffer starting 30 82 01 F4 and then zeros uses the long form with two length
		/// bytes, so the content length is 0x01F4 = 500, pos is 4, and 504 bytes are kept. Input
		/// that does not start with 0x30, has an unusable length field, or declares an end past the
		/// buffer is returned unchanged.
		/// </summary>
		private static byte[] TrimPdfSignatureContents(byte[] raw)
		{
			if (raw == null || raw.Length < 2 || raw[0] != 0x30)
				return raw;

			int pos = 1;                  // start of length field
			long contentLength;

			if ((raw[1] & 0x80) == 0)     // short form: 0-127
			{
				contentLength = raw[1];
				pos = 2;
			}
			else                          // long form
			{
				int lenBytes = raw[1] & 0x7F;
				// Zero length bytes (the indefinite form) and more than four length bytes are both
				// treated as not DER.
				if (lenBytes == 0 || lenBytes > 4 || raw.Length < 2 + lenBytes)
					return raw;           // malformed / not DER -> leave untouched

				pos = 2 + lenBytes;
				contentLength = 0;
				for (int i = 0; i < lenBytes; i++)
					contentLength = (contentLength << 8) | raw[2 + i];
			}

			long end = pos + contentLength;
			if (end <= 0 || end > raw.Length) // outside the buffer, don't touch
				return raw;

			byte[] cms = new byte[end];
			Buffer.BlockCopy(raw, 0, cms, 0, cms.Length);

			return cms;
		}

		/// <summary>
		/// Finds the PKCS #9 messageDigest signed attribute by OID and unwraps its DER OCTET STRING
		/// into the raw digest bytes. For example, 04 20 followed by 32 bytes gives a 32-byte
		/// digest. Throws CryptographicException when no such attribute exists or its first value
		/// is not tagged 0x04.
		/// </summary>
		private static byte[] GetMessageDigestFromSignedAttributes(SignerInfo signerInfo)
		{
			// Only the first attribute with the matching OID, and only its first value, is used.
			CryptographicAttributeObjectEnumerator enumerator = signerInfo.SignedAttributes.GetEnumerator();
			while (enumerator.MoveNext())
			{
				CryptographicAttributeObject current = enumerator.Current;

				if (current.Oid?.Value == "1.2.840.113549.1.9.4")
				{
					// The messagedigest attribute has to be an octet string
					byte[] rawData = current.Values[0].RawData;

					if (rawData.Length < 2 || rawData[0] != 0x04)
						throw new CryptographicException("messageDigest attribute not an OCTET STRING.");

					int len;
					int index;
					if ((rawData[1] & 0x80) == 0)     // short form: 0-127 
					{
						len = rawData[1];
						index = 2;
					}
					else
					{
						int lenBytes = rawData[1] & 0x7F;
						len = 0;
						for (int i = 0; i < lenBytes; i++)
							len = (len << 8) | rawData[2 + i];
						index = 2 + lenBytes;
					}

					byte[] octet = new byte[len];
					Buffer.BlockCopy(rawData, index, octet, 0, len);

					return octet;
				}
			}

			throw new CryptographicException("No messageDigest signed attribute found.");
		}

		/// <summary>
		/// ORs the XOR of every byte pair, so the loop always covers the full length instead of
		/// stopping at the first difference. A null array or a length mismatch returns false.
		/// </summary>
		private static bool AreEquals(byte[] a, byte[] b)
		{
			if (a == null || b == null) return false;
			if (a.Length != b.Length) return false;

			int diff = 0;
			for (int i = 0; i < a.Length; i++)
				diff |= (a[i] ^ b[i]);

			return diff == 0;
		}

		/// <summary>
		/// A null certificate counts as untrusted. Reset in the finally block clears the chain
		/// whether Build returns or throws.
		/// </summary>
		private static bool IsCertificateTrusted(X509Certificate2 cert)
		{
			if (cert == null) return false;

			X509Chain chain = new X509Chain();

			try
			{
				return BuildChain(chain, cert);
			}
			finally
			{
				chain.Reset();
			}
		}

		/// <summary>
		/// Revocation is not checked, and no verification flags relax errors. Build therefore
		/// returns true only when a chain to a root trusted by the platform store is valid at the
		/// current local time.
		/// </summary>
		private static bool BuildChain(X509Chain chain, X509Certificate2 cert)
		{
			if (chain == null || cert == null) return false;

			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			chain.ChainPolicy.RevocationFlag = X509RevocationFlag.ExcludeRoot;
			chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
			chain.ChainPolicy.VerificationTime = DateTime.Now;
			return chain.Build(cert);
		}

		/// <summary>
		/// Reads the object's dictionary, whether it is a plain dictionary or a stream's
		/// dictionary. Returns true only when /Type and /Subtype are both names equal to the wanted
		/// ones; any missing or non-name entry gives false.
		/// </summary>
		private static bool IsTypeAndSubType(ObjectToken obj, NameToken wantedTypeNameToken, NameToken wantedSubTypeNameToken)
		{
			if (obj == null || wantedTypeNameToken == null || wantedSubTypeNameToken == null)
				return false;

			Dictionary<NameToken, IToken> objDictionary = null;
			DictionaryToken tokenAsDict = obj.Data as DictionaryToken;
			if (tokenAsDict != null)
			{
				objDictionary = tokenAsDict.Data;
			}
			else
			{
				StreamToken tokenAsStream = obj.Data as StreamToken;
				if (tokenAsStream != null)
				{
					objDictionary = tokenAsStream.StreamDictionary;
				}
			}

			if (objDictionary != null)
			{
				IToken typeToken;
				if (objDictionary.TryGetValue(NameToken.Type, out typeToken))
				{
					NameToken nameToken = typeToken as NameToken;
					if (nameToken != null && nameToken.Equals(wantedTypeNameToken))
					{
						IToken subTypeToken;
						if (objDictionary.TryGetValue(NameToken.Subtype, out subTypeToken))
						{
							NameToken subTypeNameToken = subTypeToken as NameToken;

							if (subTypeNameToken != null)
							{
								return subTypeNameToken.Equals(wantedSubTypeNameToken);
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Uses the same dictionary lookup as IsTypeAndSubType and returns true whenever the key
		/// exists, whatever its value.
		/// </summary>
		private static bool HasEntry(ObjectToken obj, NameToken wantedEntry)
		{
			if (obj == null || wantedEntry == null)
				return false;

			Dictionary<NameToken, IToken> objDictionary = null;
			DictionaryToken tokenAsDict = obj.Data as DictionaryToken;
			if (tokenAsDict != null)
			{
				objDictionary = tokenAsDict.Data;
			}
			else
			{
				StreamToken tokenAsStream = obj.Data as StreamToken;
				if (tokenAsStream != null)
				{
					objDictionary = tokenAsStream.StreamDictionary;
				}
			}

			if (objDictionary != null)
			{
				IToken valToken;
				if (objDictionary.TryGetValue(wantedEntry, out valToken))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the string stored under the FieldName key. Returns null when the object, its
		/// dictionary, the key or a string value is missing, and IsOnlyFormFieldsChanges then
		/// compares that null against the lock list.
		/// </summary>
		private static string GetFieldName(ObjectToken obj)
		{
			if (obj == null)
				return null;

			Dictionary<NameToken, IToken> objDictionary = null;
			DictionaryToken tokenAsDict = obj.Data as DictionaryToken;
			if (tokenAsDict != null)
			{
				objDictionary = tokenAsDict.Data;
			}
			else
			{
				StreamToken tokenAsStream = obj.Data as StreamToken;
				if (tokenAsStream != null)
				{
					objDictionary = tokenAsStream.StreamDictionary;
				}
			}

			if (objDictionary != null)
			{
				IToken value;
				if (objDictionary.TryGetValue(NameToken.FieldName, out value))
				{
					StringToken valueAsStr = value as StringToken;
					if (valueAsStr != null)
					{
						return valueAsStr.Data;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Builds a content stream wrapped in save and restore graphics state: no fill, then the
		/// image, then the text on top, then no border. It writes the stream as a Form XObject
		/// whose BBox runs from (0,0) to the field's width and height, then points the field's
		/// normal appearance at it.
		/// </summary>
		private List<ObjectToken> WritePreRenderAppearance(Stream stream, IDictionary<NameToken, IToken> dict, SaveOptions saveOptions)
		{
			if (dict == null)
				throw new ArgumentNullException("dict");

			List<ObjectToken> objectTokens = new List<ObjectToken>();

			Dictionary<NameToken, IToken> fontResources = new Dictionary<NameToken, IToken>();
			Dictionary<NameToken, IToken> xObjectResources = new Dictionary<NameToken, IToken>();

			Page page = GetParentPage();

			// The reference is allocated before drawing because image and font resources are
			// registered against this appearance reference.
			IndirectObjectReference textAppearanceObjectReference = page.Document.GetNewIndirectObjectReference();

			//Build up the renderer tokens for the text.
			List<PageContentOperator> operators = new List<PageContentOperator>();

			operators.Add(SaveGraphicStateOperator.Instance);

			//No fill for the signature field
			AddFillOperators(operators, false);

			// Render the Image first, then any possing comments/text on top of it.
			AppendSignatureImage(operators, xObjectResources, page.Document, textAppearanceObjectReference);
			AppendSignatureText(operators, fontResources, page.Document, textAppearanceObjectReference, saveOptions);

			//No border for the signature field
			AddBorderOperators(operators, false);

			operators.Add(RestoreGraphicStateOperator.Instance);

			using (MemoryStream textAppearanceMemoryStream = new MemoryStream())
			{
				PageContentOperatorWriter.WriteAll(operators, textAppearanceMemoryStream, 1.7);

				Dictionary<NameToken, IToken> resources = new Dictionary<NameToken, IToken>();
				// Empty Font and XObject dictionaries are omitted, and Resources itself is omitted
				// when both are empty.
				if (fontResources.Count > 0)
				{
					resources[NameToken.Font] = new DictionaryToken(fontResources);
				}

				if (xObjectResources.Count > 0)
				{
					resources[NameToken.XObject] = new DictionaryToken(xObjectResources);
				}

				//Write out our new appearance stream.
				Dictionary<NameToken, IToken> appearanceStreamDictionary = new Dictionary<NameToken, IToken>()
				{
					{ NameToken.Subtype, NameToken.Form },
					{ NameToken.BBox, new ArrayToken(new List<IToken>()
															{
																new NumberToken(0),
																new NumberToken(0),
																new NumberToken(Bounds.Width),
																new NumberToken(Bounds.Height)
															})
					},
				};

				if (resources.Count > 0)
					appearanceStreamDictionary[NameToken.Resources] = new DictionaryToken(resources);


				ObjectToken appearanceObjectToken = WriterHelper.WriteXObjectToken(stream,
													   textAppearanceObjectReference,
													   textAppearanceMemoryStream.ToArray(),
													   appearanceStreamDictionary,
													   saveOptions.WriteContext);

				objectTokens.Add(appearanceObjectToken);

				// Setting /AP to a fresh dictionary replaces any appearance entry already in dict.
				dict[NameToken.Appearance] = new DictionaryToken(new Dictionary<NameToken, IToken>() { { NameToken.Normal, new IndirectObjectReferenceToken(appearanceObjectToken.IndirectObjectReference) } });
			}

			return objectTokens;
		}

		private void AppendSignatureText(IList<PageContentOperator> operators,
										 IDictionary<NameToken, IToken> fontResources,
										 PdfDocument document,
										 IndirectObjectReference appearanceObjectReference,
										 SaveOptions saveOptions)
		{
			if (operators == null)
				throw new ArgumentNullException("operators");
			if (fontResources == null)
				throw new ArgumentNullException("fontResources");
			if (document == null)
				throw new ArgumentNullException("document");
			if (saveOptions == null)
				throw new ArgumentNullException("saveOptions");

			// Text is drawn only while a signature request is pending, so rewriting an existing
			// signature field produces an appearance without text.
			if ((document.PendingSignatureRequest) == null)
				return;

			// No recognized signature information is being rendered
			if (TextStyle == null)
				return;

			SignatureOptions signatureOptions = document.PendingSignatureRequest.Options ?? new SignatureOptions();

			// The effective font is reported as used so that cleanup during save keeps it.
			Font effectiveFont = saveOptions.GetEffectiveFont(TextStyle.Font);
			saveOptions.PdfWriteCleanupOptions.AddUsedFont(effectiveFont);
			TextStyle textStyle = TextStyle.SetFont(effectiveFont);

			// Can throw ArgumentOutOfRangeException when padding or image spacing leave no room in
			// the field.
			Rectangle availableTextBounds = GetSignatureTextBounds(Bounds, signatureOptions);

			if (availableTextBounds.IsEmpty)
				return;

			List<string> linesToRender = new List<string>();

			if (signatureOptions.ShowName)
			{
				// The certificate's simple name; an empty result adds no line.
				string nameInfo = document.PendingSignatureRequest.Credential.SigningCertificate.GetNameInfo(X509NameType.SimpleName, false);

				if (!String.IsNullOrEmpty(nameInfo))
				{
					nameInfo = signatureOptions.ShowLabels ? (signatureOptions.NameLabel + nameInfo) : nameInfo;
					AddWrappedLines(linesToRender, nameInfo, availableTextBounds.Width, textStyle);
				}
			}

			if (signatureOptions.ShowDistinguishedName)
			{
				string distinguishedName = document.PendingSignatureRequest.Credential.SigningCertificate.Subject;

				if (!String.IsNullOrEmpty(distinguishedName))
				{
					distinguishedName = signatureOptions.ShowLabels ? (signatureOptions.DistinguishedNameLabel + distinguishedName) : distinguishedName;
					AddWrappedLines(linesToRender, distinguishedName, availableTextBounds.Width, textStyle);
				}
			}

			if (signatureOptions.ShowReason && !String.IsNullOrEmpty(signatureOptions.Reason))
			{
				string reason = signatureOptions.ShowLabels ? (signatureOptions.ReasonLabel + signatureOptions.Reason) : signatureOptions.Reason;
				AddWrappedLines(linesToRender, reason, availableTextBounds.Width, textStyle);
			}

			if (signatureOptions.ShowPhysicalLocation && !String.IsNullOrEmpty(signatureOptions.PhysicalLocation))
			{
				string physicalLocation = signatureOptions.ShowLabels ? (signatureOptions.PhysicalLocationLabel + signatureOptions.PhysicalLocation) : signatureOptions.PhysicalLocation;
				AddWrappedLines(linesToRender, physicalLocation, availableTextBounds.Width, textStyle);
			}

			if (signatureOptions.ShowDate)
			{
				if (signatureOptions.Date.HasValue)
				{
					// The invariant culture keeps the formatted date independent of the machine's
					// locale. When Date has no value, no line is added even if ShowDate is set.
					string dateTimeText = signatureOptions.Date.Value.ToString(signatureOptions.DateTimeFormat, CultureInfo.InvariantCulture);
					string dateText = signatureOptions.ShowLabels ? (signatureOptions.DateLabel + dateTimeText) : dateTimeText;
					AddWrappedLines(linesToRender, dateText, availableTextBounds.Width, textStyle);
				}
			}

			// Lines are collected in a fixed order (name, distinguished name, reason, location,
			// date), and with no lines the method emits no text operators at all.
			if (linesToRender.Count == 0)
				return;

			string resourceMappingName;
			// Looks up the font's mapping name for this appearance and registers the font if it is
			// not yet mapped. Either way, resourceMappingName then names the font in the Font
			// resources.
			if (!document.ResourceRepository.GetFontPdfMappingName(appearanceObjectReference, effectiveFont, out resourceMappingName))
			{
				document.ResourceRepository.AddFontResource(resourceMappingName, appearanceObjectReference, effectiveFont, document);
			}

			fontResources[new NameToken(resourceMappingName)] = new IndirectObjectReferenceToken(effectiveFont.ObjectReference);

			double lineHeight = (textStyle.FontSize * ParagraphStyle.SingleLineSpacing);
			List<double> lineWidths = linesToRender.Select(line => Page.CalculateTextWidth(line.ToCharArray().ToList(), textStyle)).ToList();
			Point textStartPosition = TextBoxBaseFormField.GetPositionFromAlignment(HorizontalAlignment.Left, 0, availableTextBounds, textStyle);
			// Converts the top-down text bounds to the appearance's bottom-up coordinates, then
			// raises the first baseline by half the height of the extra lines so the block is
			// centered vertically. For example, three lines with a line height of 12 raise it by
			// (2 × 12) / 2 = 12.
			double baseLineY = Bounds.Height - availableTextBounds.Top - availableTextBounds.Height + textStartPosition.Y + (((linesToRender.Count - 1) * lineHeight) / 2);
			double baseLineX = GetTextLineX(availableTextBounds, signatureOptions.TextAlignment, lineWidths[0]);

			operators.Add(BeginTextOperator.Instance);
			operators.Add(new TextFontAndSizeOperator(resourceMappingName, textStyle.FontSize));

			if (textStyle.Brush != null)
				PaintHelper.AppendFillOperators(operators, textStyle.Brush.Paint);

			// Setting the leading makes each MoveToNextLine step down by exactly lineHeight.
			operators.Add(new TextLeadingOperator(lineHeight));

			operators.Add(new MoveTextPositionOperator(baseLineX, baseLineY));

			//The first line needs a original move operator even without alignment
			operators.Add(ShowTextOperator.Create(effectiveFont, linesToRender[0]));

			// For each line after the first, MoveToNextLine returns to the previous line's start
			// one leading lower, and a horizontal move by the change in X applies this line's
			// alignment. Example: centered in a 100-wide area with widths 60 then 40, X goes from
			// Left+20 to Left+30, so the move is (10, 0).
			for (int lineIndex = 1; lineIndex < linesToRender.Count; ++lineIndex)
			{
				double previousBaseLineX = baseLineX;
				baseLineX = GetTextLineX(availableTextBounds, signatureOptions.TextAlignment, lineWidths[lineIndex]);

				operators.Add(MoveToNextLineOperator.Instance);
				operators.Add(new MoveTextPositionOperator(baseLineX - previousBaseLineX, 0));

				operators.Add(ShowTextOperator.Create(effectiveFont, linesToRender[lineIndex]));
			}

			operators.Add(EndTextOperator.Instance);
		}

		/// <summary>
		/// Splits the text into word-wrapped lines no wider than maxWidth and appends them in
		/// order; null or whitespace-only text adds nothing.
		/// </summary>
		private static void AddWrappedLines(IList<string> lines, string textToAdd, double maxWidth, TextStyle textStyle)
		{
			// Skip empty labels.
			if (String.IsNullOrWhiteSpace(textToAdd))
				return;

			foreach (List<char> wrappedLine in WriterHelper.WrapByWords(textToAdd, maxWidth, textStyle))
				lines.Add(new string(wrappedLine.ToArray()));
		}

		/// <summary>
		/// X of a line's left edge inside the text bounds. Centered splits the spare width evenly,
		/// Right aligns the line's end to the right edge, and any other value uses the left edge.
		/// </summary>
		private static double GetTextLineX(Rectangle textBounds, HorizontalAlignment textAlignment, double lineWidth)
		{
			switch (textAlignment)
			{
				case HorizontalAlignment.Centered:
					return textBounds.Left + ((textBounds.Width - lineWidth) / 2);

				case HorizontalAlignment.Right:
					return textBounds.Right - lineWidth;

				default:
					return textBounds.Left;
			}
		}

		/// <summary>
		/// Without an image, text gets the whole padded area. With Left or Right placement, text
		/// gets the space beside the image column minus ImageTextSpacing; with Center, text
		/// overlaps the image; any other placement gives Rectangle.Empty, which the text step
		/// treats as nothing to draw. Example: a 200x100 field with padding 5 gives a 190x90 area
		/// at (5,5). A Left image column then ends at 71.5, and spacing 10 leaves text from 81.5
		/// with width 195 - 81.5 = 113.5.
		/// </summary>
		private static Rectangle GetSignatureTextBounds(Rectangle FormFieldBounds, SignatureOptions options)
		{
			if (options == null)
				throw new ArgumentNullException("options");

			Rectangle availableBounds = GetSignatureAvailableBounds(FormFieldBounds, options.Padding);
			if (options.Image == null)
				return availableBounds;

			Rectangle imageBounds = GetSignatureImageBounds(FormFieldBounds, options);

			switch (options.ImagePlacement)
			{
				case SignatureImagePlacement.Left:
					{
						double textLeft = imageBounds.Right + options.ImageTextSpacing;
						double textWidth = availableBounds.Right - textLeft;
						if (textWidth <= 0)
							throw new ArgumentOutOfRangeException("ImageTextSpacing", options.ImageTextSpacing, "ImageTextSpacing is too large for the signature form field.");

						return new Rectangle(textLeft, availableBounds.Top, textWidth, availableBounds.Height);
					}
				case SignatureImagePlacement.Right:
					{
						double textWidth = (imageBounds.Left - options.ImageTextSpacing) - availableBounds.Left;
						if (textWidth <= 0)
							throw new ArgumentOutOfRangeException("ImageTextSpacing", options.ImageTextSpacing, "ImageTextSpacing is too large for the signature form field.");

						return new Rectangle(availableBounds.Left, availableBounds.Top, textWidth, availableBounds.Height);
					}
				case SignatureImagePlacement.Center:
					{
						return new Rectangle(availableBounds.Left, availableBounds.Top, availableBounds.Width, availableBounds.Height);
					}
				default:
					return Rectangle.Empty;
			}
		}

		/// <summary>
		/// Draws the image only when the pending request's options carry one. It registers the
		/// image XObject under the appearance and adds the drawing operators inside their own save
		/// and restore pair.
		/// </summary>
		private void AppendSignatureImage(IList<PageContentOperator> operators,
										  IDictionary<NameToken, IToken> xObjectResources,
										  PdfDocument document,
										  IndirectObjectReference appearanceObjectReference)
		{
			if (xObjectResources == null)
				throw new ArgumentNullException("xObjectResources");
			if (document == null)
				throw new ArgumentNullException("document");

			SignatureOptions options = document.PendingSignatureRequest?.Options;
			if (options?.Image == null)
				return;

			ImageDefinition imageDefinition = new ImageDefinition(options.Image);
			XObject imageXObject = imageDefinition.GetXObject(document, appearanceObjectReference);

			string resourceMappingName;
			if (!document.ResourceRepository.GetXObjectPdfMappingName(appearanceObjectReference, imageXObject, out resourceMappingName))
			{
				document.ResourceRepository.AddXObjectResource(resourceMappingName, appearanceObjectReference, imageXObject, document);
			}

			xObjectResources[new NameToken(resourceMappingName)] = new IndirectObjectReferenceToken(imageXObject.ObjectReference);

			Rectangle imageRenderedBounds = GetSignatureImageRenderedBounds(GetSignatureImageBounds(Bounds, options), imageDefinition.OriginalSize);
			operators.Add(SaveGraphicStateOperator.Instance);
			// An image XObject paints into the unit square, so this matrix scales by the rendered
			// width and height and translates to the lower-left corner. The Y value turns the
			// top-based rectangle into bottom-based coordinates: Bounds.Height minus top minus
			// height.
			operators.Add(new ConcatenateMatrixOperator(imageRenderedBounds.Width,
														imageRenderedBounds.Height,
														0,
														0,
														imageRenderedBounds.Left,
														Bounds.Height - imageRenderedBounds.Top - imageRenderedBounds.Height));
			operators.Add(new DrawObjectOperator(resourceMappingName));
			operators.Add(RestoreGraphicStateOperator.Instance);
		}

		/// <summary>
		/// Left or Right placement yields a column 35% of the available width on that side, at full
		/// available height. Center and any other placement yield the whole available area.
		/// </summary>
		private static Rectangle GetSignatureImageBounds(Rectangle FormFieldBounds, SignatureOptions options)
		{

			if (options == null)
				throw new ArgumentNullException("options");

			// Store our available drawing area within the bounds of the form field
			Rectangle availableBounds = GetSignatureAvailableBounds(FormFieldBounds, options.Padding);


			double imageAreaWidth = availableBounds.Width * DefaultImageAreaRatio;

			switch (options.ImagePlacement)
			{
				case SignatureImagePlacement.Left:
					return new Rectangle(availableBounds.Left, availableBounds.Top, imageAreaWidth, availableBounds.Height);
				case SignatureImagePlacement.Right:
					return new Rectangle(availableBounds.Right - imageAreaWidth, availableBounds.Top, imageAreaWidth, availableBounds.Height);
				case SignatureImagePlacement.Center:
				default:
					return availableBounds;
			}
		}

		/// <summary>
		/// Coordinates are relative to the field, starting at (padding, padding). Example: 200x100
		/// with padding 5 gives (5, 5, 190, 90), while padding 50 leaves a height of 0 and throws.
		/// </summary>
		private static Rectangle GetSignatureAvailableBounds(Rectangle formFieldBounds, double padding)
		{
			// Need to convert padding since each padding left & right will decrease the Width, and the same for Top & Bottom
			double width = formFieldBounds.Width - (2 * padding);
			double height = formFieldBounds.Height - (2 * padding);

			if (width <= 0 || height <= 0)
				throw new ArgumentOutOfRangeException("padding", padding, "Padding is too large for the signature form field.");

			return new Rectangle(padding, padding, width, height);
		}

		/// <summary>
		/// Scales the image by the smaller of the two fit ratios and centers it in the bounds.
		/// Example: bounds of 66.5x90 and an image of 200x100 give ratios 0.3325 and 0.9; using
		/// 0.3325 yields 66.5x33.25, offset down by (90 - 33.25) / 2 = 28.375.
		/// </summary>
		private static Rectangle GetSignatureImageRenderedBounds(Rectangle imageBounds, Size imageOriginalSize)
		{
			if (imageOriginalSize.Width <= 0 || imageOriginalSize.Height <= 0)
				throw new ArgumentException("The image must have a positive size.", "imageOriginalSize");

			// Maintain aspect ratio
			double ratio = Math.Min(imageBounds.Width / imageOriginalSize.Width, imageBounds.Height / imageOriginalSize.Height);
			double width = imageOriginalSize.Width * ratio;
			double height = imageOriginalSize.Height * ratio;

			// Find center Left and Top
			double left = imageBounds.Left + ((imageBounds.Width - width) / 2);
			double top = imageBounds.Top + ((imageBounds.Height - height) / 2);
			return new Rectangle(left, top, width, height);
		}

		/// <summary>
		/// With no lock list, every widget change is accepted; only non-widget objects can make
		/// this return false.
		/// </summary>
		private bool IsOnlyFormFieldsChanges()
		{
			return IsOnlyFormFieldsChanges(null, LockFieldsMethod.Exclude);
		}

		/// <summary>
		/// Examines each cross-reference entry whose recorded value is greater than
		/// PreviousCrossReferenceTableIndex. LockFieldsMethod.All fails at once. For a widget,
		/// Include fails if its field name is in the list, and Exclude fails if the name is not in
		/// the list. Other objects pass only as form XObjects, recognised fonts, or objects with a
		/// CreationDate entry. With no such entries the result is true.
		/// </summary>
		private bool IsOnlyFormFieldsChanges(string[] lockedFields, LockFieldsMethod lockFieldsMethod)
		{
			if (lockFieldsMethod == LockFieldsMethod.All)
				return false;

			PdfDocument doc = GetParentPage().Document;
			CrossReferenceTable crossRefTable = doc.CrossReferenceTable;

			long prevIndex = crossRefTable.PreviousCrossReferenceTableIndex;
			IEnumerable<IndirectObjectReference> newIndRefs = crossRefTable.UsedIndirectObjectReferences
																			.Where(x => x.Value > prevIndex)
																			.Select(x => x.Key);
			foreach (IndirectObjectReference newObjRef in newIndRefs)
			{
				ObjectToken modifiedToken = doc.ObjectFinder.GetIndirectObject(newObjRef);
				if (IsTypeAndSubType(modifiedToken, NameToken.Annot, NameToken.Widget))
				{
					if (lockedFields == null)
						continue;

					string objFieldName = GetFieldName(modifiedToken);
					if (lockFieldsMethod == LockFieldsMethod.Include && lockedFields.Any(lockFieldName => lockFieldName == objFieldName))
					{
						return false;
					}
					else if (lockFieldsMethod == LockFieldsMethod.Exclude && lockedFields.All(lockFieldName => lockFieldName != objFieldName))
					{
						return false;
					}
				}
				// If other annotations were added, then the document was changed in a more significant way
				else if (!IsTypeAndSubType(modifiedToken, NameToken.XObject, NameToken.Form)
					  && !IsFontObject(modifiedToken)
					  && !HasEntry(modifiedToken, NameToken.CreationDate))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Recognises only the Type1, TrueType, Type0 and CIDFontType2 font subtypes; any other
		/// font subtype counts as a non-form change.
		/// </summary>
		private static bool IsFontObject(ObjectToken obj)
		{
			return IsTypeAndSubType(obj, NameToken.Font, NameToken.Type1)
					|| IsTypeAndSubType(obj, NameToken.Font, NameToken.TrueType)
					|| IsTypeAndSubType(obj, NameToken.Font, NameToken.Type0)
					|| IsTypeAndSubType(obj, NameToken.Font, NameToken.CIDFontType2);
		}
		#endregion
	}
}
