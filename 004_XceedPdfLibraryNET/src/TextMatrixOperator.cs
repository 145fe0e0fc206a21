/*
 * Represents the Tm instruction, which sets the text matrix from six numbers, as in 1 0 0 1 200
 * 240 Tm. Parsed tokens and the six-double constructor both take values in instruction order and
 * reorder them into Matrix's arguments. ToString writes them back in instruction order.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class TextMatrixOperator : PageContentOperator
  {
    internal TextMatrixOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( parameters.Count != 6 )
        throw new System.ArgumentException( "A Tm TextMatrixOperator must have 6 parameters, ex : 1 0 0 1 200 240 Tm.", "parameters" );

      if( !System.Linq.Enumerable.All<IToken>(parameters, param => param is NumberToken) )
        throw new System.ArgumentException( "A Tm TextMatrixOperator must have 6 number parameters, ex : 1 0 0 1 200 240 Tm.", "parameters" );

      double scaleX = ( ( NumberToken )parameters[ 0 ] ).Data;
      double skewY = ( ( NumberToken )parameters[ 1 ] ).Data;
      double skewX = ( ( NumberToken )parameters[ 2 ] ).Data;
      double scaleY = ( ( NumberToken )parameters[ 3 ] ).Data;
      double translateX = ( ( NumberToken )parameters[ 4 ] ).Data;
      double translateY = ( ( NumberToken )parameters[ 5 ] ).Data;

      // Matrix expects both scales before both skews, so the second token becomes SkewY and the
      // third becomes SkewX.
      this.Matrix = new Matrix( scaleX, scaleY, skewX, skewY, translateX, translateY );
    }

    /// <summary>
    /// Arguments follow the instruction order scaleX, skewY, skewX, scaleY, so new
    /// TextMatrixOperator(1, 0, 0, 1, 200, 240) matches 1 0 0 1 200 240 Tm.
    /// </summary>
    internal TextMatrixOperator( double scaleX, double skewY, double skewX, double scaleY, double translateX, double translateY )
      : this( new Matrix( scaleX, scaleY, skewX, skewY, translateX, translateY ) )
    {
    }

    internal TextMatrixOperator( Matrix matrix )
    {
      if( matrix == null )
        throw new System.ArgumentNullException( "matrix" );

      this.Matrix = matrix;
    }

    internal Matrix Matrix
    {
      get;
    }

    public override string ToString()
    {
      Matrix matrix = this.Matrix;
      return string.Format( "{0} {1} {2} {3} {4} {5} {6}", matrix.ScaleX, matrix.SkewY, matrix.SkewX, matrix.ScaleY, matrix.TranslateX, matrix.TranslateY, "Tm" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitTextMatrixOperator( this );
    }
  }
}
