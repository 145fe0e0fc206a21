/*
 * Declares an abstract, assembly-internal base for image sources, with no members of its own.
 */
namespace Xceed.PdfLibrary.NET
{
  internal abstract class Bitmap : ImageSource
  {
    protected Bitmap()
    {
    }
  }
}
