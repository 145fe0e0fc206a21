/*
 * Object rule flags for PDF/A validation; the two rules combined give 3.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  // This is a list of PDF object validation rules.
  [Flags]
  internal enum PdfAObjectValidationRules
  {
    None = 0,
    NoLzwDecode = 1,
    EmbeddedFileSpecifications = 1 << 1
  }
}
