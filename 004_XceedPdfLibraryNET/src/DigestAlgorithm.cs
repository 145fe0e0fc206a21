/*
 * SHA-2 digest sizes offered for signing: 256, 384 or 512 bits.
 */
namespace Xceed.PdfLibrary.NET
{
  public enum DigestAlgorithm
  {
    Sha256,
    Sha384,
    Sha512
  }
}
