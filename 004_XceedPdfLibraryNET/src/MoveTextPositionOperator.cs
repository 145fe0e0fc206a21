/*
 * Represents the Td instruction, which offsets the text position by an x and y amount stored as a
 * Point. Parsed tokens, two doubles or a Point all end in the same Translation. The TD form
 * derives from this class and reuses its parsing and storage, overriding only ToString and Accept.
 */
namespace Xceed.PdfLibrary.NET
{
  internal class MoveTextPositionOperator : PageContentOperator
  {
    internal MoveTextPositionOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      // Bad input here raises ArgumentException, not InvalidDataException. Each token is checked
      // on its own, so the message tells which axis was wrong.
      if( parameters.Count != 2 )
        throw new System.ArgumentException( "A Td MoveTextPositionOperator must have 2 parameters, ex : 21 5 Td.", "parameters" );

      NumberToken xToken = parameters[ 0 ] as NumberToken;
      if( xToken == null )
        throw new System.ArgumentException( "A Td MoveTextPositionOperator must contain a NumberToken for the x translation.", "parameters" );

      NumberToken yToken = parameters[ 1 ] as NumberToken;
      if( yToken == null )
        throw new System.ArgumentException( "A Td MoveTextPositionOperator must contain a NumberToken for the y translation.", "parameters" );

      this.Translation = new Point( xToken.Data, yToken.Data );
    }

    internal MoveTextPositionOperator( double dx, double dy )
      : this( new Point( dx, dy ) )
    {
    }

    internal MoveTextPositionOperator( Point translation )
    {
      this.Translation = translation;
    }

    internal Point Translation
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1} {2}", this.Translation.X, this.Translation.Y, "Td" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMoveTextPositionOperator( this );
    }
  }
}
