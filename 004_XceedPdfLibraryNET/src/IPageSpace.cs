/*
 * Converts points, rectangles and matrices from PDF user space into page space; rectangles change
 * from PdfRectangle to Rectangle, and IUserSpace converts in the reverse direction.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines PDF page space. See section 8.3.2 - Page Boundaries.
  // Warning: this is a pure interface, do not implements in mutable types.
  internal interface IPageSpace
  {
    Matrix Basis { get; }
    Point FromUserSpace( Point pdfPoint );
    Rectangle FromUserSpace( PdfRectangle pdfRectangle );
    Matrix FromUserSpace( Matrix pdfMatrix );
  }
}
