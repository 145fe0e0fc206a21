/*
 * Reads one keyword from a byte array. It gathers the run of regular bytes starting at the shared
 * position, widening each byte to a char, and leaves the position on the first whitespace or
 * delimiter byte or at the end of the array. The words true, false and null map to shared token
 * instances, and any other word becomes an OperatorToken.
 */
using System;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  static class TextTokenizer
  {
    internal static IToken GetNextToken( byte[] inputBytes, ref long inputBytesPosition )
    {
      if( inputBytes == null )
        throw new ArgumentNullException( "inputBytes" );
      if( inputBytes.Length == 0 )
        throw new ArgumentException( "inputBytes must not be empty.", "inputBytes" );
      if( inputBytesPosition < 0 || inputBytesPosition >= inputBytes.Length )
        throw new ArgumentOutOfRangeException( "inputBytesPosition", inputBytesPosition, "inputBytesPosition must be within the input bytes." );

      StringBuilder sb = new StringBuilder();

      while( ( inputBytesPosition < inputBytes.Length ) && ( ScannerHelper.IsRegular( inputBytes[ inputBytesPosition ] ) ) )
      {
        sb.Append( ( char )inputBytes[ inputBytesPosition ] );
        ++inputBytesPosition;
      }
      string text = sb.ToString();
      // When the first byte is not regular, nothing is consumed and null is returned, so callers
      // must check for null.
      if( string.IsNullOrEmpty( text ) )
        return null;

      if( text == "true" )
        return BooleanToken.True;

      if( text == "false" )
        return BooleanToken.False;

      if( text == "null" )
        return NullToken.Instance;

      return new OperatorToken( text );
    }
  }
}
