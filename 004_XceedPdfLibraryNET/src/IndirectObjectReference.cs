/*
 * Identifies an object by its object number and generation number with value semantics. Two
 * instances are equal exactly when both numbers match, and the == and != operators, both Equals
 * overloads and GetHashCode all follow that rule, so instances can serve as dictionary keys.
 * ToString writes the two numbers separated by a space, for example "12 0".
 */
using System;

namespace Xceed.PdfLibrary.NET
{
    internal sealed class IndirectObjectReference : IEquatable<IndirectObjectReference>
    {
        internal IndirectObjectReference( long objectNumber, ushort generation )
        {
            this.ObjectNumber = objectNumber;
            this.Generation = generation;
        }

        internal ushort Generation { get; }

        internal long ObjectNumber { get; }

        public static bool operator ==( IndirectObjectReference obj1, IndirectObjectReference obj2 )
        {
            return Equals( obj1, obj2 );
        }

        public static bool operator !=( IndirectObjectReference obj1, IndirectObjectReference obj2 )
        {
            return !Equals( obj1, obj2 );
        }

        public static bool Equals( IndirectObjectReference obj1, IndirectObjectReference obj2 )
        {
            // The casts to object compare references and avoid recursing into the overloaded ==
            // operator. This check also returns true when both arguments are null.
            if( ( object )obj1 == ( object )obj2 )
                return true;

            if( ( ( object )obj1 == null ) || ( ( object )obj2 == null ) )
                return false;

            return ( obj1.ObjectNumber == obj2.ObjectNumber )
                && ( obj1.Generation == obj2.Generation );
        }

        public override bool Equals( object obj )
        {
            IndirectObjectReference other = obj as IndirectObjectReference;
            // A null argument or an object of another type gives false before the static
            // comparison runs.
            return ( ( object )other != null ) && Equals( this, other );
        }

        public bool Equals( IndirectObjectReference other )
        {
            return Equals( this, other );
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines both numbers with a 17/31 multiply-add. The unchecked block makes any
                // overflow wrap around instead of throwing, even in a checked build.
                int hash = 17;

                hash = hash * 31 + this.ObjectNumber.GetHashCode();
                hash = hash * 31 + this.Generation.GetHashCode();
                return hash;
            }
        }

        public override string ToString()
        {
            return string.Format( "{0} {1}", this.ObjectNumber, this.Generation );
        }
    }
}
