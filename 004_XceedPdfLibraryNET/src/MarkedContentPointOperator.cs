/*
 * Represents an MP marked-content point operator with only a tag name, taken from one NameToken
 * operand or given directly. ToString writes the tag followed by MP, and Accept calls the
 * visitor's matching method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class MarkedContentPointOperator : PageContentOperator
  {
    /// <summary>
    /// Exactly one operand is required, and it must be a NameToken whose Data becomes Name.
    /// </summary>
    internal MarkedContentPointOperator( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new ArgumentException( "A MP MarkedContentPointOperator must have 1 parameter, ex : /Span MP.", "parameters" );

      var tagToken = parameters[ 0 ] as NameToken;

      if( tagToken == null )
        throw new ArgumentException( "A MP MarkedContentPointOperator must start with a NameToken for the tag.", "parameters" );

      this.Name = tagToken.Data;
    }

    internal MarkedContentPointOperator( string name )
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
      return this.Name + " MP";
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitMarkedContentPointOperator( this );
    }
  }
}
