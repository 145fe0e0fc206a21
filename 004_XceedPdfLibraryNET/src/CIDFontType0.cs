/*
 * A concrete CID font kind that only forwards to the base constructors; the base glyph-ID mapping
 * returns false for it because it is not CIDFontType2.
 */
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal class CIDFontType0 : CIDFont
    {
        internal CIDFontType0( IObjectFinder objectFinder, IDictionary<NameToken, IToken> descendantFontsDictionary, FontDescriptor fontDescriptor )
            : base( objectFinder, descendantFontsDictionary, fontDescriptor )
        {
        }

        internal CIDFontType0( FontDescriptor fontDescriptor )
            : base( fontDescriptor )
        {
        }
    }
}
