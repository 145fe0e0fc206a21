/*
 * A concrete CID font kind that only forwards to the base constructors; it is the one kind for
 * which the base maps CIDs to glyph IDs through CIDToGIDMap.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal class CIDFontType2 : CIDFont
    {
        internal CIDFontType2( IObjectFinder objectFinder, IDictionary<NameToken, IToken> descendantFontsDictionary, FontDescriptor fontDescriptor )
            : base( objectFinder, descendantFontsDictionary, fontDescriptor )
        {
        }

        internal CIDFontType2( FontDescriptor fontDescriptor )
            : base( fontDescriptor )
        {
        }
    }
}
