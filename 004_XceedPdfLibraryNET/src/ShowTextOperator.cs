/*
 * Represents the Tj instruction, which shows a single string with the current font. The string is
 * held as FontCharacterCodes, built from a literal or hexadecimal token when parsing, or from text
 * encoded for a font through Create. ToString writes the codes followed by Tj.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class ShowTextOperator : PageContentOperator
  {
    internal ShowTextOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new System.ArgumentException( "A Tj ShowTextOperator must have 1 parameters, ex : (Data) Tf.", "parameters" );

      // A literal StringToken is checked before the hexadecimal case, and each branch returns
      // immediately. The final throw therefore means the token was some other kind, such as a
      // number or an array.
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

      throw new System.ArgumentException( "A Tj ShowTextOperator must start with a StringToken or a HexadecimalToken for the text.", "parameters" );
    }

    internal ShowTextOperator( FontCharacterCodes characterCodes )
    {
      this.CharacterCodes = characterCodes;
    }

    internal FontCharacterCodes CharacterCodes
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.CharacterCodes, "Tj" );
    }

    internal static ShowTextOperator Create( Font font, string text )
    {
      return new ShowTextOperator( StringHelper.Encode( text, font ) );
    }

    /// <summary>
    /// This overload only wraps codes that are already encoded.
    /// </summary>
    internal static ShowTextOperator Create( FontCharacterCodes characterCodes )
    {
      return new ShowTextOperator( characterCodes );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitShowTextOperator( this );
    }
  }
}
