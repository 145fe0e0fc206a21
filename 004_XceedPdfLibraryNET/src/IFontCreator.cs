/*
 * Contract for receiving a Font to add.
 */
namespace Xceed.PdfLibrary.NET
{
  interface IFontCreator
  {
    void AddFont( Font font );
  }
}
