/*
 * Looks up alternate text for Figure structure elements in a document being read. Create follows
 * the catalog's StructTreeRoot to its ParentTree and flattens that number tree, once, into a
 * key-to-token map. TryGetAlternateDescription finds an MCID in a marked-content scope, uses the
 * content owner's StructParents key to pick an entry from that map, and reads the Alt of the
 * Figure element at the MCID's index. Results are cached per content owner, so each owner's map is
 * built at most once per resolver.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class TaggedPdfStructureResolver
    {
        private readonly PdfDocument m_document;
        private readonly IDictionary<int, IToken> m_parentTree;
        /// <summary>
        /// Cache from content owner to its MCID-to-Alt map. An owner with no usable entries still
        /// gets an empty map, so a failed lookup is not rebuilt.
        /// </summary>
        private readonly Dictionary<IndirectObjectReference, Dictionary<int, string>> m_altByContentOwner = new Dictionary<IndirectObjectReference, Dictionary<int, string>>();

        private TaggedPdfStructureResolver(PdfDocument document, IDictionary<int, IToken> parentTree)
        {
            m_document = document;
            m_parentTree = parentTree;
        }

        /// <summary>
        /// Never returns null. With no catalog, no StructTreeRoot, an unresolvable root or no
        /// ParentTree, the parent tree stays empty and every lookup returns false.
        /// </summary>
        internal static TaggedPdfStructureResolver Create(PdfDocument document)
        {
            var parentTree = new Dictionary<int, IToken>();

            if (document?.Catalog?.RootDictionary != null
                && document.Catalog.RootDictionary.TryGetValue(NameToken.StructTreeRoot, out var structureTreeRootToken)
                && PdfATaggedPdfValidator.TryResolveDictionary(document, structureTreeRootToken, out var structureTreeRoot)
                && structureTreeRoot.TryGetValue(NameToken.ParentTree, out var parentTreeToken))
            {
                CollectNumberTreeEntries(document, parentTreeToken, parentTree, new HashSet<IndirectObjectReference>());
            }

            return new TaggedPdfStructureResolver(document, parentTree);
        }

        /// <summary>
        /// Returns false when contentOwner is null, when neither the scope nor any ancestor has a
        /// usable MCID, or when the owner's map has no Figure Alt at that MCID.
        /// </summary>
        internal bool TryGetAlternateDescription(IndirectObjectReference contentOwner, MarkedContentScope scope, out string alternateDescription)
        {
            alternateDescription = null;

            if (contentOwner == null || !TryGetMcid(scope, out int mcid))
                return false;

            if (!m_altByContentOwner.TryGetValue(contentOwner, out var altByMcid))
            {
                altByMcid = BuildAlternateDescriptionMap(contentOwner);
                m_altByContentOwner.Add(contentOwner, altByMcid);
            }

            return altByMcid.TryGetValue(mcid, out alternateDescription);
        }

        /// <summary>
        /// The owner's StructParents value selects a parent-tree entry that must resolve to an
        /// array, where the element at index i is the structure parent of MCID i. Only Figure
        /// elements with a text-string Alt are kept. For example, StructParents 2 mapping to [e0 e1
        /// e2], where only e1 is a Figure with Alt "Logo", gives {1: "Logo"}.
        /// </summary>
        private Dictionary<int, string> BuildAlternateDescriptionMap(IndirectObjectReference contentOwner)
        {
            var altByMcid = new Dictionary<int, string>();

            if (!TryResolveContentOwnerDictionary(m_document, contentOwner, out var pageDictionary)
                || !TryGetNonNegativeInteger(pageDictionary, NameToken.StructParents, out var structParents)
                || !m_parentTree.TryGetValue(structParents, out var structParentToken)
                || !(ResolveToken(m_document, structParentToken) is ArrayToken mcidEntryArrayToken))
            {
                return altByMcid;
            }

            for (int index = 0; index < mcidEntryArrayToken.Length; index++)
            {
                if (!PdfATaggedPdfValidator.TryResolveDictionary(m_document, mcidEntryArrayToken[index], out var element)
                    || !IsFigureElement(element)
                    || !TryGetTextString(element, NameToken.Alt, out var alternateDescription))
                {
                    continue;
                }

                altByMcid[index] = alternateDescription;
            }

            return altByMcid;
        }

        /// <summary>
        /// Checks the scope first and then its ancestors, nearest first. The value must be a whole,
        /// non-negative number no greater than int.MaxValue, so 4.0 gives 4, while 4.5 or -1 is
        /// passed over and the search moves outward.
        /// </summary>
        private static bool TryGetMcid(MarkedContentScope scope, out int mcid)
        {
            IToken mcidToken = null;

            for (MarkedContentScope current = scope; current != null; current = current.Parent)
            {
                if (current.Properties.Entries?.TryGetValue(NameToken.MCID, out mcidToken) == true
                    && mcidToken is NumberToken numberToken
                    && numberToken.Data >= 0
                    && numberToken.Data == Math.Truncate(numberToken.Data)
                    && numberToken.Data <= int.MaxValue)
                {
                    mcid = (int)numberToken.Data;
                    return true;
                }
            }

            mcid = 0;
            return false;
        }

        private static bool IsFigureElement(IDictionary<NameToken, IToken> element)
        {
            return element.TryGetValue(NameToken.StructureType, out var structureTypeToken) &&
                structureTypeToken is NameToken structureType &&
                structureType.Data == "Figure";
        }

        private static bool TryGetTextString(IDictionary<NameToken, IToken> dictionary, NameToken key, out string value)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));

            value = null;
            return dictionary.TryGetValue(key, out var token) && PdfATaggedPdfValidator.TryGetTextString(token, out value);
        }

        private static bool TryGetNonNegativeInteger(IDictionary<NameToken, IToken> dictionary, NameToken key, out int value)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));

            value = 0;
            return dictionary.TryGetValue(key, out var token) && PdfATaggedPdfValidator.TryReadNonNegativeInteger(token, out value);
        }

        /// <summary>
        /// Dereferences one level of indirect reference and returns direct tokens unchanged; it
        /// yields null when the object finder returns no object.
        /// </summary>
        private static IToken ResolveToken(PdfDocument document, IToken token)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            return token is IndirectObjectReferenceToken reference
                    ? document.ObjectFinder.GetIndirectObject(reference.Data)?.Data
                    : token;
        }

        /// <summary>
        /// Accepts either a dictionary object or a stream's dictionary, so the content owner may be
        /// a stream object as well as a plain dictionary.
        /// </summary>
        private static bool TryResolveContentOwnerDictionary(PdfDocument document, IndirectObjectReference contentOwner, out IDictionary<NameToken, IToken> dictionary)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));

            dictionary = null;
            IToken token = document.ObjectFinder.GetIndirectObject(contentOwner)?.Data;

            if (token is DictionaryToken dictionaryToken)
            {
                dictionary = dictionaryToken.Data;
                return true;
            }

            if (token is StreamToken streamToken)
            {
                dictionary = streamToken.StreamDictionary;
                return dictionary != null;
            }

            return false;
        }

        /// <summary>
        /// Recursively merges the Nums pairs of a number-tree node and of its Kids into result.
        /// visited holds the references already entered, so a reference reached twice is skipped,
        /// which stops cycles. A pair whose key is not a non-negative integer is skipped, and a
        /// trailing key with no value is ignored. When keys repeat, the first one found wins.
        /// </summary>
        private static void CollectNumberTreeEntries(
            PdfDocument document,
            IToken treeToken,
            IDictionary<int, IToken> result,
            ISet<IndirectObjectReference> visited)
        {
            if (visited == null)
                throw new ArgumentNullException(nameof(visited));

            if (treeToken is IndirectObjectReferenceToken reference && !visited.Add(reference.Data))
                return;

            if (!PdfATaggedPdfValidator.TryResolveDictionary(document, treeToken, out var node))
                return;

            if (node.TryGetValue(NameToken.Nums, out var numsToken)
                && numsToken is ArrayToken numsArrayToken)
            {
                for (int index = 0; index + 1 < numsArrayToken.Length; index += 2)
                {
                    if (!PdfATaggedPdfValidator.TryReadNonNegativeInteger(numsArrayToken[index], out var parentTreeKey))
                        continue;

                    if (!result.ContainsKey(parentTreeKey))
                        result.Add(parentTreeKey, numsArrayToken[index + 1]);
                }
            }

            if (node.TryGetValue(NameToken.Kids, out var kidsToken)
                && kidsToken is ArrayToken kidsArrayToken)
            {
                foreach (IToken kidToken in kidsArrayToken.Data)
                    CollectNumberTreeEntries(document, kidToken, result, visited);
            }
        }
    }
}
