/*
 * Represents the null value as one shared token whose Write puts the text null into a stream; the
 * private constructor leaves Instance as the only object.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class NullToken : IToken
  {
    internal static readonly NullToken Instance = new NullToken();
    NullToken()
    {
    }

    public override string ToString()
    {
      return "null";
    }

    public void Write( Stream stream )
    {
      if( stream == null )
      {
        throw new ArgumentNullException( "stream" );
      }

      WriterHelper.WriteText( stream, "null" );
    }

  }
}
