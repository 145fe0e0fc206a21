/*
 * Flags for kinds of page content; All = 0x7F is the OR of all seven values, 1 + 2 + 4 + 8 + 16 +
 * 32 + 64 = 127.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  [Flags]
  public enum PageContentTypes
  {
    Text = 0x1,
    Images = 0x2,
    Paths = 0x4,
    FormFields = 0x8,
    Hyperlinks = 0x10,
    Comments = 0x20,
    TextMarkups = 0x40,
    All = 0x7F
  }
}
