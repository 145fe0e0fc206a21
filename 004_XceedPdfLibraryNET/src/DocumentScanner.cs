/*
 * Wraps a byte array with a shared read cursor and turns it into tokens, either one at a time
 * through TokenScanner or as a whole indirect object through MoveNextObject. MoveNextObject reads
 * the "number number obj" header, collects the body up to "endobj", hands any stream to
 * StreamTokenizer, and decrypts the result when Encryption is set. When a cross-reference table
 * was supplied, a stream Length given as an indirect reference is resolved by reading the
 * referenced object at its table offset with a local position, which leaves the main cursor
 * untouched. Seek, MoveNext, MoveNextObject and GetIndexOf all read or move the same cursor, so
 * callers must Seek before reading from a known place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class DocumentScanner : ITokenScanner
  {
    /// <summary>
    /// Shared read cursor into InputBytes: MoveNext, MoveNextObject and GetIndexOf advance it, and
    /// Seek sets it directly.
    /// </summary>
    long m_inputBytesPosition;
    /// <summary>
    /// When this is null, stream lengths given as indirect references are not resolved, and
    /// TokenScanner is told not to capture file offsets.
    /// </summary>
    readonly CrossReferenceTable m_crossReferenceTable;

    internal DocumentScanner( byte[] inputBytes )
    {
      if( inputBytes == null )
        throw new InvalidDataException( "Input Bytes are invalid." );

      this.InputBytes = inputBytes;
    }

    internal DocumentScanner( byte[] inputBytes, CrossReferenceTable crossReferenceTable )
      : this( inputBytes )
    {
      m_crossReferenceTable = crossReferenceTable;
    }

    public IToken CurrentToken { get; private set; }

    internal Encryption Encryption { get; set; }
    internal byte[] InputBytes { get; }

    public void Seek( long position )
    {
      m_inputBytesPosition = position;
    }

    /// <summary>
    /// CurrentToken is replaced only on success, so after a false return it still holds the
    /// previous token.
    /// </summary>
    public bool MoveNext( bool ignoreEndOfLines = true )
    {
      IToken token;

      bool result = TokenScanner.TryMoveNext( this.InputBytes, ref m_inputBytesPosition, out token, ignoreEndOfLines, 0, m_crossReferenceTable != null );
      if( result )
        this.CurrentToken = token;

      return result;
    }

    /// <summary>
    /// Expects "objNum gen obj body endobj" and skips comments. It returns false when the header is
    /// not exactly three tokens or the body does not reduce to exactly one token.
    /// </summary>
    public bool MoveNextObject()
    {
      var tokens = new List<IToken>();
      while( this.MoveNext( true ) )
      {
        if( this.CurrentToken is CommentToken )
          continue;

        tokens.Add( this.CurrentToken );

        if( IsStartObjectToken( this.CurrentToken ) )
          break;
      }

      // The header loop stops at the first "obj", so a count of three means two tokens came
      // directly before "obj". Any other count, including reaching the end of input, gives false.
      if( tokens.Count != 3 )
        return false;

      var objectNumber = tokens[ 0 ] as NumberToken;
      var generationNumber = tokens[ 1 ] as NumberToken;
      if( (objectNumber == null) || (generationNumber == null) )
        throw new InvalidDataException( "Object number and generation can't be read." );

      var objectReference = new IndirectObjectReference( (long)objectNumber.Data, (ushort)generationNumber.Data );
      tokens.Clear();

      while( this.MoveNext( true ) )
      {
        if( this.CurrentToken is CommentToken )
          continue;

        if( IsEndObjectToken( this.CurrentToken ) )
          break;

        if( IsStartStreamToken( this.CurrentToken ) )
        {
          // Moves the cursor back by the six bytes of the keyword so StreamTokenizer reads from
          // the keyword itself. The token collected just before the keyword is taken as the
          // stream's dictionary.
          this.Seek( m_inputBytesPosition - "stream".Length );
          var streamDictionary = tokens.Last() as DictionaryToken ?? throw new InvalidDataException( "Can't find StreamDictionary for StreamToken." );
          long? streamLength = this.ResolveIndirectStreamLength( streamDictionary.Data );
          var streamToken = StreamTokenizer.GetNextToken( this.InputBytes, ref m_inputBytesPosition, streamDictionary.Data, streamLength, null )
                            ?? throw new InvalidDataException( string.Format( "Can't read the stream of object {0}.", objectReference ) );

          // The stream token replaces everything collected so far, so the dictionary does not
          // remain as a second body token.
          tokens.Clear();
          tokens.Add( streamToken );
          continue;
        }

        tokens.Add( this.CurrentToken );
      }

      // A body with no tokens or several top-level tokens is not treated as one object and gives
      // false.
      if( tokens.Count != 1 )
        return false;

      // The object reference is passed with the token, so decryption can depend on which object it
      // belongs to.
      var data = ( this.Encryption != null ) ? this.Encryption.Decrypt( tokens[ 0 ], objectReference ) : tokens[ 0 ];
      this.CurrentToken = new ObjectToken( objectReference, data );

      return true;
    }

    internal long GetPosition()
    {
      return m_inputBytesPosition;
    }

    /// <summary>
    /// Returns the start index of the last match at or after startIndex, or -1 if there is none.
    /// Each byte is compared with one char of the text, and the cursor is left at the end of the
    /// input. On a mismatch the cursor steps back by the matched count, so a partial match restarts
    /// one byte after where it began. Example: searching "obj" in "oobj" fails at index 1, restarts
    /// there, and finds the match at 3 + 1 - 3 = 1.
    /// </summary>
    internal long GetIndexOf( string textToFind, long startIndex )
    {
      if( string.IsNullOrEmpty( textToFind ) )
        throw new ArgumentNullException( nameof( textToFind ) );

      if( ( startIndex < 0 ) || ( startIndex >= this.InputBytes.Length ) )
        throw new ArgumentOutOfRangeException( "startOffset" );

      m_inputBytesPosition = startIndex;

      int currentIndex = 0;
      long result = -1;
      for( ; m_inputBytesPosition < this.InputBytes.Length; m_inputBytesPosition++ )
      {
        if( this.InputBytes[ m_inputBytesPosition ] == textToFind[ currentIndex ] )
          currentIndex++;
        else
        {
          m_inputBytesPosition -= currentIndex;
          currentIndex = 0;
        }

        if( currentIndex == textToFind.Length )
        {
          // After a match the count resets and scanning continues, so a later match overwrites
          // this result and the last occurrence wins.
          result = (m_inputBytesPosition + 1) - textToFind.Length;
          currentIndex = 0;
        }
      }

      return result;
    }

    static bool IsStartObjectToken( IToken token )
    {
      var operatorToken = token as OperatorToken;
      return ( operatorToken != null ) && ( operatorToken.Data == "obj" );
    }

    static bool IsEndObjectToken( IToken token )
    {
      var operatorToken = token as OperatorToken;
      return ( operatorToken != null ) && ( operatorToken.Data == "endobj" );
    }

    static bool IsStartStreamToken( IToken token )
    {
      var operatorToken = token as OperatorToken;
      return ( operatorToken != null ) && ( operatorToken.Data == "stream" );
    }

    /// <summary>
    /// Works on a caller-owned position, so the scanner's cursor and CurrentToken are untouched.
    /// Comments are skipped and file offsets are not captured.
    /// </summary>
    static bool TryReadNextNonCommentToken( byte[] inputBytes, ref long position, out IToken token )
    {
      while( TokenScanner.TryMoveNext( inputBytes, ref position, out token, true, 0, false ) )
      {
        if( !( token is CommentToken ) )
          return true;
      }

      token = null;
      return false;
    }

    /// <summary>
    /// Returns null when there is no table or dictionary, when Length is missing or direct, or when
    /// the referenced object can't be read. Example: Length "5 0 R" pointing at "5 0 obj 1024
    /// endobj" gives 1024.
    /// </summary>
    long? ResolveIndirectStreamLength( Dictionary<NameToken, IToken> streamDictionary )
    {
      if( ( m_crossReferenceTable == null ) || ( streamDictionary == null ) )
        return null;

      IToken lengthToken;
      if( !streamDictionary.TryGetValue( NameToken.Length, out lengthToken ) )
        return null;

      var lengthReference = lengthToken as IndirectObjectReferenceToken;
      if( lengthReference == null )
        return null;

      IToken valueToken;
      if( !this.TryReadSingleTokenObject( lengthReference.Data, out valueToken ) )
        return null;

      var numberToken = valueToken as NumberToken;
      if( numberToken == null )
        return null;

      double length = numberToken.Data;
      // Only non-negative whole numbers within long range are accepted, so values such as -1 or
      // 12.5 give null.
      if( ( length < 0d ) || ( length != Math.Floor( length ) ) || ( length > long.MaxValue ) )
        return null;

      return (long)length;
    }

    /// <summary>
    /// Reads the object at its table offset and accepts it only when the header numbers match the
    /// reference and exactly one body token is followed by "endobj". Example: "5 0 obj 1 2 endobj"
    /// fails because "2" is found where "endobj" should be.
    /// </summary>
    bool TryReadSingleTokenObject( IndirectObjectReference reference, out IToken token )
    {
      token = null;

      if( reference == null )
        return false;

      long offset;
      if( !m_crossReferenceTable.UsedIndirectObjectReferences.TryGetValue( reference, out offset ) )
        return false;

      if( offset < 0 )
        return false;

      long position = offset;

      IToken objectNumberToken;
      if( !TryReadNextNonCommentToken( this.InputBytes, ref position, out objectNumberToken ) )
        return false;

      var objectNumber = objectNumberToken as NumberToken;
      if( ( objectNumber == null ) || ( (long)objectNumber.Data != reference.ObjectNumber ) )
        return false;

      IToken generationToken;
      if( !TryReadNextNonCommentToken( this.InputBytes, ref position, out generationToken ) )
        return false;

      var generation = generationToken as NumberToken;
      if( ( generation == null ) || ( (ushort)generation.Data != reference.Generation ) )
        return false;

      IToken startObjectToken;
      if( !TryReadNextNonCommentToken( this.InputBytes, ref position, out startObjectToken ) || !IsStartObjectToken( startObjectToken ) )
        return false;

      if( !TryReadNextNonCommentToken( this.InputBytes, ref position, out token ) )
        return false;

      IToken endObjectToken;
      if( !TryReadNextNonCommentToken( this.InputBytes, ref position, out endObjectToken ) || !IsEndObjectToken( endObjectToken ) )
        return false;

      return true;
    }
  }
}
