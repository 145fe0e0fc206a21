/*
 * Represents a gs operator, which selects a named graphics-state parameter dictionary. It is
 * created from parsed tokens or from a name, printed as the name followed by gs, and dispatched to
 * its visitor method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class GraphicsStateParameterOperator : PageContentOperator
  {
    internal GraphicsStateParameterOperator( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      // A wrong operand count and a non-name operand both raise the same ArgumentException.
      if( parameters.Count != 1 || ! ( parameters[ 0 ] is NameToken ) )
        throw new ArgumentException( "A gs operator must contain one NameToken.", "parameters" );

      NameToken name = ( NameToken )parameters[ 0 ];
      this.Name = name.Data;
    }

    internal GraphicsStateParameterOperator( string name )
    {
      if( name == null )
        throw new ArgumentNullException( "name" );

      this.Name = name;
    }

    internal string Name
    {
      get;
    }

    public override string ToString()
    {
      return this.Name + " gs";
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitGraphicsStateParameterOperator( this );
    }
  }
}
