/*
 * Base contract for parsed tokens: each one can serialize itself to a stream.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal interface IToken
  {
    void Write(Stream stream);
  }
}
