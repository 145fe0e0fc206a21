/*
 * Button field flag bits; RadioButton = 1 << 15 equals 32768, which is bit 16 counting from one,
 * and the first three bits are common to all field types.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 8.6.3, table 8.76, in "PDF Reference, fifth edition, version 1.6" and 
  // section 12.7.4.2, table 232, in "PDF 32000-1:2008".
  enum ButtonFormFieldFlags
  {
    ReadOnly     = 1,
    Required     = 1 << 1,
    NoExport     = 1 << 2,
    RadioButton  = 1 << 15,
    PushButton   = 1 << 16,
    RadiosInUnison = 1 << 25,
  }
}
