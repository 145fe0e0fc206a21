/*
 * Represents a DP marked-content point operator: a tag name plus a properties operand that is
 * either an inline dictionary or a name. It can be built from parsed operands, from a name and any
 * token, or from a name and a raw dictionary that gets wrapped in a DictionaryToken. ToString
 * writes tag, properties and DP, and Accept dispatches to the visitor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class PropertiesMarkedContentPointOperator : PageContentOperator
  {
    internal PropertiesMarkedContentPointOperator( IList<IToken> parameters )
    {
      if( parameters == null )
        throw new ArgumentNullException( "parameters" );

      if( parameters.Count != 2 )
        throw new ArgumentException( "A DP PropertiesMarkedContentPointOperator must have 2 parameters, ex : /Span <</PropertyKey value..>> DP.", "parameters" );

      var tagToken = parameters[ 0 ] as NameToken;

      if( tagToken == null )
        throw new ArgumentException( "A DP PropertiesMarkedContentPointOperator must start with a NameToken for the tag.", "parameters" );

      // In PDF content-stream syntax the second operand is an inline dictionary or a name
      // referring to a properties resource; any other token is rejected.
      if( ! ( parameters[ 1 ] is DictionaryToken ) && ! ( parameters[ 1 ] is NameToken ) )
        throw new ArgumentException( "A DP PropertiesMarkedContentPointOperator must contain a DictionaryToken or a NameToken for the properties.", "parameters" );

      this.Name = tagToken.Data;
      this.Properties = parameters[ 1 ];
    }

    /// <summary>
    /// This overload does not check the token's kind, so any non-null token is stored.
    /// </summary>
    internal PropertiesMarkedContentPointOperator( string name, IToken properties )
    {
      if( name == null )
        throw new ArgumentNullException( "name" );

      if( properties == null )
        throw new ArgumentNullException( "properties" );

      this.Name = name;
      this.Properties = properties;
    }

    internal PropertiesMarkedContentPointOperator( string name, Dictionary<NameToken, IToken> properties )
      : this( name, new DictionaryToken( properties ) )
    {
    }

    internal string Name
    {
      get;
    }

    internal IToken Properties
    {
      get;
    }

    public override string ToString()
    {
      // The properties part comes from the token's own ToString.
      return string.Format( "{0} {1} {2}", this.Name, this.Properties, "DP" );
    }

    [DebuggerStepThrough]
    internal override void Accept( IPageContentOperatorVisitor visitor )
    {
      visitor.VisitPropertiesMarkedContentPointOperator( this );
    }
  }
}
