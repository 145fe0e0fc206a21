/*
 * Reads, checks and writes the standard security handler's /V 4 /R 4 setup, and encrypts or
 * decrypts each string and stream with AES-128 in CBC mode. For an opened file,
 * ValidateSupportedDictionary runs first. The reading constructor then leaves key recovery to the
 * base class's InitializeStandardSecurityFromDictionary. The saving constructor derives the key
 * and builds a new encryption dictionary. All four Core overrides go through DecryptAesV2 or
 * EncryptAesV2, which key the cipher per object through ComputeObjectKey. ComputeObjectKey reads
 * m_encryptionKey, so that field must already hold the file key. Each encrypted value carries its
 * own random 16-byte IV in front of its ciphertext.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;

namespace Xceed.PdfLibrary.NET
{
    internal class Aes128Encryption : StandardEncryption
    {
        /// <summary>
        /// These are the values the encryption dictionary must carry: /V and /R are both 4, and the
        /// crypt filter key is 16 bytes long.
        /// </summary>
        private const int Algorithm = 4;
        private const int Revision = 4;
        /// <summary>
        /// KeyLength also serves as the shift of 16 in ComputeObjectKey that picks out the third
        /// object-number byte.
        /// </summary>
        private const int KeyLength = 16;

        /// <summary>
        /// This is the opening path; Encryption.Create runs ValidateSupportedDictionary before
        /// calling it, so the base class only sees a layout this class supports.
        /// </summary>
        internal Aes128Encryption( Dictionary<NameToken, IToken> encryptionDictionary, byte[] documentId, string password )
            : base( encryptionDictionary )
        {
            this.InitializeStandardSecurityFromDictionary( encryptionDictionary, documentId, password, "AesV2Encryption" );
        }

        /// <summary>
        /// This is the saving path: no dictionary comes in, and InitializeForSave creates both the
        /// key and EncryptionDictionary.
        /// </summary>
        internal Aes128Encryption( EncryptionOptions options, byte[] documentId )
        {
            this.InitializeForSave( options, documentId );
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure throws, so the exception names the
        /// earliest problem found.
        /// </summary>
        internal static void ValidateSupportedDictionary( Dictionary<NameToken, IToken> encryptionDictionary )
        {
            if( encryptionDictionary == null )
                throw new ArgumentNullException( "encryptionDictionary" );

            IToken token;
            if( !encryptionDictionary.TryGetValue( NameToken.Filter, out token ) || NameToken.Standard.Equals( token ) == false )
                throw new NotSupportedException( "Only Standard PDF encryption is supported." );

            var algorithm = encryptionDictionary.TryGetValue( NameToken.V, out token ) ? token as NumberToken : null;
            if( algorithm == null )
                throw new InvalidDataException( "Encryption algorithm was not found." );
            if( algorithm.Data != Algorithm )
                throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, "AesV2Encryption only supports /V {0}.", Algorithm ) );

            var revisionToken = encryptionDictionary.TryGetValue( NameToken.Revision, out token ) ? token as NumberToken : null;
            if( revisionToken == null )
                throw new InvalidDataException( "Encryption revision number was not found." );
            if( revisionToken.Data != Revision )
                throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, "AesV2Encryption only supports /R {0}.", Revision ) );

            // Only the presence of /O, /U and /P is checked here; their types and contents are not
            // examined.
            if( !encryptionDictionary.ContainsKey( NameToken.Owner ) )
                throw new InvalidDataException( "Encryption owner entry was not found." );
            if( !encryptionDictionary.ContainsKey( NameToken.User ) )
                throw new InvalidDataException( "Encryption user entry was not found." );
            if( !encryptionDictionary.ContainsKey( NameToken.Access ) )
                throw new InvalidDataException( "Encryption access entry was not found." );

            var streamFilterToken = encryptionDictionary.TryGetValue( NameToken.StreamFilter, out token ) ? token as NameToken : null;
            if( streamFilterToken == null )
                throw new NotSupportedException( "AESV2 encryption must define /StmF." );

            var stringFilterToken = encryptionDictionary.TryGetValue( NameToken.StringFilter, out token ) ? token as NameToken : null;
            if( stringFilterToken == null )
                throw new NotSupportedException( "AESV2 encryption must define /StrF." );

            // /StmF and /StrF must name the same crypt filter, so one AESV2 definition covers both
            // strings and streams.
            if( !streamFilterToken.Equals( stringFilterToken ) )
                throw new NotSupportedException( "Only AESV2 crypt filters for both strings and streams are currently supported." );

            var encryptionDictionaryToken = encryptionDictionary.TryGetValue( NameToken.CryptFilter, out token ) ? token as DictionaryToken : null;
            if( encryptionDictionaryToken == null )
                throw new NotSupportedException( "AESV2 encryption must define a /CF dictionary." );

            // The filter name taken from /StmF is looked up inside /CF; for example, /StmF /StdCF
            // needs a /StdCF dictionary inside /CF.
            var cryptFilterToken = encryptionDictionaryToken.Data.TryGetValue( streamFilterToken, out token ) ? token as DictionaryToken : null;
            if( cryptFilterToken == null )
                throw new NotSupportedException( "AESV2 selected crypt filter was not found." );

            var cryptFilterMethodToken = cryptFilterToken.Data.TryGetValue( NameToken.CryptFilterMethod, out token ) ? token as NameToken : null;
            if( cryptFilterMethodToken == null )
                throw new NotSupportedException( "AESV2 crypt filter must define /CFM." );
            if( !cryptFilterMethodToken.Equals( NameToken.AESV2 ) )
                throw new NotSupportedException( "Only /AESV2 crypt filters are supported." );

            // /Length inside the crypt filter is optional; when present it must be 16, the value
            // this class writes there, while the top-level /Length it writes is 128.
            if( cryptFilterToken.Data.TryGetValue( NameToken.Length, out token ) )
            {
                var length = token as NumberToken;
                if( length == null )
                    throw new InvalidDataException( "AESV2 crypt filter /Length must be a number." );
                if( length.Data != KeyLength )
                    throw new NotSupportedException( "AESV2 crypt filter /Length must be 16." );
            }
        }

        internal override byte[] DecryptStringCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.DecryptAesV2( bytes, indirectObjectReference );
        }

        internal override byte[] EncryptStringCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.EncryptAesV2( bytes, indirectObjectReference );
        }

        internal override byte[] DecryptStreamCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.DecryptAesV2( bytes, indirectObjectReference );
        }

        internal override byte[] EncryptStreamCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.EncryptAesV2( bytes, indirectObjectReference );
        }

        /// <summary>
        /// Derives the file key and the /O and /U values from the passwords and the document ID,
        /// then stores the complete dictionary in EncryptionDictionary.
        /// </summary>
        private void InitializeForSave( EncryptionOptions options, byte[] documentId )
        {
            if( options == null )
                throw new ArgumentNullException( "options" );

            byte[] userPasswordBytes = StringHelper.Iso88591.GetBytes( options.UserPassword ?? string.Empty );
            // A missing owner password falls back to the user password, then to empty; for
            // example, UserPassword "a" with no OwnerPassword derives both entries from "a".
            // Passwords are encoded as ISO-8859-1, one byte per character.
            byte[] ownerPasswordBytes = StringHelper.Iso88591.GetBytes( options.OwnerPassword ?? options.UserPassword ?? string.Empty );
            // Permissions become the signed /P value for revision 4, so no flags are masked;
            // masking only happens below revision 3.
            int accessPermissions = options.GetAccessPermissions( Revision );

            byte[] ownerKey;
            byte[] userKey;
            // The file key is written straight into m_encryptionKey, which ComputeObjectKey reads
            // later.
            CreateStandardSecurityEntries( userPasswordBytes, ownerPasswordBytes, documentId,
                Revision, KeyLength, accessPermissions, out m_encryptionKey, out ownerKey, out userKey );

            // This crypt filter, named by StandardCryptFilter, serves both /StmF and /StrF,
            // matching what ValidateSupportedDictionary demands when the file is reopened.
            Dictionary<NameToken, IToken> cryptFilter = new Dictionary<NameToken, IToken>()
            {
                { NameToken.CryptFilterMethod, NameToken.AESV2 },
                { NameToken.Length, new NumberToken( KeyLength  ) },
                { NameToken.AuthEvent, NameToken.DocOpen }
            };

            Dictionary<NameToken, IToken> stdCF = new Dictionary<NameToken, IToken>()
            {
                { NameToken.StandardCryptFilter, new DictionaryToken( cryptFilter ) }
            };

            // /EncryptMetadata is always written as true by this handler.
            this.EncryptionDictionary = new Dictionary<NameToken, IToken>()
            {
                { NameToken.Filter, NameToken.Standard },
                { NameToken.V, new NumberToken( Algorithm ) },
                { NameToken.Revision, new NumberToken( Revision ) },
                { NameToken.Length, new NumberToken( KeyLength * 8 ) },
                { NameToken.Owner, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( ownerKey ) ) },
                { NameToken.User, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( userKey ) ) },
                { NameToken.Access, new NumberToken( accessPermissions ) },
                { NameToken.EncryptMetadata, BooleanToken.True },
                { NameToken.CryptFilter, new DictionaryToken( stdCF ) },
                { NameToken.StreamFilter, NameToken.StandardCryptFilter },
                { NameToken.StringFilter, NameToken.StandardCryptFilter }
            };
        }

        /// <summary>
        /// Splits the input into a leading 16-byte IV and the ciphertext, then decrypts with the
        /// per-object key. Null input returns null, and empty input is returned unchanged. For
        /// example, 48 input bytes give 16 IV bytes and 32 ciphertext bytes, which unpad to between
        /// 16 and 31 plaintext bytes.
        /// </summary>
        private byte[] DecryptAesV2( byte[] bytes, IndirectObjectReference reference )
        {
            if( bytes == null )
                return null;

            if( bytes.Length == 0 )
                return bytes;

            // The reference is required only once there is data to decrypt, because the key
            // depends on it.
            if( reference == null )
                throw new ArgumentNullException( "reference" );

            const int ivLength = 16;
            // If the ciphertext length is not a multiple of 16 or the padding does not check,
            // TransformFinalBlock throws CryptographicException.
            if( bytes.Length < ivLength )
                throw new InvalidDataException( "AESV2 encrypted data must include a 16-byte initialization vector." );

            byte[] initializationVector = new byte[ivLength];
            byte[] encryptedBytes = new byte[bytes.Length - initializationVector.Length];
            Buffer.BlockCopy( bytes, 0, initializationVector, 0, initializationVector.Length );
            Buffer.BlockCopy( bytes, initializationVector.Length, encryptedBytes, 0, encryptedBytes.Length );

            using( Aes aes = Aes.Create() )
            {
                aes.Key = this.ComputeObjectKey( reference );
                aes.IV = initializationVector;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using( ICryptoTransform decryptor = aes.CreateDecryptor() )
                {
                    return decryptor.TransformFinalBlock( encryptedBytes, 0, encryptedBytes.Length );
                }
            }
        }

        /// <summary>
        /// Puts a fresh random IV in front of the PKCS7-padded CBC ciphertext, the layout
        /// DecryptAesV2 expects. Unlike decryption, empty input is still encrypted: 0 bytes become
        /// 16 IV bytes plus one 16-byte padding block, 32 in all, and 20 bytes become 16 + 32 = 48.
        /// </summary>
        private byte[] EncryptAesV2( byte[] bytes, IndirectObjectReference reference )
        {
            if( bytes == null )
                return null;

            if( reference == null )
                throw new ArgumentNullException( "reference" );

            const int ivLength = 16;
            byte[] initializationVector = new byte[ ivLength ];
            // A new random IV on every call means the same plaintext encrypts differently each
            // time; the IV is stored in the clear as the first 16 bytes of the output.
            using( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
            {
                rng.GetBytes( initializationVector );
            }

            using( Aes aes = Aes.Create() )
            {
                aes.Key = this.ComputeObjectKey( reference );
                aes.IV = initializationVector;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using( ICryptoTransform encryptor = aes.CreateEncryptor() )
                {
                    byte[] encryptedBodyBytes = encryptor.TransformFinalBlock( bytes, 0, bytes.Length );
                    byte[] encryptedBytes = new byte[ initializationVector.Length + encryptedBodyBytes.Length ];
                    Buffer.BlockCopy( initializationVector, 0, encryptedBytes, 0, initializationVector.Length );
                    Buffer.BlockCopy( encryptedBodyBytes, 0, encryptedBytes, initializationVector.Length, encryptedBodyBytes.Length );
                    return encryptedBytes;
                }
            }
        }

        /// <summary>
        /// Builds the per-object key from the file key, the low three bytes of the object number,
        /// the low two bytes of the generation (each least significant first) and the four bytes of
        /// "sAlT", hashed with MD5. For a 16-byte file key the input is 25 bytes, and min(16, 16 +
        /// 5) = 16 hash bytes are kept as the AES-128 key.
        /// </summary>
        private byte[] ComputeObjectKey( IndirectObjectReference reference )
        {
            if( reference == null )
                throw new ArgumentNullException( "reference" );

            byte[] bytes = new byte[m_encryptionKey.Length + 9];
            int position = m_encryptionKey.Length;
            Buffer.BlockCopy( m_encryptionKey, 0, bytes, 0, m_encryptionKey.Length );
            bytes[position++] = (byte)reference.ObjectNumber;
            bytes[position++] = (byte)( reference.ObjectNumber >> 8 );
            // Shifting by KeyLength, which is 16, takes bits 16 to 23 of the object number.
            bytes[position++] = (byte)( reference.ObjectNumber >> KeyLength );
            bytes[position++] = (byte)reference.Generation;
            bytes[position++] = (byte)( reference.Generation >> 8 );
            bytes[position++] = (byte)'s';
            bytes[position++] = (byte)'A';
            bytes[position++] = (byte)'l';
            bytes[position++] = (byte)'T';

            using( System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create() )
            {
                md5.ComputeHash( bytes );
                int computedLength = Math.Min( KeyLength, m_encryptionKey.Length + 5 );
                byte[] objectKey = new byte[computedLength];
                Buffer.BlockCopy( md5.Hash, 0, objectKey, 0, computedLength );
                return objectKey;
            }
        }
    }
}
