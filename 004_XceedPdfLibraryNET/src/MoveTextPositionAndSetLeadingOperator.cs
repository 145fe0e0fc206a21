/*
 * Represents the TD instruction, which moves the text position like Td and also sets leading.
 * Parsing and validation come from MoveTextPositionOperator, so its error messages name Td.
 * Visitors receive it through VisitMoveTextPositionAndSetLeadingOperator rather than the Td
 * method.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class MoveTextPositionAndSetLeadingOperator : MoveTextPositionOperator
  {
    internal MoveTextPositionAndSetLeadingOperator( System.Collections.Generic.IList<IToken> parameters )
      : base( parameters )
    {
    }

    internal MoveTextPositionAndSetLeadingOperator( double dx, double dy )
      : base( dx, dy )
    {
    }

    internal MoveTextPositionAndSetLeadingOperator( Point translation )
      : base( translation )
    {
    }

    public override string ToString()
    {
      return string.Format( "{0} {1} {2}", this.Translation.X, this.Translation.Y, "TD" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMoveTextPositionAndSetLeadingOperator( this );
    }
  }
}
