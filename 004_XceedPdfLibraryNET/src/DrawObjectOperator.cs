/*
 * Represents the Do instruction, which names a saved object to draw, as in /XF1 Do. The name comes
 * either from a single NameToken or from a non-empty string. ToString appends Do to the stored
 * name exactly as it is.
 */
namespace Xceed.PdfLibrary.NET
{
  internal sealed class DrawObjectOperator : PageContentOperator
  {
    internal DrawObjectOperator( System.Collections.Generic.IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new System.IO.InvalidDataException( "A Do DrawObjectOperator must have 1 parameter, ex : /XF1 Do." );

      // A token of any other kind, such as a number, is rejected with InvalidDataException.
      NameToken nameToken = parameters[ 0 ] as NameToken;
      if( nameToken == null )
        throw new System.IO.InvalidDataException( "A Do DrawObjectOperator must contain a NameToken." );

      this.DrawObjectName = nameToken.Data;
    }

    internal DrawObjectOperator( string drawObjectName )
    {
      if( drawObjectName == null )
        throw new System.ArgumentNullException( "drawObjectName" );

      if( string.IsNullOrEmpty( drawObjectName ) )
        throw new System.ArgumentException( "The object name must be non-empty", "drawObjectName" );

      this.DrawObjectName = drawObjectName;
    }

    internal string DrawObjectName
    {
      get;
    }

    public override string ToString()
    {
      // Any prefix the name carries is written unchanged, and nothing is added before it.
      return this.DrawObjectName + " Do";
    }

    [System.Diagnostics.DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitDrawObjectOperator( this );
    }
  }
}
