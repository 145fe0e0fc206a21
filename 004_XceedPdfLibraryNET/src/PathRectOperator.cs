/*
 * Represents the page-content "re" operator, which appends a rectangle to the current path. The
 * token-list constructor reads four numbers in x, y, width, height order. The other constructors
 * all chain to the PdfRectangle constructor, and ToString and Accept serve writing and visiting.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathRectOperator : PageContentOperator
  {
    internal PathRectOperator( IList<IToken> parameters )
    {
      // Exactly four operands are required; a null list or any other count is rejected before
      // NumberToken.ReadNumber is reached.
      if( ( parameters == null ) || ( parameters.Count != 4 ) )
        throw new ArgumentException( "An re PathRectOperator must have 4 parameters, ex : 100 100 50 20 re." );

      double x = NumberToken.ReadNumber( parameters[ 0 ] );
      double y = NumberToken.ReadNumber( parameters[ 1 ] );
      double width = NumberToken.ReadNumber( parameters[ 2 ] );
      double height = NumberToken.ReadNumber( parameters[ 3 ] );
      this.Rect = new PdfRectangle( x, y, width, height );
    }
    internal PathRectOperator( double x, double y, double width, double height )
        : this( new PdfRectangle( x, y, width, height ) )
    {
    }
    internal PathRectOperator( Size size )
        : this( new PdfRectangle( size ) )
    {
    }
    internal PathRectOperator( PdfRectangle rect )
    {
      this.Rect = rect;
    }

    internal PdfRectangle Rect
    {
      get;
    }

    public override string ToString()
    {
      var rect = this.Rect;
      // Operands are written as Left, Top, Width and Height, followed by the "re" keyword.
      return string.Format( "{0} {1} {2} {3} {4}", rect.Left, rect.Top, rect.Width, rect.Height, "re" );
    }
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathRectOperator( this );
    }
  }
}
