/*
 * Represents the Tw instruction, which sets the extra space added to each space character, as in 5
 * Tw. The spacing comes from one NumberToken or a plain double, without range checks. ToString
 * writes it followed by Tw.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class WordSpacingOperator : PageContentOperator
  {
    internal WordSpacingOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( parameters == null )
        throw new System.ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new System.ArgumentException( "A Tw WordSpacingOperator must have 1 parameter, ex : 5 Tw.", "parameters" );

      // Bad parsed input raises ArgumentException naming the parameters argument.
      NumberToken numberToken = parameters[ 0 ] as NumberToken;
      if( numberToken == null )
        throw new System.ArgumentException( "A Tw WordSpacingOperator must contain a NumberToken for the spacing.", "parameters" );

      this.Spacing = numberToken.Data;
    }

    internal WordSpacingOperator( double value )
    {
      this.Spacing = value;
    }

    internal double Spacing
    {
      get;
    }

    public override string ToString()
    {
      return string.Format( "{0} {1}", this.Spacing, "Tw" );
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitWordSpacingOperator( this );
    }
  }
}
