/*
 * Destination view modes, named after the PDF explicit destination types.
 */
namespace Xceed.PdfLibrary.NET
{
  // See section 12.3.2.2, in "PDF 32000-1:2008".
  public enum PdfDestinationMode
  {
    XYZ,
    Fit,
    FitH,
    FitV,
    FitR,
    FitB,
    FitBH,
    FitBV
  }
}
