/*
 * Represents the TL instruction, which sets the leading, the vertical distance used when moving to
 * the next text line, as in 14 TL. The value comes from one NumberToken or a plain double and is
 * written back as the number followed by TL.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class TextLeadingOperator : PageContentOperator
  {
    internal TextLeadingOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      // A null list and a wrong count both raise InvalidDataException.
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new System.IO.InvalidDataException( "A TL TextLeadingOperator must have 1 parameter, ex : 14 TL." );

      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new System.IO.InvalidDataException( "A TL TextLeadingOperator must have 1 number parameter, ex : 14 TL." );

      this.Leading = numberToken.Data;
    }

    internal TextLeadingOperator( double leading )
    {
      this.Leading = leading;
    }

    internal double Leading
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.Leading, "TL" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitTextLeadingOperator( this );
    }
  }
}
