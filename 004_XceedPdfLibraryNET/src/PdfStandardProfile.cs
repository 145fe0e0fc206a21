/*
 * Values start at 3, so PdfA_2A = 3 through PdfA_3U = 8 and PdfA_4 = 9, while PdfA_4F = PdfA_4 + 2
 * = 11, leaving 10 unused.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum PdfStandardProfile
  {
    PdfA_2A = 3,
    PdfA_2B = PdfA_2A + 1,
    PdfA_2U = PdfA_2B + 1,

    PdfA_3A = PdfA_2U + 1,
    PdfA_3B = PdfA_3A + 1,
    PdfA_3U = PdfA_3B + 1,

    PdfA_4 = PdfA_3U + 1,
    PdfA_4F = PdfA_4 + 2
  }
}
