/*
 * Looks at the first non-whitespace byte at the position and dispatches to the matching tokenizer,
 * which advances the position past the token it reads. Arrays, dictionaries and inline images are
 * read with depth + 1, and the depth is checked against a limit on each call. A closing ">>" or
 * "]" returns false with no token, which signals the end of the enclosing container to the caller.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Static class which allow to parse InputBytes to retrieve tokens.
  /// </summary>
  internal static class TokenScanner
  {
    /// <summary>
    /// Depth 64 is still accepted, and only a call at depth 65 or more throws.
    /// </summary>
    const int MaximumNestingDepth = 64;

    /// <summary>
    /// Move the position to the next token.
    /// </summary>
    /// <param name="inputBytes">The data which will be scanned.</param>
    /// <param name="position">The current position. Will be updated to point to start of the next token.</param>
    /// <param name="token">Token found at the current position.</param>
    /// <param name="ignoreEndOfLines">If true, will consider end of lines as whitespaces. Otherwise, will consider end-of-lines as tokens.</param>
    /// <returns>True if a valid token is found. False otherwise.</returns>
    internal static bool TryMoveNext( byte[] inputBytes, ref long position, out IToken token, bool ignoreEndOfLines = true, int depth = 0, bool captureFileOffsets = false )
    {
      if( inputBytes == null )
        throw new ArgumentNullException( nameof( inputBytes ) );

      if( position < 0 )
        throw new ArgumentOutOfRangeException( nameof( position ), position, "position must be greater than or equal to 0." );

      if( depth > TokenScanner.MaximumNestingDepth )
        throw new InvalidDataException( "PDF token nesting exceeds the maximum depth." );

      // Whitespace, and any byte whose tokenizer returns null, is skipped one byte at a time until
      // a token is found or the input ends.
      while( position < inputBytes.Length )
      {
        byte b = inputBytes[ position ];

        token = null;

        // This test comes before the whitespace test, so end-of-line bytes reach
        // EndOfLineTokenizer instead of being skipped.
        if( !ignoreEndOfLines && ScannerHelper.IsEndOfLine( b ) )
        {
          token = EndOfLineTokenizer.GetNextToken( inputBytes, ref position );
        }
        else
        {
          if( ScannerHelper.IsWhitespace( b ) )
          {
            position++;
            continue;
          }

          switch( b )
          {
            case 0x25: // '%'
              token = CommentTokenizer.GetNextToken( inputBytes, ref position );
              break;

            case 0x2F: // '/'
              token = NameTokenizer.GetNextToken( inputBytes, ref position );
              break;

            case 0x28: // '('
              token = StringTokenizer.GetNextToken( inputBytes, ref position );
              break;

            // Signs and a leading '.' also start numbers, so input such as "-.5" goes to
            // NumberTokenizer.
            case 0x2B: // '+'
            case 0x2D: // '-'
            case 0x2E: // '.'
            case 0x30: // '0'
            case 0x31: // '1'
            case 0x32: // '2'
            case 0x33: // '3'
            case 0x34: // '4'
            case 0x35: // '5'
            case 0x36: // '6'
            case 0x37: // '7'
            case 0x38: // '8'
            case 0x39: // '9'
              token = NumberTokenizer.GetNextToken( inputBytes, ref position );
              break;

            case 0x3C: // '<'
              {
                // A '<' as the last byte throws instead of being read as a one-byte token.
                if( position + 1 >= inputBytes.Length )
                  throw new InvalidDataException( "InputBytes Length is too short." );

                if( inputBytes[ position + 1 ] == 0x3c ) //'<'
                  token = DictionaryTokenizer.GetNextToken( inputBytes, ref position, depth + 1, captureFileOffsets );
                else
                  token = HexadecimalTokenizer.GetNextToken( inputBytes, ref position, captureFileOffsets );

                break;
              }

            case 0x3E: // '>'
              {
                if( position + 1 >= inputBytes.Length )
                  throw new InvalidDataException( "InputBytes Length is too short." );

                if( inputBytes[ position + 1 ] == 0x3e ) //'>'
                {
                  // Both bytes are consumed before returning false, so the caller resumes after
                  // the dictionary end.
                  position += 2; // skip the 2 '>'

                  token = null;
                  return false; //End of dictionary
                }
                // A single '>' leaves the token null, so the increment below skips that byte.
                break;
              }

            case 0x5B: // '['
              token = ArrayTokenizer.GetNextToken( inputBytes, ref position, depth + 1, captureFileOffsets );
              break;

            // Unlike ">>", the ']' is not consumed, and the position still points at it when false
            // is returned.
            case 0x5D: // ']'
              token = null;
              return false; //End of array

            // 'B' followed by 'I' starts an inline image, and any other 'B' starts text.
            case 0x42: // 'B'
              if( position + 1 < inputBytes.Length && inputBytes[ position + 1 ] == 0x49 )
                token = InlineImageTokenizer.GetNextToken( inputBytes, ref position, depth + 1 );
              else
                token = TextTokenizer.GetNextToken( inputBytes, ref position );
              break;

            default:
              token = TextTokenizer.GetNextToken( inputBytes, ref position );
              break;
          }
        }

        if( token != null )
          return true;

        //if no token was found, we skip the character
        position++;
      }

      // The end of input was reached without finding a token.
      token = null;
      return false;
    }
  }
}
