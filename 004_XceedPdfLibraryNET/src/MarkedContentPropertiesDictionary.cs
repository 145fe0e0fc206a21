/*
 * Wraps a marked-content scope's property dictionary, or none, in a small value type. Resolve is
 * the usual entry point: an inline dictionary operand is wrapped, a name is looked up through the
 * provider, and anything else gives Null. Equality compares the wrapped dictionary by reference,
 * so wrappers around equal contents in different dictionaries are unequal.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    internal readonly struct MarkedContentPropertiesDictionary : IEquatable<MarkedContentPropertiesDictionary>
    {
        /// <summary>
        /// Null holds no dictionary, and default(MarkedContentPropertiesDictionary) is identical to
        /// it.
        /// </summary>
        internal static readonly MarkedContentPropertiesDictionary Null;

        private MarkedContentPropertiesDictionary(Dictionary<NameToken, IToken> entries)
        {
            Entries = entries;
        }

        internal Dictionary<NameToken, IToken> Entries { get; }
        internal bool IsNull => Entries == null;
        internal bool HasActualText => Entries != null && Entries.ContainsKey(NameToken.ActualText);

        public static bool operator ==(MarkedContentPropertiesDictionary obj1, MarkedContentPropertiesDictionary obj2)
        {
            return Equals(obj1, obj2);
        }

        public static bool operator !=(MarkedContentPropertiesDictionary obj1, MarkedContentPropertiesDictionary obj2)
        {
            return !(Equals(obj1, obj2));
        }

        public static bool Equals(MarkedContentPropertiesDictionary obj1, MarkedContentPropertiesDictionary obj2)
        {
            // Reference comparison makes Null equal only to other empty wrappers, and GetHashCode
            // uses the same dictionary, so equal wrappers hash alike.
            return System.Object.ReferenceEquals(obj1.Entries, obj2.Entries);
        }

        public bool Equals(MarkedContentPropertiesDictionary other)
        {
            return MarkedContentPropertiesDictionary.Equals(this, other);
        }

        public override bool Equals(object obj)
        {
            if (obj is MarkedContentPropertiesDictionary dict)
                return Equals(this, dict);

            return false;
        }

        public override int GetHashCode()
        {
            return Entries?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// Rejecting null keeps a wrapper built from a dictionary from ever being taken for Null.
        /// </summary>
        internal static MarkedContentPropertiesDictionary Create(Dictionary<NameToken, IToken> entries)
        {
            if (entries == null)
                throw new ArgumentNullException(nameof(entries));

            return new MarkedContentPropertiesDictionary(entries);
        }

        internal static MarkedContentPropertiesDictionary Resolve(IToken operand, IMarkedContentPropertiesProvider provider, IndirectObjectReference context)
        {
            if (operand is DictionaryToken dict)
                return Create(dict.Data);

            // The provider gets the context along with the name; a missing provider or failed
            // lookup falls through to Null.
            if (operand is NameToken name && provider != null && provider.TryGetMarkedContentProperties(name.Data, context, out MarkedContentPropertiesDictionary properties))
                return properties;

            return Null;
        }
    }
}
