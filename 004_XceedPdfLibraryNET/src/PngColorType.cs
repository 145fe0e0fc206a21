/*
 * PNG color type bits: type 6 is Color | Alpha, and type 3 is Palette | Color.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  [Flags]
  internal enum PngColorType : byte
  {
    None = 0,
    Palette = 1,
    Color = 2,
    Alpha = 4
  }
}
