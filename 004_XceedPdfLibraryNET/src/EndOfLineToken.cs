/*
 * A single shared instance stands for every end-of-line token, and the private constructor
 * prevents others. The token holds no data, so Write emits one line feed byte whatever line ending
 * was read.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class EndOfLineToken : IToken
  {
    private EndOfLineToken()
    {
    }

    public void Write( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( nameof( stream ) );

      stream.WriteByte( 0x0A );
    }

    internal static EndOfLineToken Token { get; } = new EndOfLineToken();
  }
}
