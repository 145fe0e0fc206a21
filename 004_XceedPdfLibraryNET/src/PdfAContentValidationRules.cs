/*
 * Content rule flags for PDF/A validation; the five rules occupy bits 0 to 4, so all of them
 * combined give 31.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  // This is a list of PDF content validation rules.
  [Flags]
  internal enum PdfAContentValidationRules
  {
    None = 0,
    ColorSpaces = 1,
    NoExternalRenderingDependencies = 1 << 1,
    AllowedTransparency = 1 << 2,
    NoDeviceDependentRendering = 1 << 3,
    NoMissingRenderingResources = 1 << 4,
  }
}
