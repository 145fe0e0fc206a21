/*
 * Wraps a text string, turning null into an empty string, and writes it as an escaped literal
 * string inside parentheses.
 */
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  class StringToken : IDataToken<string>
  {
    internal StringToken( string data )
    {
      this.Data = data ?? string.Empty;
    }

    public string Data { get; }

    public override string ToString()
    {
      return this.Data;
    }

    public void Write( Stream stream )
    {
      WriterHelper.WriteText( stream, string.Format( "({0})", WriterHelper.EscapeText( this.Data ) ) );
    }
  }
}
