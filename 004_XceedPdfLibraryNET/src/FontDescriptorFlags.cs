/*
 * Font descriptor flag bits; each value is 1 shifted left by the bit number minus one, so Italic =
 * 64 is bit 7 and AllCap = 65536 is bit 17.
 */
namespace Xceed.PdfLibrary.NET
{
  // This is from section 5.7.1, table 5.19, page 357, "PDF Reference, fifth edition, version 1.6"
  enum FontDescriptorFlags
  {
    None = 0,
    FixedPitch = 1,
    Serif = 2,
    Symbolic = 4,
    Script = 8,
    NonSymbolic = 32,
    Italic = 64,
    AllCap = 65536,
    SmallCap = 131072,
    ForceBold = 262144,
  }
}
