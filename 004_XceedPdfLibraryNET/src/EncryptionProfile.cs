/*
 * Implicit values run from 0 for Aes128 to 4 for Rc4_128, so inserting or reordering members
 * changes any value that is stored as a number.
 */
namespace Xceed.PdfLibrary.NET
{
  // Defines all the secure encryption profile supported. There are two family 
  // of profiles: RC4 and AES.
  // 
  // * RC4 is defined in PDF Reference, 5th edition and support up to V1 40 bits
  // and V2 128 bits encryption.
  // 
  // * AES is defined in PDF 32000 spec (PDF 1.7) section 7.6 and support V4 (128bits)
  // and V5 (256 bits)encryption.
  public enum EncryptionProfile
  {
    Aes128,
    Aes256_R5,
    Aes256_R6,
    Rc4_40,
    Rc4_128
  }
}
