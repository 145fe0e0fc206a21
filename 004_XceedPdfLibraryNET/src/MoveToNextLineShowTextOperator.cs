/*
 * Represents the ' instruction, which moves to the next line and shows one string. Its text is
 * held as FontCharacterCodes, built from a literal StringToken, from a HexadecimalToken, or from
 * font-encoded text through Create. ToString writes those codes followed by the quote keyword.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class MoveToNextLineShowTextOperator : PageContentOperator
  {
    internal MoveToNextLineShowTextOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new System.ArgumentException( "A ' MoveToNextLineShowTextOperator must have 1 parameters, ex : (Data) '.", "parameters" );

      // Literal strings are tried before hexadecimal ones, and each branch returns at once.
      // Reaching the final throw therefore means the single token was neither kind.
      StringToken stringToken = parameters[ 0 ] as StringToken;
      if( stringToken != null )
      {
        this.CharacterCodes = new FontCharacterCodes( stringToken );
        return;
      }

      HexadecimalToken hexadecimalToken = parameters[ 0 ] as HexadecimalToken;
      if( hexadecimalToken != null )
      {
        this.CharacterCodes = new FontCharacterCodes( hexadecimalToken );
        return;
      }

      throw new System.ArgumentException( @"A "" MoveToNextLineShowTextOperator must have a StringToken or a HexadecimalToken for the text." );
    }

    internal MoveToNextLineShowTextOperator( FontCharacterCodes characterCodes )
    {
      this.CharacterCodes = characterCodes;
    }

    internal FontCharacterCodes CharacterCodes
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.CharacterCodes, "'" );
    }

    /// <summary>
    /// Create turns the text into codes with StringHelper.Encode for the given font before wrapping
    /// them.
    /// </summary>
    internal static MoveToNextLineShowTextOperator Create( Font font, string text )
    {
      return new MoveToNextLineShowTextOperator( StringHelper.Encode( text, font ) );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMoveToNextLineShowTextOperator( this );
    }
  }
}
