/*
 * Converts points, rectangles and matrices from page space back into PDF user space, the reverse
 * of IPageSpace.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines user space. See section 8.3.1 - User Space Versus Default User Space.
  // Warning: this is a pure interface, do not implements in mutable types.
  internal interface IUserSpace
  {
    Matrix Basis { get; }
    Point FromPageSpace(Point pagePoint);
    PdfRectangle FromPageSpace( Rectangle pageRectangle );
    Matrix FromPageSpace(Matrix pageMatrix);
  }
}
