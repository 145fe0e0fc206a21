/*
 * Conversion choice between best effort and strict adherence to a standard.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum PdfStandardConversionMode
  {
    BestEffort,
    Strict
  }
}
