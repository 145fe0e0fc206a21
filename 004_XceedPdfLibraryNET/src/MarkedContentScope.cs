/*
 * Holds one level of marked-content nesting as an immutable node linked to its parent, so a scope
 * and its Parent chain describe every tag enclosing a piece of content.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class MarkedContentScope
    {
        internal MarkedContentScope(string name, MarkedContentPropertiesDictionary properties, string propertyListName, MarkedContentScope parent)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            Name = name;
            Properties = properties;
            PropertyListName = propertyListName;
            Parent = parent;
        }

        internal string Name { get; }
        internal MarkedContentPropertiesDictionary Properties { get; }
        internal string PropertyListName { get; }
        internal MarkedContentScope Parent { get; }

        /// <summary>
        /// Without a provider a name operand can't be resolved, so Properties is Null while the
        /// name is still kept in PropertyListName.
        /// </summary>
        internal static MarkedContentScope Create(string name, IToken operand, MarkedContentScope parent)
        {
            return Create(name, operand, null, null, parent);
        }

        internal static MarkedContentScope Create(string name, IToken operand, IMarkedContentPropertiesProvider provider, IndirectObjectReference context, MarkedContentScope parent)
        {
            // An inline dictionary operand becomes Properties directly; a name operand is looked
            // up through the provider and also stored as PropertyListName, which the scope walker
            // writes back as the same name. Any other operand gives Null properties and no name.
            MarkedContentPropertiesDictionary properties = MarkedContentPropertiesDictionary.Resolve(operand, provider, context);
            string propertyListName = (operand as NameToken)?.Data;
            return new MarkedContentScope(name, properties, propertyListName, parent);
        }
    }
}
