/*
 * Guesses a content-type string from the leading bytes of a buffer, and checks whether a string
 * has a type/subtype shape. GetMimeType compares at most the first eight bytes against an ordered
 * signature table and returns the first match. When nothing matches, it falls back to a
 * text-or-binary test.
 */
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary
{
    internal static class MimeTypesUtils
    {
        /// <summary>
        /// Throws for null. Only the first eight bytes are examined, so a signature longer than
        /// eight could never match. An empty array matches no signature and then passes the All
        /// test vacuously, so it yields "text/plain".
        /// </summary>
        internal static string GetMimeType( byte[] bytes )
        {
            if( bytes == null )
                throw new System.ArgumentNullException( "bytes" );

            IEnumerable<byte> slice = bytes.Take( 8 );

            foreach( MimeType mimeType in MimeTypes )
            {
                // A buffer shorter than the signature yields fewer bytes than the signature, so
                // SequenceEqual returns false rather than throwing. The first matching entry wins,
                // which makes the table's order significant.
                if( slice.Take( mimeType.Bytes.Length ).SequenceEqual( mimeType.Bytes ) )
                    return mimeType.Value;
            }

            // Reached only when no signature matched: the result is text/plain when every examined
            // byte falls inside the two ranges tested, and generic binary otherwise.
            if( slice.All( b => ( b >= 0x09 && b <= 0x0D ) || ( b >= 0x20 && b <= 0x7E ) ) )
                return "text/plain";

            return "application/octet-stream";
        }

        /// <summary>
        /// Requires exactly one slash and two non-empty parts made of letters, digits and the
        /// characters - _ + and the period. "image/png" passes, while "text/" (empty second part)
        /// and "a/b/c" (three parts) fail. char.IsLetterOrDigit also accepts non-ASCII letters.
        /// </summary>
        internal static bool IsValidMimeType( string value )
        {
            if( string.IsNullOrEmpty( value ) )
                return false;

            string[] parts = value.Split( new char[] { '/' } );

            if( parts.Length != 2 )
                return false;

            return parts.All( part => part.Length > 0
                && part.All( character => char.IsLetterOrDigit( character )
                || character == '-'
                || character == '_'
                || character == '+'
                || character == '.' ) );
        }

        /// <summary>
        /// Searched in declaration order. The four-byte entry mapped to text/csv shares its first
        /// three bytes with the text/plain entry after it, so it must stay before that entry or it
        /// would never match.
        /// </summary>
        private static readonly IList<MimeType> MimeTypes = new List<MimeType>
        {
            new MimeType( new byte[] { 0x25, 0x50, 0x44, 0x46 }, "application/pdf" ),
            new MimeType( new byte[] { 0x89, 0x50, 0x4E, 0x47 }, "image/png" ),
            new MimeType( new byte[] { 0xFF, 0xD8, 0xFF }, "image/jpeg" ),
            new MimeType( new byte[] { 0x50, 0x4B, 0x03, 0x04 }, "application/zip" ),
            new MimeType( new byte[] { 0x47, 0x49, 0x46, 0x38 }, "image/gif" ),
            new MimeType( new byte[] { 0x42, 0x4D }, "image/bmp" ),
            new MimeType( new byte[] { 0x7B, 0x0D, 0x0A, 0x22 }, "application/json" ),
            new MimeType( new byte[] { 0x3C, 0x3F, 0x78, 0x6D }, "application/xml" ),
            new MimeType( new byte[] { 0xEF, 0xBB, 0xBF, 0x22 }, "text/csv" ),
            new MimeType( new byte[] { 0xEF, 0xBB, 0xBF }, "text/plain" ),
            new MimeType( new byte[] { 0xFF, 0xFE }, "text/plain" ),
            new MimeType( new byte[] { 0xFE, 0xFF }, "text/plain" ),
        };

        /// <summary>
        /// Immutable pairing of a signature prefix with the type string it maps to.
        /// </summary>
        private struct MimeType
        {
            public MimeType( byte[] bytes, string value )
            {
                Bytes = bytes;
                Value = value;
            }

            public byte[] Bytes { get; }
            public string Value { get; }
        }
    }
}
