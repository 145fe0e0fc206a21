/*
 * An immutable outline point holding its flag byte and its x and y coordinates.
 */
namespace Xceed.PdfLibrary.NET
{
    internal readonly struct GlyphPoint
    {
        internal GlyphPoint( byte flag, short xCoordinate, short yCoordinate )
        {
            this.Flag = flag;
            this.X = xCoordinate;
            this.Y = yCoordinate;
        }

        internal byte Flag
        {
            get;
        }

        internal short X
        {
            get;
        }

        internal short Y
        {
            get;
        }
    }
}
