/*
 * Holds settable references, with no logic of its own: a font provider, page and user spaces, an
 * object reference, a match index and a starting segment.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class UpdateTextObjectsContext
  {
    internal IFontProvider FontProvider { get; set; }

    internal int MatchIndex { get; set; }

    internal IndirectObjectReference ObjReferenceContext { get; set; }

    internal IPageSpace PageSpace { get; set; }

    internal TextSegmentObject StartingMatchSegment { get; set; }

    internal IUserSpace UserSpace { get; set; }
  }
}
