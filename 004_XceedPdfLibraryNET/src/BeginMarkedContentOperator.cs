/*
 * Represents a BMC page content operator that carries only a tag name, built either from a parsed
 * operand list or directly from a name. ToString renders it back as tag then operator, and Accept
 * dispatches to the matching visitor method.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class BeginMarkedContentOperator : PageContentOperator
  {
    /// <summary>
    /// Accepts exactly one operand, which must be a NameToken; its Data becomes Name.
    /// </summary>
    internal BeginMarkedContentOperator( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 1 )
        throw new ArgumentException( "A BMC BeginMarkedContentOperator must have 1 parameter, ex : /Span BMC.", "parameters" );

      var tagToken = parameters[ 0 ] as NameToken;

      if( tagToken == null )
        throw new ArgumentException( "A BMC BeginMarkedContentOperator must start with a NameToken for the tag.", "parameters" );

      this.Name = tagToken.Data;
    }

    internal BeginMarkedContentOperator( string name )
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
      return this.Name + " BMC";
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitBeginMarkedContentOperator( this );
    }
  }
}
