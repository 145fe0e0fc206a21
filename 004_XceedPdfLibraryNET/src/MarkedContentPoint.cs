/*
 * Represents a marked-content point: a tag name with optional properties marking one spot in the
 * content, carrying the scope already in effect instead of opening a new one.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    // A content item that is a MarkedContentPoint MUST NOT become its own
    // MarkedContentScope, and subsequent content items MUST be tagged with whatever
    // scope was in effect BEFORE the MC Point.
    //
    // Callers MUST use a localized variable for the scope instead of mutating this
    // class's own scope. Assigning a new scope here would accidentally retag content
    // items that follow this MC Point with the wrong scope.
    internal sealed class MarkedContentPoint : IContentItem, ITextItem
    {
        /// <summary>
        /// Only the name is checked; properties and scope may be null.
        /// </summary>
        internal MarkedContentPoint(string name, IToken properties, MarkedContentScope markedContentScope = null)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            Name = name;
            Properties = properties;
            MarkedContentScope = markedContentScope;
        }

        /// <summary>
        /// The explicit interface member returns the same scope the constructor stored.
        /// </summary>
        MarkedContentScope IContentItem.MarkedContentScope => MarkedContentScope;
        internal MarkedContentScope MarkedContentScope { get; }
        internal string Name { get; }
        internal IToken Properties { get; }
    }
}
