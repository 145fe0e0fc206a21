/*
 * An immutable value holding the raw character-code bytes of a PDF string operand, with a flag set
 * when they came from a literal string rather than a hex string. Equality and hashing look only at
 * the bytes and ignore IsString, so a literal and a hex string with the same bytes compare equal.
 * ToString shows literal codes as "(text)" decoded as ISO-8859-1, and all other codes as "<hex>".
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    internal readonly struct FontCharacterCodes : IEquatable<FontCharacterCodes>
    {
        internal static readonly FontCharacterCodes Empty = new FontCharacterCodes( new byte[] { }, isString: true );
        /// <summary>
        /// ISO-8859-1 maps each character of the literal to exactly one byte.
        /// </summary>
        internal FontCharacterCodes( StringToken stringToken )
            : this( StringHelper.Iso88591.GetBytes( stringToken?.Data ), isString: true )
        {
        }

        internal FontCharacterCodes( HexadecimalToken hexadecimalToken )
            : this( hexadecimalToken?.DataBytes )
        {
        }

        internal FontCharacterCodes( byte[] data, bool isString = false )
        {
            if( data == null )
                throw new ArgumentNullException( "data" );

            Data = data;
            IsString = isString;
        }

        internal byte[] Data { get; }
        /// <summary>
        /// Also true for a default-constructed value, whose Data is null.
        /// </summary>
        internal bool IsEmpty { get { return ( Data?.Length ?? 0 ) <= 0; } }
        internal bool IsString { get; }

        public override string ToString()
        {
            if( IsEmpty )
                return "()";

            if( TryGetString( out string result ) )
                return "(" + result + ")";

            return "<" + StringHelper.ToHexString( Data ) + ">";
        }

        public static bool operator ==( FontCharacterCodes fontCharacterCodes1, FontCharacterCodes fontCharacterCodes2 )
            => Equals( fontCharacterCodes1, fontCharacterCodes2 );

        public static bool operator !=( FontCharacterCodes fontCharacterCodes1, FontCharacterCodes fontCharacterCodes2 )
            => !( fontCharacterCodes1 == fontCharacterCodes2 );

        /// <summary>
        /// Arrays that are the same reference are equal without comparing contents; otherwise the
        /// byte sequences are compared element by element.
        /// </summary>
        public static bool Equals( FontCharacterCodes fontCharacterCodes1, FontCharacterCodes fontCharacterCodes2 )
        {
            if( ReferenceEquals( fontCharacterCodes1.Data, fontCharacterCodes2.Data ) )
                return true;

            if( fontCharacterCodes1.Data == null || fontCharacterCodes2.Data == null )
                return false;

            if( !fontCharacterCodes1.Data.SequenceEqual( fontCharacterCodes2.Data ) )
                return false;

            return true;
        }

        public bool Equals( FontCharacterCodes other ) => Equals( this, other );

        public override bool Equals( object obj )
        {
            if( obj is FontCharacterCodes )
                return Equals( this, (FontCharacterCodes)obj );

            return false;
        }

        /// <summary>
        /// Starts at 17 and, for each byte, multiplies by 31 and adds the byte, wrapping on
        /// overflow. For example, the bytes {1} give 17 × 31 + 1 = 528. Because only the bytes are
        /// used, hashing stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            if( Data == null )
                return 0;

            int result = 17;
            foreach( byte b in Data )
            {
                result = ( result * 31 ) + b;
            }

            return result;
        }

        /// <summary>
        /// Only codes that came from a literal string produce text; hex-string codes return false.
        /// </summary>
        internal bool TryGetString( out string value )
        {
            if( IsString && Data != null )
            {
                value = StringHelper.Iso88591.GetString( Data );
                return value != null;
            }

            value = null;
            return false;
        }
    }
}
