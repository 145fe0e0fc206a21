/*
 * Serves as the shared base for every security handler. Two factories pick the concrete handler,
 * one from an opened file's encryption dictionary and one from save options. Encrypt and Decrypt
 * walk a token tree and pass each string's and stream's bytes to the subclass's Core methods. One
 * object reference keys every string and stream beneath the given token, including nested
 * dictionaries, arrays and a stream's own dictionary. Permissions and IsOwnerAuthenticated have
 * private setters, so after construction they change only through SetPermissions and
 * SetIsOwnerAuthenticated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal abstract class Encryption
    {
        /// <summary>
        /// Starts as All, so a handler whose permissions are never set grants everything.
        /// </summary>
        internal Permissions Permissions { get; private set; } = Permissions.All;

        #region Constructors

        /// <summary>
        /// Initializes a new instance without an encryption dictionary.
        /// </summary>
        internal Encryption()
        {
        }

        /// <summary>
        /// Initializes a new instance with the specified encryption dictionary.
        /// </summary>
        internal Encryption( Dictionary<NameToken, IToken> encryptionDictionary )
        {
            if( encryptionDictionary == null )
                throw new ArgumentNullException( "encryptionDictionary" );

            this.EncryptionDictionary = encryptionDictionary;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Holds the dictionary read from the file, or for saving the one a subclass builds; the
        /// saving constructors leave it unset until they assign it.
        /// </summary>
        internal Dictionary<NameToken, IToken> EncryptionDictionary { get; set; }
        internal bool IsOwnerAuthenticated { get; private set; }

        #endregion Properties

        #region Factories


        /// <summary>
        /// Chooses the handler for an opened file from /V, and for /V 5 also from /R. Each branch
        /// validates the dictionary for its handler before constructing it. For example, /V 2 goes
        /// to Rc4Encryption whatever its /R, and Rc4Encryption.ValidateSupportedDictionary then
        /// accepts only /R 2 or 3.
        /// </summary>
        internal static Encryption Create( System.Collections.Generic.Dictionary<NameToken, IToken> dictionary, byte[] documentId, string password )
        {
            if( dictionary == null )
                throw new ArgumentNullException( "dictionary" );

            IToken filter;
            // A non-Standard filter is rejected here, before /V is read.
            if( !dictionary.TryGetValue( NameToken.Filter, out filter ) || NameToken.Standard.Equals( filter ) == false )
                throw new NotSupportedException( "Only Standard PDF encryption is supported." );

            var algorithm = dictionary.TryGetValue( NameToken.V, out var token ) ? token as NumberToken : null;
            if( algorithm == null )
                throw new InvalidDataException( "Encryption algorithm was not found." );

            switch( algorithm.Data )
            {
                case 1:
                case 2:
                    Rc4Encryption.ValidateSupportedDictionary( dictionary );
                    return new Rc4Encryption( dictionary, documentId, password );
                case 4:
                    Aes128Encryption.ValidateSupportedDictionary( dictionary );
                    return new Aes128Encryption( dictionary, documentId, password );

                // /V 5 covers two AES-256 revisions, so /R decides; these two handlers take no
                // document ID.
                case 5:
                    var revisionToken = dictionary.TryGetValue( NameToken.Revision, out token ) ? token as NumberToken : null;
                    if( revisionToken == null )
                        throw new InvalidDataException( "Encryption revision number was not found." );

                    switch( revisionToken.Data )
                    {
                        case 5:
                            Aes256EncryptionBase.ValidateSupportedDictionary( dictionary, 5 );
                            return new Aes256R5Encryption( dictionary, password );
                        case 6:
                            Aes256EncryptionBase.ValidateSupportedDictionary( dictionary, 6 );
                            return new Aes256R6Encryption( dictionary, password );
                        default:
                            throw new NotSupportedException( "AES-256 encryption revision is currently not supported." );
                    }

                default:
                    throw new NotSupportedException( "Encryption algorithm is currently not supported." );
            }
        }

        /// <summary>
        /// Chooses the handler for saving; Rc4_128 and any profile value not listed both produce
        /// 128-bit RC4.
        /// </summary>
        internal static Encryption Create( EncryptionOptions options, byte[] documentId )
        {
            switch( options.Profile )
            {
                case EncryptionProfile.Aes128:
                    return new Aes128Encryption( options, documentId );

                case EncryptionProfile.Aes256_R5:
                    return new Aes256R5Encryption( options );

                case EncryptionProfile.Aes256_R6:
                    return new Aes256R6Encryption( options );

                case EncryptionProfile.Rc4_40:
                    return Rc4Encryption.CreateRc4_40( options, documentId );

                case EncryptionProfile.Rc4_128:
                default:
                    return Rc4Encryption.CreateRc4_128( options, documentId );
            }
        }


        #endregion Factories

        #region Internal methods

        internal abstract byte[] DecryptStringCore( byte[] bytes, IndirectObjectReference reference );
        internal abstract byte[] EncryptStringCore( byte[] bytes, IndirectObjectReference reference );
        internal abstract byte[] DecryptStreamCore( byte[] bytes, IndirectObjectReference reference );
        internal abstract byte[] EncryptStreamCore( byte[] bytes, IndirectObjectReference reference );

        /// <summary>
        /// Decrypt and Encrypt differ only in which pair of Core methods they hand to Transform;
        /// each returns a transformed token rather than the input.
        /// </summary>
        internal IToken Decrypt( IToken token, IndirectObjectReference indirectObjectReference )
        {
            return this.Transform( token, indirectObjectReference, this.DecryptStringCore, this.DecryptStreamCore );
        }

        internal IToken Encrypt( IToken token, IndirectObjectReference indirectObjectReference )
        {
            return this.Transform( token, indirectObjectReference, this.EncryptStringCore, this.EncryptStreamCore );
        }

        internal abstract IList<ObjectToken> Write( Stream stream, PdfDocument pdfDoc, IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions );

        /// <summary>
        /// Replaces the All default; this is the only way to change Permissions after construction.
        /// </summary>
        internal void SetPermissions( Permissions permissions )
        {
            this.Permissions = permissions;
        }

        internal void SetIsOwnerAuthenticated( bool isOwnerAuthenticated )
        {
            this.IsOwnerAuthenticated = isOwnerAuthenticated;
        }
        #endregion Internal Methods

        #region Private methods
        /// <summary>
        /// Recurses through the token tree, rebuilding dictionaries, arrays and streams. It applies
        /// the string delegate to literal and hexadecimal strings and the stream delegate to stream
        /// data; names, numbers and other tokens come back unchanged. A null token returns null
        /// before the argument checks, so a null reference is rejected only when there is a real
        /// token.
        /// </summary>
        private IToken Transform( IToken token, IndirectObjectReference indirectObjectReference,
            Func<byte[], IndirectObjectReference, byte[]> encryptOrDecryptString,
            Func<byte[], IndirectObjectReference, byte[]> encryptOrDecryptStream )
        {
            if( token == null )
                return token;

            if( indirectObjectReference == null )
                throw new ArgumentNullException( "indirectObjectReference" );

            if( encryptOrDecryptString == null )
                throw new ArgumentNullException( "encryptOrDecryptString" );

            if( encryptOrDecryptStream == null )
                throw new ArgumentNullException( "encryptOrDecryptStream" );

            // Dictionary values are transformed, but the keys are copied as they are.
            DictionaryToken dictionaryToken = token as DictionaryToken;
            if( dictionaryToken != null )
            {
                Dictionary<NameToken, IToken> dictionary = new Dictionary<NameToken, IToken>();

                foreach( KeyValuePair<NameToken, IToken> pair in dictionaryToken.Data )
                {
                    IToken value = this.Transform( pair.Value, indirectObjectReference, encryptOrDecryptString, encryptOrDecryptStream );
                    dictionary.Add( pair.Key, value );
                }

                return new DictionaryToken( dictionary );
            }

            StringToken stringToken = token as StringToken;

            if( stringToken != null )
            {
                // ISO-8859-1 maps each character to one byte and back, so characters 0 to 255
                // round-trip exactly. The names encryptedBytes and decryptedBytes fit the decrypt
                // direction, but the same path also serves Encrypt.
                byte[] encryptedBytes = StringHelper.Iso88591.GetBytes( stringToken.Data );
                byte[] decryptedBytes = encryptOrDecryptString( encryptedBytes, indirectObjectReference );
                return new StringToken( StringHelper.Iso88591.GetString( decryptedBytes ) );
            }

            HexadecimalToken hexadecimalToken = token as HexadecimalToken;
            if( hexadecimalToken != null )
            {
                // The hex token's raw bytes are transformed and re-encoded as hex ASCII, and
                // FileStart and FileEnd are carried over from the original token.
                byte[] encryptedBytes = hexadecimalToken.DataBytes;

                byte[] decryptedBytes = encryptOrDecryptString( encryptedBytes, indirectObjectReference );
                return new HexadecimalToken( WriterHelper.ToHexAsciiBytes( decryptedBytes ), hexadecimalToken.FileStart, hexadecimalToken.FileEnd );
            }

            StreamToken streamToken = token as StreamToken;
            if( streamToken != null )
            {
                // The stream dictionary is transformed first, so strings inside it are also
                // processed with this same reference.
                DictionaryToken dict = (DictionaryToken)this.Transform( new DictionaryToken( streamToken.StreamDictionary ), indirectObjectReference, encryptOrDecryptString, encryptOrDecryptStream );
                byte[] encryptedBytes = encryptOrDecryptStream( streamToken.Data, indirectObjectReference );
                // /Length is overwritten with the new byte count because the size can change; for
                // example, 20 plaintext bytes encrypt to 48 under AES. A null result records 0.
                dict.Data[NameToken.Length] = new NumberToken( ( encryptedBytes != null ) ? encryptedBytes.Length : 0 );
                return new StreamToken( dict.Data, encryptedBytes );
            }

            // Array items keep their order, and each is transformed with the same reference.
            ArrayToken arrayToken = token as ArrayToken;
            if( arrayToken != null )
            {
                List<IToken> list = new List<IToken>();

                foreach( IToken itemToken in arrayToken.Data )
                {
                    IToken value = this.Transform( itemToken, indirectObjectReference, encryptOrDecryptString, encryptOrDecryptStream );
                    list.Add( value );
                }

                return new ArrayToken( list );
            }

            return token;
        }
        #endregion Private Methods
    }
}
