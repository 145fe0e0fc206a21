/*
 * Carries what the PDF/A write step produced: every written object token in write order, plus
 * direct access to the metadata, parent tree and structure root tokens, the output intent, the
 * chosen language and the set of associated-file references. Both collections are created empty
 * and have no setters.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class PdfStandardWriteResult
    {
        internal PdfStandardWriteResult()
        {
            AssociatedFileReferences = new HashSet<IndirectObjectReference>();
            ObjectTokens = new List<ObjectToken>();
        }

        internal ISet<IndirectObjectReference> AssociatedFileReferences { get; }

        internal string Language { get; set; }

        internal ObjectToken MetadataObjToken { get; set; }

        internal PdfOutputIntent OutputIntent { get; set; }

        internal IList<ObjectToken> ObjectTokens { get; }

        internal ObjectToken ParentTreeObjToken { get; set; }

        internal ObjectToken StructureTreeRootObjToken { get; set; }
    }
}
