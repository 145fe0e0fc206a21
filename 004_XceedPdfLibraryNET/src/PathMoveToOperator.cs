/*
 * Represents the page-content move-to operator, which starts a new subpath at a point. It is built
 * either from two parsed operand tokens or directly from a Point, and exposes that Point. ToString
 * writes it back as the point followed by "m", and Accept hands it to a visitor.
 */
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathMoveToOperator : PageContentOperator
  {
    internal PathMoveToOperator( IList<IToken> parameters )
    {
      // The operand count is checked before any indexing, so a null or wrongly sized list fails
      // with a clear message instead of an index error.
      if( ( parameters == null ) || ( parameters.Count != 2 ) )
        throw new InvalidDataException( "A m PathMoveToOperator must have 2 parameters, ex : 100 200 m." );

      // The "as" cast yields null for any token that is not a NumberToken, so each operand gets
      // its own message.
      NumberToken xToken = parameters[ 0 ] as NumberToken;
      if( xToken == null )
        throw new InvalidDataException( "A m PathMoveToOperator must contain a NumberToken for the x." );

      NumberToken yToken = parameters[ 1 ] as NumberToken;
      if( yToken == null )
        throw new InvalidDataException( "A m PathMoveToOperator must contain a NumberToken for the y." );

      this.Position = new Point( xToken.Data, yToken.Data );
    }
    internal PathMoveToOperator( Point position )
    {
      this.Position = position;
    }

    internal Point Position
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.Position, "m" );
    }
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathMoveToOperator( this );
    }
  }
}
