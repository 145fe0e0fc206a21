/*
 * Holds the miter limit operand of the M operator, read from exactly one numeric token or given
 * directly, and writes it back as the value followed by M.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PathLineMiterLimitOperator : PageContentOperator
  {
    internal PathLineMiterLimitOperator( IList<IToken> parameters )
    {
      if( ( parameters == null ) || ( parameters.Count != 1 ) )
        throw new InvalidDataException( String.Format( "A {0} PathLineMiterLimit must have 1 parameter, ex : 10 {0}.", "M" ) );

      // Values below 1 are raised to 1 in both constructors, so an operand of 0.5 or a negative
      // one is stored as 1 and ToString writes 1 M.
      this.MiterLimit = Math.Max( 1d, NumberToken.ReadNumber( parameters[ 0 ] ) );
    }

    internal PathLineMiterLimitOperator( Double miterLimit )
    {
      this.MiterLimit = Math.Max( 1d, miterLimit );
    }

    internal Double MiterLimit
    {
      get;
    }

    public override String ToString()
    {
      return String.Format( "{0} {1}", this.MiterLimit, "M" );
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPathLineMiterLimitOperator( this );
    }
  }
}
