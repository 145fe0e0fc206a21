/*
 * Clip is the zero default, followed by Remove and Keep.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines how elements that only partially lie within a removal region are handled.
  public enum PartialElementHandling
  {
    Clip,

    Remove,

    Keep
  }
}
