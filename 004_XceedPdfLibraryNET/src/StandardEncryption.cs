/*
 * Implements the password-based security scheme for PDF documents in both directions. When a
 * document is opened, it recovers the document key from a password plus the dictionary's owner and
 * user strings. When protection is created, it derives those strings and the key from user and
 * owner passwords. InitializeStandardSecurityFromDictionary reads the revision, entries, access
 * flags and optional key length. It then tries the password first as the owner password and then
 * as the user password, storing the resulting key in m_encryptionKey. Both directions share
 * 32-byte padding, an MD5-derived owner key, an MD5-derived document key, and Rc4Cipher passes
 * keyed by XORing with the pass index.
 */
namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Derived types reach the document key through m_encryptionKey; every helper below is static
    /// and keeps no state between calls.
    /// </summary>
    internal abstract class StandardEncryption : Encryption
    {
        /// <summary>
        /// Holds keyLength bytes (5 to 16). In this class it is assigned only in
        /// InitializeStandardSecurityFromDictionary, after a password has been accepted.
        /// </summary>
        protected byte[] m_encryptionKey;
        /// <summary>
        /// 32-byte constant appended to short passwords and used alone for an empty password. It is
        /// also the fixed input hashed or transformed to build the user entry, so changing any byte
        /// would stop existing documents from authenticating.
        /// </summary>
        protected static readonly byte[] PasswordPadding = new byte[]
        {
            0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
            0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
            0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A,
        };

        internal StandardEncryption(System.Collections.Generic.Dictionary<NameToken, IToken> encryptionDictionary)
            : base( encryptionDictionary )
        {
        }

        internal StandardEncryption()
        {
        }

        /// <summary>
        /// Writes nothing and returns an empty list unless a write context supplies the encryption
        /// dictionary reference and the save is a full rewrite. Otherwise it writes one object
        /// holding the current EncryptionDictionary under that reference and returns just that
        /// object.
        /// </summary>
        internal override System.Collections.Generic.IList<ObjectToken> Write( System.IO.Stream stream, PdfDocument pdfDoc, System.Collections.Generic.IList<ObjectToken> existingObjectTokens, SaveOptions saveOptions )
        {
            ObjectToken encryptionDictionaryObjectToken = null;
            System.Collections.Generic.List<ObjectToken> tokens = new System.Collections.Generic.List<ObjectToken>();
            IndirectObjectReference encryptionDictObjectRef = saveOptions?.WriteContext?.EncryptionDictionaryObjectReference;

            // The null-conditional chain sends a null saveOptions or WriteContext here, so the
            // FullRewrite call below never runs on a null saveOptions.
            if( encryptionDictObjectRef == null )
                return tokens;

            if( !saveOptions.FullRewrite() )
                return tokens;

            encryptionDictionaryObjectToken = new ObjectToken( encryptionDictObjectRef, new DictionaryToken( this.EncryptionDictionary ) );
            encryptionDictionaryObjectToken.Write( stream, saveOptions.WriteContext );
            tokens.Add( encryptionDictionaryObjectToken );

            return tokens;
        }

        /// <summary>
        /// Throws InvalidDataException for missing or mistyped required entries and
        /// NotSupportedException for key lengths outside 40 to 128 bits. Throws
        /// InvalidPasswordException when the password matches neither role. A null password is
        /// handled as an empty one.
        /// </summary>
        protected void InitializeStandardSecurityFromDictionary(
            System.Collections.Generic.Dictionary<NameToken, IToken> encryptionDictionary,
            byte[] documentId,
            string password,
            string contextName )
        {
            IToken tmp;
            NumberToken revisionToken;
            NumberToken accessToken;
            byte[] ownerEntry;
            byte[] userEntry;
            double revision;
            uint access;
            // The 5-byte (40-bit) default stays for revision 2, where the Length entry is never
            // read.
            int keyLength = 5;
            bool encryptMetadata = true;
            byte[] passwordBytes;
            byte[] computedEncryptionKey;

            if( encryptionDictionary == null )
                throw new System.ArgumentNullException( "encryptionDictionary" );
            if( documentId == null )
                throw new System.ArgumentNullException( "documentId" );

            if( !encryptionDictionary.TryGetValue( NameToken.Revision, out tmp ) || ( revisionToken = tmp as NumberToken ) == null )
                throw new System.IO.InvalidDataException( "Encryption revision number was not found in " + contextName + "." );

            revision = revisionToken.Data;
            ownerEntry = ReadRequiredBytes( encryptionDictionary, NameToken.Owner, "Encryption owner string was not found in " + contextName + "." );
            userEntry = ReadRequiredBytes( encryptionDictionary, NameToken.User, "Encryption user string was not found in " + contextName + "." );

            if( !encryptionDictionary.TryGetValue( NameToken.Access, out tmp ) || ( accessToken = tmp as NumberToken ) == null )
                throw new System.IO.InvalidDataException( "Encryption access flags was not found in " + contextName + "." );

            // The flags are read as a signed number and cast to unsigned with their bit pattern
            // kept, e.g. -4 becomes 0xFFFFFFFC, so the four bytes fed to the key hash match the
            // stored value.
            access = (uint)( (int)accessToken.Data );
            this.SetPermissions( EncryptionOptions.FromAccessPermissions( (int)access ) );

            // EncryptMetadata is optional and defaults to true; if present it must be a boolean.
            // It changes the key only for revision 4 and above.
            if( encryptionDictionary.TryGetValue( NameToken.EncryptMetadata, out tmp ) )
            {
                var boolToken = tmp as BooleanToken;
                if( boolToken == null )
                    throw new System.IO.InvalidDataException( "Encryption EncryptMetadata should be a BooleanToken in " + contextName + "." );

                encryptMetadata = boolToken.Data;
            }

            if( revision >= 3 )
            {
                if( encryptionDictionary.TryGetValue( NameToken.Length, out tmp ) )
                {
                    NumberToken lengthToken = tmp as NumberToken;
                    if( lengthToken != null )
                        keyLength = (int)lengthToken.Data / 8;
                }

                if( keyLength < 5 || keyLength > 16 )
                    throw new System.NotSupportedException( "Only " + contextName + " encryption keys from 40 to 128 bits are supported." );
            }

            // Each character becomes one byte via ISO-8859-1.
            passwordBytes = StringHelper.Iso88591.GetBytes( password ?? string.Empty );

            // The owner check comes first, so a password valid for both roles grants owner rights.
            if( TryAuthenticateOwnerPassword( passwordBytes, revision, ownerEntry, userEntry, access, documentId, encryptMetadata, keyLength, out computedEncryptionKey ) )
            {
                this.m_encryptionKey = computedEncryptionKey;
                this.SetIsOwnerAuthenticated( true );
                return;
            }

            // Passes false because the raw password still needs padding; the owner path passes
            // true because it recovers an already padded user password.
            if( TryAuthenticateUserPassword( passwordBytes, revision, userEntry, ownerEntry, access, documentId, encryptMetadata, keyLength, false, out computedEncryptionKey ) )
            {
                this.m_encryptionKey = computedEncryptionKey;
                this.SetIsOwnerAuthenticated( false );
                return;
            }

            throw new InvalidPasswordException( "Invalid PDF password." );
        }

        /// <summary>
        /// Builds the owner entry from both passwords, then the document key from the user password
        /// and that owner entry, then the user entry from the key. The order matters because the
        /// key hash includes the owner entry. Metadata is always treated as encrypted here.
        /// </summary>
        protected static void CreateStandardSecurityEntries(
            byte[] userPassword,
            byte[] ownerPassword,
            byte[] documentId,
            int revision,
            int keyLength,
            int access,
            out byte[] encryptionKey,
            out byte[] ownerEntry,
            out byte[] userEntry )
        {
            byte[] ownerKey;

            if( userPassword == null )
                throw new System.ArgumentNullException( "userPassword" );
            if( ownerPassword == null )
                throw new System.ArgumentNullException( "ownerPassword" );
            if( documentId == null )
                throw new System.ArgumentNullException( "documentId" );

            // The owner key depends on the owner password alone.
            ownerKey = ComputeOwnerKey( ownerPassword, revision, keyLength );

            if( revision == 2 )
            {
                ownerEntry = Rc4Cipher.Transform( ownerKey, PadPassword( userPassword ) );
            }
            else
            {
                int i;

                ownerEntry = PadPassword( userPassword );
                for( i = 0; i < 20; i++ )
                {
                    // Each of the 20 passes uses the owner key with every byte XORed by the pass
                    // number 0..19. TryAuthenticateOwnerPassword undoes this by running the passes
                    // from 19 down to 0.
                    ownerEntry = Rc4Cipher.Transform( XorKey( ownerKey, i ), ownerEntry );
                }
            }

            encryptionKey = ComputeEncryptionKey( userPassword, false, revision, ownerEntry, (uint)access, documentId, true, keyLength );

            if( revision == 2 )
            {
                userEntry = Rc4Cipher.Transform( encryptionKey, PasswordPadding );
            }
            else
            {
                int i;

                using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
                {
                    // For revision 3 and above, the user entry starts as the 16-byte MD5 of the
                    // padding constant followed by the document ID. It then gets 20 passes keyed
                    // like the owner entry, but with the document key.
                    md5.TransformBlock( PasswordPadding, 0, PasswordPadding.Length, null, 0 );
                    md5.TransformFinalBlock( documentId, 0, documentId.Length );
                    userEntry = md5.Hash;

                    for( i = 0; i < 20; i++ )
                    {
                        userEntry = Rc4Cipher.Transform( XorKey( encryptionKey, i ), userEntry );
                    }
                }

                // Only the first 16 bytes carry the result and the other 16 stay zero;
                // TryAuthenticateUserPassword compares just those 16 for these revisions.
                byte[] paddedUserEntry = new byte[32];
                System.Array.Copy( userEntry, paddedUserEntry, 16 );
                userEntry = paddedUserEntry;
            }
        }

        /// <summary>
        /// Derives the owner key from the candidate password and decrypts the stored owner entry to
        /// recover the padded user password. It then validates that value as a user password. A
        /// wrong owner password yields bytes that fail the user-entry comparison, so no separate
        /// owner check exists.
        /// </summary>
        private static bool TryAuthenticateOwnerPassword(
            byte[] password,
            double revision,
            byte[] owner,
            byte[] user,
            uint access,
            byte[] documentId,
            bool encryptMetadata,
            int keyLength,
            out byte[] encryptionKey )
        {
            byte[] ownerKey;
            byte[] userPassword;

            encryptionKey = null;
            ownerKey = ComputeOwnerKey( password, revision, keyLength );

            if( revision == 2 )
            {
                userPassword = Rc4Cipher.Transform( ownerKey, owner );
            }
            else
            {
                int i;

                userPassword = owner;
                // Runs the passes in reverse, from 19 down to 0, inverting the order used when the
                // owner entry was built.
                for( i = 19; i >= 0; i-- )
                {
                    userPassword = Rc4Cipher.Transform( XorKey( ownerKey, i ), userPassword );
                }
            }

            // The recovered value is already the 32-byte padded form, so it is marked as padded
            // and not padded again.
            return TryAuthenticateUserPassword( userPassword, revision, user, owner, access, documentId, encryptMetadata, keyLength, true, out encryptionKey );
        }

        /// <summary>
        /// Recomputes the document key from the candidate and rebuilds the expected user entry.
        /// encryptionKey is set even when the check fails, so only the return value tells whether
        /// the key is valid.
        /// </summary>
        private static bool TryAuthenticateUserPassword(
            byte[] password,
            double revision,
            byte[] user,
            byte[] owner,
            uint access,
            byte[] documentId,
            bool encryptMetadata,
            int keyLength,
            bool passwordIsAlreadyPadded,
            out byte[] encryptionKey )
        {
            encryptionKey = ComputeEncryptionKey( password, passwordIsAlreadyPadded, revision, owner, access, documentId, encryptMetadata, keyLength );

            if( revision == 2 )
            {
                // Revision 2 compares all 32 bytes of the transformed padding constant against the
                // stored user entry.
                return BytesEqual( Rc4Cipher.Transform( encryptionKey, PasswordPadding ), user, 32 );
            }

            using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
            {
                int i;
                byte[] result;

                md5.TransformBlock( PasswordPadding, 0, PasswordPadding.Length, null, 0 );
                md5.TransformFinalBlock( documentId, 0, documentId.Length );
                result = md5.Hash;

                for( i = 0; i < 20; i++ )
                {
                    result = Rc4Cipher.Transform( XorKey( encryptionKey, i ), result );
                }

                // Only the first 16 bytes are compared, because only the hash part of a revision
                // 3+ user entry is reproduced here.
                return BytesEqual( result, user, 16 );
            }
        }

        /// <summary>
        /// Accepts a literal string token or a hexadecimal token; any other type throws
        /// InvalidDataException. A literal string is converted with ISO-8859-1, mapping each
        /// character code 0-255 to the same byte value. A hexadecimal token returns its raw bytes.
        /// </summary>
        protected static byte[] ReadRequiredBytes( System.Collections.Generic.Dictionary<NameToken, IToken> encryptionDictionary, NameToken key, string missingMessage )
        {
            IToken token;

            if( encryptionDictionary == null )
                throw new System.ArgumentNullException( "encryptionDictionary" );
            if( !encryptionDictionary.TryGetValue( key, out token ) )
                throw new System.IO.InvalidDataException( missingMessage );

            StringToken stringToken = token as StringToken;
            if( stringToken != null )
                return StringHelper.Iso88591.GetBytes( stringToken.Data );

            HexadecimalToken hexadecimalToken = token as HexadecimalToken;
            if( hexadecimalToken != null )
                return hexadecimalToken.DataBytes;

            throw new System.IO.InvalidDataException( "Encryption " + key.Data + " has invalid type in Rc4Encryption." );
        }

        /// <summary>
        /// Returns false if either array is null or shorter than count. Otherwise it ORs together
        /// the XOR of every byte pair and tests for zero, so all count bytes are examined rather
        /// than stopping at the first difference.
        /// </summary>
        private static bool BytesEqual( byte[] left, byte[] right, int count )
        {
            int i;
            int result = 0;

            if( left == null || right == null || left.Length < count || right.Length < count )
                return false;

            for( i = 0; i < count; i++ )
            {
                result |= left[ i ] ^ right[ i ];
            }

            return result == 0;
        }

        /// <summary>
        /// Yields 32 bytes: a password of 32 or more bytes is truncated, and a shorter one is
        /// followed by the first 32 - n bytes of the constant. For example, a 5-byte password takes
        /// padding bytes 0-26. Null or empty returns the shared PasswordPadding array itself, so
        /// callers must not modify the result.
        /// </summary>
        private static byte[] PadPassword( byte[] password )
        {
            byte[] result;

            if( password == null || password.Length == 0 )
                return PasswordPadding;

            result = new byte[ PasswordPadding.Length ];
            {
                int passwordLength = password.Length;

                if( passwordLength >= PasswordPadding.Length )
                {
                    System.Array.Copy( password, result, PasswordPadding.Length );
                    return result;
                }

                int padLength = PasswordPadding.Length - passwordLength;
                System.Array.Copy( password, 0, result, 0, passwordLength );
                System.Array.Copy( PasswordPadding, 0, result, passwordLength, padLength );
            }

            return result;
        }

        /// <summary>
        /// Computes the MD5 of the padded password, rehashed 50 more times for revision 3 and
        /// above, and truncates it to keyLength bytes. keyLength cannot exceed 16, the MD5 digest
        /// size.
        /// </summary>
        private static byte[] ComputeOwnerKey( byte[] password, double revision, int keyLength )
        {
            byte[] paddedPassword;
            byte[] key;

            if( password == null )
                throw new System.ArgumentNullException( "password" );

            paddedPassword = PadPassword( password );

            using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
            {
                byte[] result = md5.ComputeHash( paddedPassword );
                int i;

                if( revision >= 3 )
                {
                    for( i = 0; i < 50; i++ )
                    {
                        result = md5.ComputeHash( result );
                    }
                }

                key = new byte[ keyLength ];
                System.Array.Copy( result, key, keyLength );
            }

            return key;
        }

        /// <summary>
        /// Hashes, in this order: the padded password, the owner entry, the access flags as four
        /// little-endian bytes and the document ID. For revision 4+ with unencrypted metadata it
        /// then adds four 0xFF bytes. Any change to the order or byte layout gives a different key.
        /// </summary>
        private static byte[] ComputeEncryptionKey(
            byte[] password,
            bool passwordIsAlreadyPadded,
            double revision,
            byte[] owner,
            uint access,
            byte[] documentId,
            bool encryptMetadata,
            int keyLength )
        {
            byte[] paddedPassword = passwordIsAlreadyPadded ? password : PadPassword( password );

            using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
            {
                // Low byte first, e.g. access 0xFFFFFFFC gives FC FF FF FF.
                byte[] permissionBytes = new byte[]
                {
                    (byte)access,
                    (byte)( access >> 8 ),
                    (byte)( access >> 16 ),
                    (byte)( access >> 24 )
                };
                byte[] result;
                byte[] key;
                int i;

                md5.TransformBlock( paddedPassword, 0, paddedPassword.Length, null, 0 );
                md5.TransformBlock( owner, 0, owner.Length, null, 0 );
                md5.TransformBlock( permissionBytes, 0, permissionBytes.Length, null, 0 );
                md5.TransformBlock( documentId, 0, documentId.Length, null, 0 );

                if( revision >= 4 && !encryptMetadata )
                {
                    byte[] metadataMarker = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
                    md5.TransformBlock( metadataMarker, 0, metadataMarker.Length, null, 0 );
                }

                // The empty final block closes the running hash so md5.Hash can be read.
                md5.TransformFinalBlock( new byte[ 0 ], 0, 0 );

                key = new byte[ keyLength ];
                if( revision >= 3 )
                {
                    result = md5.Hash;

                    using( System.Security.Cryptography.MD5 md5_50 = System.Security.Cryptography.MD5.Create() )
                    {
                        for( i = 0; i < 50; i++ )
                        {
                            // Each of the 50 rounds hashes only the first keyLength bytes of the
                            // previous digest (5 bytes for a 40-bit key), not all 16.
                            result = md5_50.ComputeHash( result, 0, keyLength );
                        }
                    }

                    System.Array.Copy( result, 0, key, 0, keyLength );
                }
                else
                {
                    // Revision 2 takes the first keyLength bytes of the single digest directly.
                    System.Array.Copy( md5.Hash, 0, key, 0, keyLength );
                }

                return key;
            }
        }

        /// <summary>
        /// Returns a new array and leaves the input key untouched; only the low 8 bits of value
        /// affect each byte.
        /// </summary>
        private static byte[] XorKey( byte[] key, int value )
        {
            if( key == null )
                throw new System.ArgumentNullException( "key" );

            byte[] result = new byte[ key.Length ];
            for( int i = 0; i < key.Length; i++ )
            {
                result[ i ] = (byte)( key[ i ] ^ value );
            }

            return result;
        }

    }
}
