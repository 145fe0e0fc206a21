/*
 * Text field flag bits; the first three are common to all field types, the others are the
 * text-specific bits of the Ff entry.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 12.7.4.3, table 228, in "PDF 32000-1:2008".
  enum TextBoxFormFieldFlags
  {
    ReadOnly = 1,
    Required = 1 << 1,
    NoExport = 1 << 2,
    Multiline = 1 << 12,
    Password = 1 << 13,
    FileSelect = 1 << 20,
    DoNotSpellCheck = 1 << 22,
    DoNotScroll = 1 << 23,
    Comb = 1 << 24,
    RichText = 1 << 25,
  }
}
