/*
 * Width of TrueType loca offsets: Short stores 16-bit values halved, and Long stores 32-bit
 * values.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum IndexToLocationFormat
  {
    Short,
    Long
  }
}
