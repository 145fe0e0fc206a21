/*
 * Read-only lookup of page settings by page format type.
 */
namespace Xceed.PdfLibrary.NET
{
  public interface IPredefinedPageSettingsCollection
  {
    PageSettings this[ PageFormatType formatType ] { get; }
  }
}
