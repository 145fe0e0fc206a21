/*
 * Represents the BDC operator, a tag name plus properties given as either an inline dictionary or
 * a name token. It is built from parsed operands, whose count and token types are checked, or
 * directly from a name and a token or dictionary. ToString writes the operands followed by the
 * operator, and Accept dispatches to the visitor.
 */
using System.Diagnostics;
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
	internal sealed class BeginPropertiesMarkedContentOperator : PageContentOperator
	{
		internal BeginPropertiesMarkedContentOperator(IList<IToken> parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException(nameof(parameters));

			// A BDC tag requires 2 parameters (1 for the BDC tag and a dictionary) ex : Artifact << /PropertyKey value..>> BDC
			if (parameters.Count != 2)
				throw new ArgumentException("A BDC BeginPropertiesMarkedContentOperator must have 2 parameters, ex : Artifact <</PropertyKey value..>> BDC.", nameof(parameters));

			// The first operand must be a name token; its Data becomes the tag name.
			NameToken keyName = parameters[0] as NameToken;
			if (keyName == null)
				throw new ArgumentException("A BDC BeginPropertiesMarkedContentOperator must start with a NameToken for the name Identifier.", nameof(parameters));

			// The second operand is kept as the token itself, whether dictionary or name.
			if ((!(parameters[1] is DictionaryToken)) && (!(parameters[1] is NameToken)))
				throw new ArgumentException("A BDC BeginPropertiesMarkedContentOperator must contain a DictionaryToken or a NameToken for the properties.", nameof(parameters));

			Name = keyName.Data;
			Properties = parameters[1];
		}

		internal BeginPropertiesMarkedContentOperator(string name, IToken properties)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));

			if (properties == null)
				throw new ArgumentNullException(nameof(properties));

			Name = name;
			Properties = properties;
		}

		internal BeginPropertiesMarkedContentOperator(string name, Dictionary<NameToken, IToken> properties)
			: this(name, new DictionaryToken(properties))
		{
		}

		internal string Name { get; }
		internal IToken Properties { get; }

		public override string ToString()
		{
			// The output depends on the properties token's own ToString.
			return string.Format("{0} {1} {2}", Name, Properties, "BDC");
		}

		[DebuggerStepThrough()]
		internal override void Accept(IPageContentOperatorVisitor visitor)
		{
			visitor.VisitBeginPropertiesMarkedContentOperator(this);
		}
	}
}
