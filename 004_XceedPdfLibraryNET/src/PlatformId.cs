/*
 * Platform values 0, 1 and 3, as used in the TrueType cmap and name tables.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum PlatformId
  {
    Unicode = 0,
    Macintosh = 1,
    Windows = 3
  }
}
