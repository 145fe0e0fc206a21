/*
 * Moves through tokens from a seekable position; MoveNext skips end-of-line tokens unless told
 * otherwise.
 */
namespace Xceed.PdfLibrary.NET
{
  internal interface ITokenScanner
  {
    IToken CurrentToken { get; }
    void Seek( long position );
    bool MoveNext( bool ignoreEndOfLines = true );
  }
}
