/*
 * Turns an image source into an XObject.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IXObjectCreator
  {
    XObject CreateImage( ImageSource image );
  }
}
