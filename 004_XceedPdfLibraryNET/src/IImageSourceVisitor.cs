/*
 * Visitor with one method for each image source kind: JPEG, JPEG 2000 and PNG.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IImageSourceVisitor
  {
    void VisitJpegImageSource( JpegImageSource image );
    void VisitJpeg2000ImageSource( Jpeg2000ImageSource image );
    void VisitPngImageSource( PngImageSource image );
  }
}
