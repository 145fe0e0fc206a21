/*
 * Checks that embedded file specifications are well formed and that each one is named by an /AF
 * array somewhere it may be associated. ValidateEmbeddedFileSpecification is called for each
 * indirect object and records every specification with /EF into a caller-owned set.
 * ValidateAssociatedFiles then checks attachments and walks the catalog, structure tree, pages,
 * annotations, resources, form XObjects and inline marked content for /AF arrays. Finally it
 * reports each recorded specification that no /AF array names. A second set of already validated
 * references keeps a specification from being checked twice, and problems are added to the context
 * as errors, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal static class PdfAAssociatedFileValidator
    {
        /// <summary>
        /// Records one indirect object as an embedded file specification and checks its entries;
        /// the caller's set is later matched against /AF arrays by ValidateAssociatedFiles.
        /// </summary>
        internal static void ValidateEmbeddedFileSpecification(
            ObjectToken objectToken,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> embeddedReferences)
        {
            if (objectToken == null)
                throw new ArgumentNullException("objectToken");

            if (context == null)
                throw new ArgumentNullException("context");

            if (embeddedReferences == null)
                throw new ArgumentNullException("embeddedReferences");

            // Only dictionaries that carry /EF count as embedded file specifications; streams,
            // arrays and dictionaries without /EF are ignored.
            if (!(objectToken.Data is DictionaryToken dictionaryToken) || !dictionaryToken.Data.ContainsKey(NameToken.EF))
                return;

            // Set.Add returns false for a reference seen before, so a duplicate is neither
            // recorded again nor revalidated.
            if (!embeddedReferences.Add(objectToken.IndirectObjectReference))
                return;

            // With normalization on, a specification belonging to a document attachment stays
            // recorded for the /AF check, but its entries are not validated.
            if (context.SaveOptions.PdfWriteCleanupOptions.NormalizeEmbeddedFiles
                && context.Document.Attachments.Any(attachment => attachment.ObjectReference?.Equals(objectToken.IndirectObjectReference) ?? false))
            {
                return;
            }

            ValidateFileSpecification(dictionaryToken.Data, string.Format("file specification {0}", objectToken.IndirectObjectReference), context);
        }

        /// <summary>
        /// Checks attachments first, then gathers every /AF reference reachable from the document
        /// into the context's associated set, and finally reports each embedded specification
        /// missing from it. The caller's embeddedFileReferences set is modified: references of
        /// removed attachments are taken out of it.
        /// </summary>
        internal static void ValidateAssociatedFiles(PdfStandardValidationContext context, ISet<IndirectObjectReference> embeddedFileReferences)
        {
            if (context == null)
                throw new ArgumentNullException("context");

            if (embeddedFileReferences == null)
                throw new ArgumentNullException("embeddedFileReferences");

            // The context's own set is used, so references added here stay in the context after
            // the call.
            ISet<IndirectObjectReference> associatedReferences = context.AssociatedFileReferences;
            // Seeded with the embedded references, whose specifications
            // ValidateEmbeddedFileSpecification already handled, so /AF entries pointing at them
            // are not validated again.
            var validatedReferences = new HashSet<IndirectObjectReference>(embeddedFileReferences);

            foreach (Attachment attachment in context.Document.Attachments)
            {
                if (attachment.Data == null)
                    context.AddError("PDF/A requires embedded data for attachment '" + attachment.Name + "'.");

                // Catches relationship values cast from integers that name no member, for example
                // (AttachmentRelationship)99.
                if (!Enum.IsDefined(typeof(AttachmentRelationship), attachment.Relationship))
                    context.AddError("PDF/A requires a valid relationship for '" + attachment.Name + "'.");

                // With normalization on, the attachment's reference is only marked as validated,
                // so any /AF entry to it skips the specification checks.
                if (context.SaveOptions.PdfWriteCleanupOptions.NormalizeEmbeddedFiles)
                {
                    if (attachment.ObjectReference != null)
                        validatedReferences.Add(attachment.ObjectReference);

                    continue;
                }

                // An attachment with no reference, or one the document reports as a new object, is
                // not looked up in the stored objects.
                if (attachment.ObjectReference == null || context.Document.IsNewObject(attachment.ObjectReference))
                    continue;

                if (!validatedReferences.Add(attachment.ObjectReference))
                    continue;

                // A reference that resolves to nothing or to a non-dictionary adds an
                // invalid-specification error instead of throwing.
                var fileSpecification = context.Document.ObjectFinder.GetIndirectObject(attachment.ObjectReference)?.Data as DictionaryToken;
                if (fileSpecification == null)
                {
                    context.AddError("PDF/A found an invalid file specification for '" + attachment.Name + "'.");
                    continue;
                }

                ValidateFileSpecification(fileSpecification.Data, attachment.Name, context);
            }

            CollectAssociatedFiles(context.Document.Catalog.RootDictionary, "catalog", context, associatedReferences, validatedReferences);

            // The structure walk gets its own visited set, so cyclic /K references terminate.
            IToken structTreeRoot;
            if (context.Document.Catalog.RootDictionary.TryGetValue(NameToken.StructTreeRoot, out structTreeRoot))
            {
                CollectStructureAssociatedFiles(
                    structTreeRoot,
                    context,
                    associatedReferences,
                    validatedReferences,
                    new HashSet<IndirectObjectReference>());
            }
            // Shared across all pages, so an XObject used on several pages or nested inside itself
            // is scanned once.
            var visitedXObjects = new HashSet<IndirectObjectReference>();
            foreach (Page page in context.Document.Pages)
            {
                CollectAssociatedFiles(page.PageTreeNode.Dictionary, string.Format("page {0}", page.ObjectReference), context, associatedReferences, validatedReferences);
                CollectAnnotationAssociatedFiles(page, context, associatedReferences, validatedReferences);
                CollectResourceAssociatedFiles(
                    page.ObjectReference,
                    context,
                    associatedReferences,
                    validatedReferences,
                    visitedXObjects);
                CollectInlineMarkedContentAssociatedFiles(
                    page.PageContentOperators,
                    string.Format("page {0}", page.ObjectReference),
                    context,
                    associatedReferences,
                    validatedReferences);
            }

            // References of removed attachments are dropped from both sets, so they are neither
            // required to be linked nor counted as linked.
            ISet<IndirectObjectReference> removedReferences = context.Document.Attachments.RemovedAttachmentReferences;
            embeddedFileReferences.ExceptWith(removedReferences);
            associatedReferences.ExceptWith(removedReferences);

            // With normalization on, every attachment with a reference counts as linked, so an
            // attachment that no /AF array names still produces no error.
            if (context.SaveOptions.PdfWriteCleanupOptions.NormalizeEmbeddedFiles)
            {
                foreach (Attachment attachment in context.Document.Attachments)
                {
                    if (attachment.ObjectReference != null)
                        associatedReferences.Add(attachment.ObjectReference);
                }
            }

            // Only references in embeddedFileReferences are checked; /AF entries that point at
            // specifications without /EF are accepted.
            foreach (IndirectObjectReference embeddedReference in embeddedFileReferences)
            {
                if (!associatedReferences.Contains(embeddedReference))
                {
                    context.AddError(string.Format(
                        "PDF/A embedded file {0} is not referenced by an allowed /AF array.",
                        embeddedReference));
                }
            }
        }

        /// <summary>
        /// Adds one error per missing or malformed entry. /F and /UF must be strings,
        /// /AFRelationship must be a name matching an AttachmentRelationship member, and /EF/F must
        /// be a stream whose /Subtype is a valid MIME name; the /Subtype check runs only once that
        /// stream is found.
        /// </summary>
        private static void ValidateFileSpecification(
            IDictionary<NameToken, IToken> dictionary,
            string attachmentName,
            PdfStandardValidationContext context)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");

            if (!dictionary.TryGetValue(NameToken.FileName, out IToken fileName) || !IsPdfString(fileName))
                context.AddError("PDF/A requires attachment '" + attachmentName + "' to contain /F.");

            if (!dictionary.TryGetValue(NameToken.UnicodeFileName, out IToken unicodeFileName) || !IsPdfString(unicodeFileName))
                context.AddError("PDF/A requires attachment '" + attachmentName + "' to contain /UF.");

            // Enum.TryParse is case-sensitive and also accepts numeric text such as "99";
            // IsDefined then rejects any value that no member has.
            if (!dictionary.TryGetValue(NameToken.AFRelationship, out IToken relationship)
                || !(relationship is NameToken relationshipName)
                || !Enum.TryParse(relationshipName.Data, false, out AttachmentRelationship parsedRelationship)
                || !Enum.IsDefined(typeof(AttachmentRelationship), parsedRelationship))
            {
                context.AddError("PDF/A requires a valid /AFRelationship for '" + attachmentName + "'.");
            }

            // /EF and its /F entry may each be direct or indirect; a break anywhere in this chain
            // ends the checks for this specification, because no stream is left to inspect.
            if (!dictionary.TryGetValue(NameToken.EF, out IToken efToken)
                || !TryResolveDictionary(efToken, context.Document, out IDictionary<NameToken, IToken> efDictionary)
                || !efDictionary.TryGetValue(NameToken.FileName, out IToken embeddedFile)
                || !TryResolveStream(embeddedFile, context.Document, out StreamToken streamToken))
            {
                context.AddError("PDF/A requires a valid /EF/F embedded stream for '" + attachmentName + "'.");
                return;
            }

            if (!streamToken.StreamDictionary.TryGetValue(NameToken.Subtype, out IToken subtypeToken)
                || !(subtypeToken is NameToken subtypeName)
                || !MimeTypesUtils.IsValidMimeType(subtypeName.Data))
            {
                context.AddError("PDF/A requires a valid MIME /Subtype for '" + attachmentName + "'.");
            }
        }

        /// <summary>
        /// Literal and hexadecimal strings both count as PDF strings.
        /// </summary>
        private static bool IsPdfString(IToken token)
        {
            return token is StringToken || token is HexadecimalToken;
        }

        /// <summary>
        /// Accepts a direct stream or one reached through a single indirect reference; a reference
        /// to another reference fails, and a null token yields false.
        /// </summary>
        private static bool TryResolveStream(IToken token, PdfDocument document, out StreamToken stream)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            stream = token as StreamToken;
            if (stream != null)
                return true;

            if (token is IndirectObjectReferenceToken indirect)
                stream = document.ObjectFinder.GetIndirectObject(indirect.Data)?.Data as StreamToken;

            return stream != null;
        }

        /// <summary>
        /// Same single-step resolution for dictionaries; the out value is null on failure.
        /// </summary>
        private static bool TryResolveDictionary(IToken token, PdfDocument document, out IDictionary<NameToken, IToken> dictionary)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            dictionary = null;

            if (token is DictionaryToken directDictionary)
            {
                dictionary = directDictionary.Data;
                return true;
            }

            if (token is IndirectObjectReferenceToken indirect
                && document.ObjectFinder.GetIndirectObject(indirect.Data)?.Data is DictionaryToken indirectDictionary)
            {
                dictionary = indirectDictionary.Data;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same single-step resolution for arrays; the out value is null when neither path yields
        /// an array.
        /// </summary>
        private static bool TryResolveArray(IToken token, PdfDocument document, out ArrayToken array)
        {
            if (document == null)
                throw new ArgumentNullException("document");

            array = token as ArrayToken;
            if (array != null)
                return true;

            if (token is IndirectObjectReferenceToken indirect)
                array = document.ObjectFinder.GetIndirectObject(indirect.Data)?.Data as ArrayToken;

            return array != null;
        }

        /// <summary>
        /// Reads the owner's /AF array, which may be direct or indirect, and does nothing when /AF
        /// is absent. Every referenced specification is added to associatedReferences, but only the
        /// first sighting of a reference is validated.
        /// </summary>
        private static void CollectAssociatedFiles(
            IDictionary<NameToken, IToken> owner,
            string source,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> associatedReferences,
            ISet<IndirectObjectReference> validatedReferences)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            if (!owner.TryGetValue(NameToken.AF, out IToken afToken))
                return;

            if (!TryResolveArray(afToken, context.Document, out ArrayToken array))
            {
                context.AddError("PDF/A requires " + source + " /AF to be an array.");
                return;
            }

            foreach (IToken item in array.Data)
            {
                // Direct dictionaries in /AF are reported rather than validated, since matching
                // against embedded specifications works by reference.
                if (!(item is IndirectObjectReferenceToken reference))
                {
                    context.AddError("PDF/A requires " + source + " /AF entries to be file-specification references.");
                    continue;
                }

                // Added before the duplicate check, so embedded specifications, which start in
                // validatedReferences, still count as linked.
                associatedReferences.Add(reference.Data);

                if (!validatedReferences.Add(reference.Data))
                    continue;

                if (!TryResolveDictionary(reference, context.Document, out IDictionary<NameToken, IToken> fileSpecification))
                {
                    context.AddError(string.Format("PDF/A {0} /AF reference {1} is not a file specification.", source, reference.Data));
                    continue;
                }

                ValidateFileSpecification(fileSpecification, string.Format("file specification {0}", reference.Data), context);
            }
        }

        /// <summary>
        /// Scans each annotation in the page's /Annots array, direct or indirect, for /AF. An
        /// unresolvable entry adds an error and scanning continues.
        /// </summary>
        private static void CollectAnnotationAssociatedFiles(
            Page page,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> associatedReferences,
            ISet<IndirectObjectReference> validatedReferences)
        {
            if (page == null)
                throw new ArgumentNullException("page");

            if (!page.PageTreeNode.Dictionary.TryGetValue(NameToken.Annots, out IToken annotsToken))
                return;

            if (!TryResolveArray(annotsToken, context.Document, out ArrayToken array))
            {
                context.AddError(string.Format("PDF/A page {0} has an invalid /Annots array.", page.ObjectReference));
                return;
            }

            foreach (IToken item in array.Data)
            {
                if (!TryResolveDictionary(item, context.Document, out IDictionary<NameToken, IToken> annotation))
                {
                    context.AddError(string.Format("PDF/A page {0} contains an invalid annotation.", page.ObjectReference));
                    continue;
                }

                CollectAssociatedFiles(
                    annotation,
                    string.Format("annotation on page {0}", page.ObjectReference),
                    context,
                    associatedReferences,
                    validatedReferences);
            }
        }

        /// <summary>
        /// Reads marked-content property lists and XObjects from the resources of a page or
        /// XObject, recursing into each XObject's own resources. visitedXObjects is checked before
        /// any work, so a shared or cyclic XObject is processed once.
        /// </summary>
        private static void CollectResourceAssociatedFiles(
            IndirectObjectReference resourceContext,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> associatedReferences,
            ISet<IndirectObjectReference> validatedReferences,
            ISet<IndirectObjectReference> visitedXObjects)
        {
            foreach (KeyValuePair<ResourceKey, MarkedContentPropertiesDictionary> pair in context.Document.ResourceRepository.GetMarkedContentProperties(resourceContext))
            {
                if (!pair.Value.IsNull)
                {
                    CollectAssociatedFiles(
                        pair.Value.Entries,
                        string.Format("marked-content properties in {0}", resourceContext),
                        context,
                        associatedReferences,
                        validatedReferences);
                }
            }

            foreach (KeyValuePair<ResourceKey, XObject> pair in context.Document.ResourceRepository.GetXObjects(resourceContext))
            {
                XObject xObject = pair.Value;
                if (!visitedXObjects.Add(xObject.ObjectReference))
                    continue;

                CollectAssociatedFiles(
                    xObject.StreamToken.StreamDictionary,
                    string.Format("XObject {0}", xObject.ObjectReference),
                    context,
                    associatedReferences,
                    validatedReferences);

                // Recursion happens for every XObject subtype; only the content scan below is
                // limited to forms.
                CollectResourceAssociatedFiles(
                    xObject.ObjectReference,
                    context,
                    associatedReferences,
                    validatedReferences,
                    visitedXObjects);

                // Only form XObjects have content operators to parse, so other subtypes skip the
                // inline marked-content scan.
                if (!xObject.StreamToken.StreamDictionary.TryGetValue(NameToken.Subtype, out IToken subtypeToken)
                    || !(subtypeToken is NameToken subtype)
                    || !subtype.Equals(NameToken.Form))
                {
                    continue;
                }

                CollectInlineMarkedContentAssociatedFiles(
                    Page.ExtractPageContentOperators(context.Document, xObject.StreamToken),
                    string.Format("XObject {0}", xObject.ObjectReference),
                    context,
                    associatedReferences,
                    validatedReferences);
            }
        }

        /// <summary>
        /// Walks the structure tree by following references, arrays and /K entries, and collects
        /// /AF only from dictionaries typed /StructElem. Any other token, such as an integer kid,
        /// ends that branch.
        /// </summary>
        private static void CollectStructureAssociatedFiles(
            IToken token,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> associatedReferences,
            ISet<IndirectObjectReference> validatedReferences,
            ISet<IndirectObjectReference> visitedReferences)
        {
            if (token is IndirectObjectReferenceToken reference)
            {
                // Each reference is followed once, so a cycle or a shared node stops here instead
                // of recursing forever.
                if (!visitedReferences.Add(reference.Data))
                    return;

                CollectStructureAssociatedFiles(
                    context.Document.ObjectFinder.GetIndirectObject(reference.Data)?.Data,
                    context,
                    associatedReferences,
                    validatedReferences,
                    visitedReferences);
                return;
            }

            if (token is ArrayToken array)
            {
                foreach (IToken element in array.Data)
                {
                    CollectStructureAssociatedFiles(element, context, associatedReferences, validatedReferences, visitedReferences);
                }

                return;
            }

            if (!(token is DictionaryToken dictionaryToken))
                return;

            IDictionary<NameToken, IToken> dictionary = dictionaryToken.Data;
            // Dictionaries not typed /StructElem, such as the tree root, are still descended into
            // through their kids.
            if (dictionary.TryGetValue(NameToken.Type, out IToken typeToken)
                && typeToken is NameToken typeName
                && typeName.Equals(NameToken.StructElem))
            {
                CollectAssociatedFiles(dictionary, "structure element", context, associatedReferences, validatedReferences);
            }

            if (dictionary.TryGetValue(NameToken.StructureKids, out IToken kids))
            {
                CollectStructureAssociatedFiles(kids, context, associatedReferences, validatedReferences, visitedReferences);
            }
        }

        /// <summary>
        /// Only property operands given inline as dictionaries are read; a name operand is not a
        /// DictionaryToken and is skipped here, while property lists stored in resources are read
        /// by CollectResourceAssociatedFiles.
        /// </summary>
        private static void CollectInlineMarkedContentAssociatedFiles(
            IEnumerable<PageContentOperator> operators,
            string source,
            PdfStandardValidationContext context,
            ISet<IndirectObjectReference> associatedReferences,
            ISet<IndirectObjectReference> validatedReferences)
        {
            foreach (PageContentOperator operatorToken in operators)
            {
                IToken properties = null;
                if (operatorToken is BeginPropertiesMarkedContentOperator begin)
                {
                    properties = begin.Properties;
                }
                else if (operatorToken is PropertiesMarkedContentPointOperator point)
                {
                    properties = point.Properties;
                }

                if (properties is DictionaryToken dictionary)
                {
                    CollectAssociatedFiles(
                        dictionary.Data,
                        "inline marked-content properties in " + source,
                        context,
                        associatedReferences,
                        validatedReferences);
                }
            }
        }
    }
}
