/*
 * Byte-sized choice of how newlines in content are handled: kept, dropped, or turned into a space.
 */
namespace Xceed.PdfLibrary.NET
{
  internal enum NewlineMode : byte  
  {
    Preserve = 0, // PDF generators are allowed to insert these in the content, outside text object operators, at will.
    Drop = 1, // Outside text object operators, these may break argument signatures.
    Space = 2 // Although documented, Acrobat seems to use them to generate whitepace, ala a tab.
  }
}
