/*
 * Holds an inline image from a content stream: its key/value dictionary and its raw data bytes,
 * both required to be non-null. ToString prints a fixed placeholder rather than the content, and
 * Accept hands the operator to the visitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class InlineImageOperator : PageContentOperator
  {
    internal InlineImageOperator( Dictionary<NameToken, IToken> dictionary, byte[] data )
    {
      if( dictionary == null )
        throw new ArgumentNullException( "dictionary" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      this.Dictionary = dictionary;
      this.Data = data;
    }

    internal byte[] Data
    {
      get;
    }

    internal Dictionary<NameToken, IToken> Dictionary
    {
      get;
    }

    public override string ToString()
    {
      return "BI..ID..EI";
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitInlineImageOperator( this );
    }
  }
}
