/*
 * Reads tokens from offset 0 until the first comment, requires it to begin with "PDF-1." or
 * "PDF-2." ignoring case, and parses the rest as an invariant-culture number, so "%PDF-1.7" gives
 * 1.7. The scanner is left just after that comment.
 */
using System;
using System.Globalization;

namespace Xceed.PdfLibrary.NET
{
  internal static class HeaderParser
  {
    internal static double GetVersion( DocumentScanner scanner )
    {
      if( scanner == null )
        throw new ArgumentNullException( nameof( scanner ) );

      scanner.Seek( 0 );

      // Non-comment tokens before the first comment are skipped, and running out of tokens throws.
      CommentToken comment = null;
      while( comment == null )
      {
        if( scanner.MoveNext() == false )
          throw new InvalidOperationException( "Scanner can't read PDF Version." );

        comment = scanner.CurrentToken as CommentToken;
      }

      if( comment.Data.StartsWith( "PDF-1.", StringComparison.OrdinalIgnoreCase ) == false
        && comment.Data.StartsWith( "PDF-2.", StringComparison.OrdinalIgnoreCase ) == false )
        throw new InvalidOperationException( "PDF Version should start with 'PDF-1.' or 'PDF-2', but it's not the case." );

      double version;
      // Any non-numeric text after the version digits makes the parse fail and throws.
      if( double.TryParse( comment.Data.Substring( "PDF-".Length ), NumberStyles.Number, CultureInfo.InvariantCulture, out version ) == false )
        throw new InvalidOperationException( "PDF Version is invalid." );

      return version;
    }
  }
}
