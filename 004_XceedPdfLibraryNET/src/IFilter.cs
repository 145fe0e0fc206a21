/*
 * Stream filter contract; Decode also receives the stream token, whose dictionary can carry
 * decoding parameters, while Encode takes only the bytes.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface IFilter
  {
    byte[] Decode( byte[] input, StreamToken streamToken );
    byte[] Encode( byte[] bytes );
  }
}
