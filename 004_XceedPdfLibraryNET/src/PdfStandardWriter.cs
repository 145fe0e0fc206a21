/*
 * Writes the extra PDF objects that a PDF/A save needs and collects them into a
 * PdfStandardWriteResult for the caller. WriteRequiredObjects runs the steps in order: an XMP
 * metadata stream built from the document information, then an ICC output-intent profile
 * decompressed from an embedded resource, then associated files and the tagged structure tree, but
 * only for profiles that allow them. Each written object token is appended to result.ObjectTokens
 * in write order, and some tokens are also kept in their own properties. New object references
 * come from document.GetNewIndirectObjectReference, while the structure-tree references come from
 * the tagged writer on the save options' write context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
namespace Xceed.PdfLibrary.NET
{
    internal static class PdfStandardWriter
    {
        /// <summary>
        /// Returns an empty result when SaveOptions.Standards is null, so callers can call it
        /// unconditionally. It throws NotSupportedException for a profile that is not PDF/A, and
        /// InvalidOperationException when the validation context is null or has no output intent.
        /// The intent check runs after the metadata stream has been written, so in that failure
        /// case bytes have already reached the stream.
        /// </summary>
        internal static PdfStandardWriteResult WriteRequiredObjects(
            PdfDocument document,
            Stream stream,
            SaveOptions saveOptions,
            PdfStandardValidationContext validationContext,
            DateTime writeDate,
            IList<ObjectToken> existingObjectTokens)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            PdfStandardWriteResult result = new PdfStandardWriteResult();

            if (saveOptions.Standards == null)
                return result;

            PdfStandardOptions standardOptions = saveOptions.Standards;
            PdfStandardProfile profile = standardOptions.Profile;

            if (!IsPdfAProfile(profile))
                throw new NotSupportedException("PDF Standards Profile is not supported.");

            ObjectToken metadataObjToken = WriterHelper.WriteMetadataStreamToken(
                stream,
                document.GetNewIndirectObjectReference(),
                BuildMetadataBytes(document, standardOptions, writeDate),
                saveOptions.WriteContext
            );

            result.MetadataObjToken = metadataObjToken;
            result.ObjectTokens.Add(metadataObjToken);

            PdfOutputIntent outputIntent = validationContext?.OutputIntent;

            if (outputIntent == null)
                throw new InvalidOperationException("PDF/A output requires an output intent.");

            // The ICC bytes come from the gzip resource named by the output intent, and the
            // component count is passed along with them. The resulting token is recorded on the
            // output intent, and the intent is returned in the result.
            outputIntent.ProfileObjToken = WriterHelper.WriteIccProfileStreamToken(
                stream,
                document.GetNewIndirectObjectReference(),
                DecompressResource(outputIntent.ResourceName),
                outputIntent.ColorComponentCount,
                saveOptions.WriteContext
            );

            result.OutputIntent = outputIntent;
            result.ObjectTokens.Add(outputIntent.ProfileObjToken);

            // Associated files are written only for PDF/A-3A, 3B, 3U and 4F; every other accepted
            // profile skips this step.
            if (SupportsAssociatedFiles(profile))
                WriteAssociatedFiles(document, stream, saveOptions, validationContext, existingObjectTokens, result);

            if (SupportTaggedObjects(profile))
            {
                // The language falls back from SaveOptions.Language to the current culture name,
                // then to en-US. The invariant culture has an empty Name, and that is the case
                // that reaches the en-US fallback. Whatever value is chosen must pass the
                // validator, or the save fails.
                string language = !string.IsNullOrEmpty(saveOptions.Language) ? saveOptions.Language : CultureInfo.CurrentCulture.Name;

                if (string.IsNullOrEmpty(language))
                    language = "en-US";

                if (!PdfATaggedPdfValidator.IsValidLanguageIdentifier(language))
                    throw new InvalidOperationException("PDF/A-2A and 3A requires a valid document language identifier.");

                result.Language = language;
                // The language is only stored in the result here; the structure tree is written
                // only for 2A and 3A.
                WriteTaggedPdfObjects(stream, saveOptions, result);
            }

            return result;
        }

        /// <summary>
        /// Takes a nullable profile, so a caller with no standards options can pass null and get
        /// false.
        /// </summary>
        internal static bool SupportTaggedObjects(PdfStandardProfile? profile)
        {
            return profile.HasValue &&
                (profile.Value == PdfStandardProfile.PdfA_2A ||
                profile.Value == PdfStandardProfile.PdfA_3A);
        }

        /// <summary>
        /// These are the eight PDF/A profiles that are accepted; any other value makes
        /// WriteRequiredObjects throw NotSupportedException.
        /// </summary>
        private static bool IsPdfAProfile(PdfStandardProfile profile)
        {
            return
                profile == PdfStandardProfile.PdfA_2A ||
                profile == PdfStandardProfile.PdfA_2B ||
                profile == PdfStandardProfile.PdfA_2U ||
                profile == PdfStandardProfile.PdfA_3A ||
                profile == PdfStandardProfile.PdfA_3B ||
                profile == PdfStandardProfile.PdfA_3U ||
                profile == PdfStandardProfile.PdfA_4 ||
                profile == PdfStandardProfile.PdfA_4F;
        }

        private static bool SupportsAssociatedFiles(PdfStandardProfile profile)
        {
            return
                profile == PdfStandardProfile.PdfA_3A ||
                profile == PdfStandardProfile.PdfA_3B ||
                profile == PdfStandardProfile.PdfA_3U ||
                profile == PdfStandardProfile.PdfA_4F;
        }

        /// <summary>
        /// Fills a fixed XMP template and returns it as UTF-8 bytes. A null information object or
        /// null field becomes an empty element, and the producer falls back to a fixed library
        /// name. CreateDate uses the document's creation date when it has one, otherwise writeDate.
        /// Dates use a culture-invariant pattern with seconds precision and an hh:mm offset, such
        /// as T14:05:09+01:00.
        /// </summary>
        private static byte[] BuildMetadataBytes(PdfDocument document, PdfStandardOptions standardOptions, DateTime writeDate)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            if (standardOptions == null)
                throw new ArgumentNullException("standardOptions");

            DocumentInformations docInfos = document.Informations;
            string producer = EscapeXml(docInfos?.Producer ?? "Xceed.PdfLibrary.NET");
            string creatorTool = EscapeXml(docInfos?.Creator);
            string title = EscapeXml(docInfos?.Title);
            string author = EscapeXml(docInfos?.Author);
            string creationDate = (docInfos?.CreationDate ?? writeDate).ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            string modifyDate = writeDate.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            string subject = EscapeXml(docInfos?.Subject);
            string keywords = EscapeXml(docInfos?.Keywords);

            // The conformance and revision elements appear only when their options are non-empty;
            // otherwise their placeholders become empty strings. ModifyDate and MetadataDate both
            // receive writeDate. Title, author and subject go into dc:title, dc:creator and
            // dc:description.
            string metadata = string.Format(@"<?xpacket begin="""" id=""W5M0MpCehiHzreSzNTczkc9d""?>
                    <x:xmpmeta xmlns:x=""adobe:ns:meta/"">
                      <rdf:RDF xmlns:rdf=""http://www.w3.org/1999/02/22-rdf-syntax-ns#"">
                        <rdf:Description rdf:about="""" xmlns:pdfaid=""http://www.aiim.org/pdfa/ns/id/"">
                          <pdfaid:part>{0}</pdfaid:part>
                          {1}
                          {2}
                        </rdf:Description>
                        <rdf:Description rdf:about="""" xmlns:pdf=""http://ns.adobe.com/pdf/1.3/"">
                          <pdf:Producer>{3}</pdf:Producer>
                          <pdf:Keywords>{4}</pdf:Keywords>
                        </rdf:Description>
                        <rdf:Description rdf:about="""" xmlns:xmp=""http://ns.adobe.com/xap/1.0/"">
                          <xmp:CreatorTool>{5}</xmp:CreatorTool>
                          <xmp:CreateDate>{6}</xmp:CreateDate>
                          <xmp:ModifyDate>{7}</xmp:ModifyDate>
                          <xmp:MetadataDate>{8}</xmp:MetadataDate>
                        </rdf:Description>
                        <rdf:Description rdf:about="""" xmlns:dc=""http://purl.org/dc/elements/1.1/"">
                          <dc:title><rdf:Alt><rdf:li xml:lang=""x-default"">{9}</rdf:li></rdf:Alt></dc:title>
                          <dc:creator><rdf:Seq><rdf:li>{10}</rdf:li></rdf:Seq></dc:creator>
                          <dc:description><rdf:Alt><rdf:li xml:lang=""x-default"">{11}</rdf:li></rdf:Alt></dc:description>
                        </rdf:Description>
                      </rdf:RDF>
                    </x:xmpmeta>
                    <?xpacket end=""w""?>",
                standardOptions.Part,
                !string.IsNullOrEmpty(standardOptions.Conformance) ? $"<pdfaid:conformance>{standardOptions.Conformance}</pdfaid:conformance>" : "",
                !string.IsNullOrEmpty(standardOptions.Revision) ? $"<pdfaid:rev>{standardOptions.Revision}</pdfaid:rev>" : "",
                producer,
                keywords,
                creatorTool,
                creationDate,
                modifyDate,
                modifyDate,
                title,
                author,
                subject);

            return Encoding.UTF8.GetBytes(metadata);
        }

        /// <summary>
        /// Replaces the XML-reserved characters with entities; null is turned into an empty string
        /// first, so the template gets an empty element.
        /// </summary>
        private static string EscapeXml(string value)
        {
            return SecurityElement.Escape(value ?? string.Empty);
        }

        /// <summary>
        /// Reads a gzip-compressed manifest resource from the executing assembly and returns the
        /// fully decompressed bytes. Throws InvalidOperationException when no resource has that
        /// name.
        /// </summary>
        private static byte[] DecompressResource(string resourceName)
        {
            using (Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                if (resourceStream == null)
                    throw new InvalidOperationException($"The embedded resource '{resourceName}' was not found.");

                using (GZipStream gzip = new GZipStream(resourceStream, CompressionMode.Decompress))
                {
                    using (MemoryStream memory = new MemoryStream())
                    {
                        gzip.CopyTo(memory);
                        return memory.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// The references to write are those the validation context recorded plus each document
        /// attachment's reference; the set removes duplicates. Each reference is written through
        /// WriterHelper.WriteIndirectObjectReferences with a running list that starts with the
        /// existing tokens and this result's tokens. Every newly written token is appended to that
        /// list, so each later call receives what earlier calls wrote.
        /// </summary>
        private static void WriteAssociatedFiles(PdfDocument document,
            Stream stream,
            SaveOptions saveOptions,
            PdfStandardValidationContext validationContext,
            IList<ObjectToken> existingObjectTokens,
            PdfStandardWriteResult result)
        {
            if (result == null)
                throw new ArgumentNullException("result");

            result.AssociatedFileReferences.UnionWith(validationContext.AssociatedFileReferences);

            foreach (Attachment attachment in document.Attachments)
                result.AssociatedFileReferences.Add(attachment.ObjectReference);

            List<ObjectToken> tokenWriteReferences = new List<ObjectToken>(existingObjectTokens);
            tokenWriteReferences.AddRange(result.ObjectTokens);

            foreach (IndirectObjectReference reference in result.AssociatedFileReferences)
            {
                foreach (ObjectToken objectToken in WriterHelper.WriteIndirectObjectReferences(stream, document, new IndirectObjectReferenceToken(reference), tokenWriteReferences, saveOptions))
                {
                    result.ObjectTokens.Add(objectToken);
                    tokenWriteReferences.Add(objectToken);
                }
            }
        }

        /// <summary>
        /// Writes the structure tree from the state the tagged writer collected: one StructElem per
        /// entry, then the Document element that parents them, then the parent tree, then the
        /// StructTreeRoot. If the write context has no tagged writer, nothing is written and the
        /// result gets no structure tokens. Entries point to the Document element's reference
        /// before that element is written, so all three references must already exist on the tagged
        /// writer.
        /// </summary>
        private static void WriteTaggedPdfObjects(Stream stream, SaveOptions saveOptions, PdfStandardWriteResult result)
        {
            if (saveOptions == null)
                throw new ArgumentNullException("saveOptions");

            if (result == null)
                throw new ArgumentNullException("result");

            PdfATaggedPdfWriter taggedPdfWriter = saveOptions.WriteContext?.TaggedPdfWriter;

            if (taggedPdfWriter == null)
                return;

            IndirectObjectReference parentTreeReference = taggedPdfWriter.ParentTreeReference;
            IndirectObjectReference structureTreeRootReference = taggedPdfWriter.StructTreeRootReference;
            IndirectObjectReference documentElementReference = taggedPdfWriter.DocumentElementReference;
            List<IToken> kidTokens = new List<IToken>();

            // Each entry becomes a StructElem whose parent is the shared Document element and
            // whose Pg is its content owner. Its K is either an MCID number or an OBJR dictionary.
            // The entry's own reference is also collected as a kid of the Document element.
            foreach (StructureElementEntry entry in taggedPdfWriter.GetStructureElements())
            {
                kidTokens.Add(new IndirectObjectReferenceToken(entry.StructureElement));

                Dictionary<NameToken, IToken> structureElementEntries = new Dictionary<NameToken, IToken>
                {
                    { NameToken.Type, NameToken.StructElem },
                    { NameToken.StructureType, new NameToken(entry.StructureType) },
                    { NameToken.StructureParent, new IndirectObjectReferenceToken(documentElementReference) },
                    { NameToken.Pg, new IndirectObjectReferenceToken(entry.ContentOwner) },
                    { NameToken.StructureKids, BuildStructureElementKid(entry) }
                };

                // Alt is written only for a non-empty alternate description.
                if (!string.IsNullOrEmpty(entry.AlternateDescription))
                    structureElementEntries[NameToken.Alt] = new StringToken(entry.AlternateDescription);

                ObjectToken structureElementObjectToken = WriterHelper.WriteObjectToken(
                    stream,
                    entry.StructureElement,
                    new DictionaryToken(structureElementEntries),
                    saveOptions.WriteContext);

                result.ObjectTokens.Add(structureElementObjectToken);
            }

            Dictionary<NameToken, IToken> documentElementEntries = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.StructElem },
                { NameToken.StructureType, new NameToken("Document") },
                { NameToken.StructureParent, new IndirectObjectReferenceToken(structureTreeRootReference) }
            };

            // With one kid, K holds that reference directly; with several, it holds an array; with
            // none, K is omitted.
            if (kidTokens.Count == 1)
                documentElementEntries[NameToken.StructureKids] = kidTokens[0];
            else if (kidTokens.Count > 1)
                documentElementEntries[NameToken.StructureKids] = new ArrayToken(kidTokens);

            ObjectToken documentElementToken = WriterHelper.WriteObjectToken(
                stream,
                documentElementReference,
                new DictionaryToken(documentElementEntries),
                saveOptions.WriteContext);

            // The parent tree is written as one flat number-tree node that has only a Nums array
            // and no Kids.
            Dictionary<NameToken, IToken> parentTreeEntries = new Dictionary<NameToken, IToken>
            {
                { NameToken.Nums, BuildParentTreeNums(taggedPdfWriter) }
            };

            ObjectToken parentTreeToken = WriterHelper.WriteObjectToken(
                stream,
                parentTreeReference,
                new DictionaryToken(parentTreeEntries),
                saveOptions.WriteContext);

            Dictionary<NameToken, IToken> structureTreeRootEntries = new Dictionary<NameToken, IToken>
            {
                { NameToken.Type, NameToken.StructTreeRoot },
                { NameToken.StructureKids, new IndirectObjectReferenceToken(documentElementReference) },
                { NameToken.ParentTree, new IndirectObjectReferenceToken(parentTreeReference) },
                { NameToken.ParentTreeNextKey, new NumberToken(taggedPdfWriter.ParentTreeNextKey) }
            };

            ObjectToken structureTreeRootToken = WriterHelper.WriteObjectToken(
                stream,
                structureTreeRootReference,
                new DictionaryToken(structureTreeRootEntries),
                saveOptions.WriteContext);

            // The Document element, parent tree and root tokens are appended after all structure
            // element tokens, in the order they were written.
            result.ObjectTokens.Add(documentElementToken);
            result.ObjectTokens.Add(parentTreeToken);
            result.ObjectTokens.Add(structureTreeRootToken);

            result.ParentTreeObjToken = parentTreeToken;
            result.StructureTreeRootObjToken = structureTreeRootToken;
        }

        /// <summary>
        /// An entry with an ObjectReference becomes an OBJR dictionary that points to that object
        /// and its page, and it wins when an MCID is also set. Without an ObjectReference, the MCID
        /// must be set or the method throws.
        /// </summary>
        private static IToken BuildStructureElementKid(StructureElementEntry entry)
        {
            if (entry.ObjectReference != null)
            {
                return new DictionaryToken(new Dictionary<NameToken, IToken>
                {
                    { NameToken.Type, NameToken.OBJR },
                    { NameToken.Obj, new IndirectObjectReferenceToken(entry.ObjectReference) },
                    { NameToken.Pg, new IndirectObjectReferenceToken(entry.ContentOwner) }
                });
            }
            else
            {
                if (entry.MCID.HasValue == false)
                    throw new InvalidOperationException("A structure element entry must contain either an MCID or an object reference.");

                return new NumberToken(entry.MCID.Value);
            }
        }

        /// <summary>
        /// Flattens the parent-tree entries into the alternating key/value Nums array, sorted by
        /// key because number-tree keys must ascend. For example, entries {3: A, 0: B} produce [0 B
        /// 3 A].
        /// </summary>
        private static ArrayToken BuildParentTreeNums(PdfATaggedPdfWriter taggedPdfWriter)
        {
            if (taggedPdfWriter == null)
                throw new ArgumentNullException(nameof(taggedPdfWriter));

            List<IToken> tokens = new List<IToken>();

            foreach (KeyValuePair<int, IToken> entry in taggedPdfWriter.GetParentTreeEntries().OrderBy(x => x.Key))
            {
                tokens.Add(new NumberToken(entry.Key));
                tokens.Add(entry.Value);
            }

            return new ArrayToken(tokens);
        }
    }
}
