/*
 * Permission flags placed at bit positions of the security handler's permission word; Print = 1 <<
 * 2 is bit 3 counting from one, and All combines the eight flags into 3900 (0xF3C).
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  [Flags]
  public enum Permissions
  {
    None = 0,
    Print = 1 << 2,
    ModifyContents = 1 << 3,
    CopyContent = 1 << 4,
    ModifyAnnotations = 1 << 5,
    FillFormFields = 1 << 8,
    AccessibilityCopyContent = 1 << 9,
    AssembleDocument = 1 << 10,
    HighQualityPrint = 1 << 11,
    All = Print | ModifyContents | CopyContent | ModifyAnnotations | FillFormFields | AccessibilityCopyContent | AssembleDocument | HighQualityPrint
  }
}
