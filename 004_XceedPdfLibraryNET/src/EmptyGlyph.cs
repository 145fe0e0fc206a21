/*
 * Represents a glyph with no outline data: its header is all zeros, and both Init and Write do
 * nothing, so it adds no bytes to the output.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
    internal class EmptyGlyph : Glyph
    {
        internal EmptyGlyph()
            : base( 0, 0, 0, 0, 0, 0 )
        {
        }

        internal override void Init( TrueTypeFontBytes trueTypeFontBytes )
        {
        }

        internal override void Write( Stream stream )
        {
        }
    }
}
