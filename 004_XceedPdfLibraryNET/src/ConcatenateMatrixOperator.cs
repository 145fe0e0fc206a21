/*
 * Represents the cm instruction, which carries a six-number matrix to combine with the current
 * transformation. Tokens are read in instruction order and passed to Matrix in its own argument
 * order. ToString writes the matrix back in instruction order, so a parsed 1 0 0 1 100 200 cm
 * prints the same six values in the same places.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class ConcatenateMatrixOperator : PageContentOperator
  {
    internal ConcatenateMatrixOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      // For parsed input, a null list and a wrong count both raise InvalidDataException rather
      // than an argument exception.
      if( ( parameters == null ) || ( parameters.Count != 6 ) )
        throw new System.IO.InvalidDataException( "A cm ConcatenateMatrix must have 6 parameters, ex : 1 0 0 1 100 200 cm." );

      if( !System.Linq.Enumerable.All<IToken>( parameters, p => p is NumberToken ) )
        throw new System.IO.InvalidDataException( "A cm ConcatenateMatrix must have 6 NumberToken parameters." );

      double scaleX = ( ( NumberToken )parameters[ 0 ] ).Data;
      double skewY = ( ( NumberToken )parameters[ 1 ] ).Data;
      double skewX = ( ( NumberToken )parameters[ 2 ] ).Data;
      double scaleY = ( ( NumberToken )parameters[ 3 ] ).Data;
      double translateX = ( ( NumberToken )parameters[ 4 ] ).Data;
      double translateY = ( ( NumberToken )parameters[ 5 ] ).Data;

      // Matrix takes both scales before both skews, so the second token lands in SkewY and the
      // third in SkewX.
      this.Matrix = new Matrix( scaleX, scaleY, skewX, skewY, translateX, translateY );
    }

    /// <summary>
    /// These arguments follow Matrix's order, not the instruction's: scaleX, scaleY, skewX, skewY,
    /// then the translation.
    /// </summary>
    internal ConcatenateMatrixOperator( double scaleX, double scaleY, double skewX, double skewY, double translateX, double translateY )
      : this( new Matrix( scaleX, scaleY, skewX, skewY, translateX, translateY ) )
    {
    }

    internal ConcatenateMatrixOperator( Matrix matrix )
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
      return string.Format( "{0} {1} {2} {3} {4} {5} {6}", matrix.ScaleX, matrix.SkewY, matrix.SkewX, matrix.ScaleY, matrix.TranslateX, matrix.TranslateY, "cm" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitConcatenateMatrixOperator( this );
    }
  }
}
