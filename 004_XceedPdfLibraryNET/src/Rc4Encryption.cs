/*
 * Handles the standard security handler with RC4: 40-bit keys under /V 1 /R 2 and 128-bit keys
 * under /V 2 /R 3. Opened files go through ValidateSupportedDictionary and the reading
 * constructor, which leaves key recovery to the base class. Files being saved go through
 * CreateRc4_40 or CreateRc4_128, which fix the algorithm, revision and key length, then build the
 * dictionary. All four Core methods call TransformRc4, which derives a per-object key from
 * m_encryptionKey and the object reference and runs Rc4Cipher over the bytes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
    internal class Rc4Encryption : StandardEncryption
    {
        /// <summary>
        /// Each profile pairs a /V, an /R and a key length in bytes: 5 bytes is 40 bits and 16
        /// bytes is 128 bits.
        /// </summary>
        private const int Rc4_40_Algorithm = 1;
        private const int Rc4_40_Revision = 2;
        private const int Rc4_40_KeyLength = 5;

        private const int Rc4_128_Algorithm = 2;
        private const int Rc4_128_Revision = 3;
        private const int Rc4_128_KeyLength = 16;

        /// <summary>
        /// These are set by the saving constructor and read when InitializeForSave builds the
        /// dictionary.
        /// </summary>
        private readonly int m_algorithm;
        private readonly int m_revision;
        private readonly int m_keyLength;

        internal Rc4Encryption( Dictionary<NameToken, IToken> encryptionDictionary, byte[] documentId, string password )
            : base( encryptionDictionary )
        {
            InitializeStandardSecurityFromDictionary( encryptionDictionary, documentId, password, "Rc4Encryption" );
        }

        /// <summary>
        /// Both factory methods share this constructor. The fields are assigned before
        /// InitializeForSave because it reads m_algorithm, m_revision and m_keyLength to fill /V,
        /// /R and /Length.
        /// </summary>
        private Rc4Encryption( EncryptionOptions options, byte[] documentId, int algorithm, int revision, int keyLength )
        {
            m_algorithm = algorithm;
            m_revision = revision;
            m_keyLength = keyLength;

            InitializeForSave( options, documentId, m_revision, m_keyLength );
        }

        internal static Rc4Encryption CreateRc4_40( EncryptionOptions options, byte[] documentId )
        {
            return new Rc4Encryption( options, documentId, Rc4_40_Algorithm, Rc4_40_Revision, Rc4_40_KeyLength );
        }

        internal static Rc4Encryption CreateRc4_128( EncryptionOptions options, byte[] documentId )
        {
            return new Rc4Encryption( options, documentId, Rc4_128_Algorithm, Rc4_128_Revision, Rc4_128_KeyLength );
        }

        /// <summary>
        /// /V 1 or 2 and /R 2 or 3 are checked separately, so any pairing of them passes; /O, /U
        /// and /P are only checked for presence.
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
                throw new System.IO.InvalidDataException( "Encryption algorithm was not found." );
            if( algorithm.Data != Rc4_40_Algorithm && algorithm.Data != Rc4_128_Algorithm )
                throw new NotSupportedException( "Rc4Encryption only supports /V 1 and /V 2." );

            var revisionToken = encryptionDictionary.TryGetValue( NameToken.Revision, out token ) ? token as NumberToken : null;
            if( revisionToken == null )
                throw new System.IO.InvalidDataException( "Encryption revision number was not found." );
            if( revisionToken.Data != Rc4_40_Revision && revisionToken.Data != Rc4_128_Revision )
                throw new NotSupportedException( "Rc4Encryption only supports /R 2 and /R 3." );

            if( !encryptionDictionary.ContainsKey( NameToken.Owner ) )
                throw new System.IO.InvalidDataException( "Encryption owner entry was not found." );
            if( !encryptionDictionary.ContainsKey( NameToken.User ) )
                throw new System.IO.InvalidDataException( "Encryption user entry was not found." );
            if( !encryptionDictionary.ContainsKey( NameToken.Access ) )
                throw new System.IO.InvalidDataException( "Encryption access entry was not found." );
        }

        /// <summary>
        /// RC4 encryption and decryption are the same XOR, so this override and the other three
        /// share TransformRc4.
        /// </summary>
        internal override byte[] DecryptStringCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.TransformRc4( bytes, indirectObjectReference );
        }

        internal override byte[] EncryptStringCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.TransformRc4( bytes, indirectObjectReference );
        }

        internal override byte[] DecryptStreamCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.TransformRc4( bytes, indirectObjectReference );
        }

        internal override byte[] EncryptStreamCore( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            return this.TransformRc4( bytes, indirectObjectReference );
        }

        /// <summary>
        /// Takes the revision and key length as arguments so the 40-bit and 128-bit profiles share
        /// one path. The owner password falls back to the user password, then to empty.
        /// </summary>
        private void InitializeForSave( EncryptionOptions options, byte[] documentId, int revision, int keyLength )
        {
            if( options == null )
                throw new ArgumentNullException( "options" );

            byte[] userPasswordBytes = StringHelper.Iso88591.GetBytes( options.UserPassword ?? string.Empty );
            byte[] ownerPasswordBytes = StringHelper.Iso88591.GetBytes( options.OwnerPassword ?? options.UserPassword ?? string.Empty );
            // For revision 2, GetAccessPermissions keeps only Print, ModifyContents, CopyContent
            // and ModifyAnnotations.
            int accessPermissions = options.GetAccessPermissions( revision );

            byte[] ownerKey;
            byte[] userKey;
            CreateStandardSecurityEntries( userPasswordBytes, ownerPasswordBytes, documentId,
                revision, keyLength, accessPermissions, out m_encryptionKey, out ownerKey, out userKey );

            Dictionary<NameToken, IToken> dictionary = new Dictionary<NameToken, IToken>
            {
                { NameToken.Filter, NameToken.Standard },
                { NameToken.V, new NumberToken( m_algorithm ) },
                { NameToken.Revision, new NumberToken( m_revision ) },
                { NameToken.Owner, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( ownerKey ) ) },
                { NameToken.User, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( userKey ) ) },
                { NameToken.Access, new NumberToken( accessPermissions ) }
            };

            // /Length is written only for revision 3 and above, for example 16 × 8 = 128 for
            // RC4-128; the revision 2 dictionary has no /Length.
            if( m_revision >= 3 )
                dictionary.Add( NameToken.Length, new NumberToken( m_keyLength * 8 ) );

            this.EncryptionDictionary = dictionary;
        }

        /// <summary>
        /// Builds the per-object key from the file key, three object-number bytes and two
        /// generation bytes, least significant first, hashed with MD5 and with no "sAlT" suffix. It
        /// keeps min(16, n + 5) hash bytes, for example 10 for a 5-byte key and 16 for a 16-byte
        /// key. Null input returns null and empty input is returned as is, both before the
        /// reference is checked.
        /// </summary>
        private byte[] TransformRc4( byte[] bytes, IndirectObjectReference indirectObjectReference )
        {
            if( bytes == null )
                return null;

            if( bytes.Length == 0 )
                return bytes;

            if( indirectObjectReference == null )
                throw new ArgumentNullException( "indirectObjectReference" );

            byte[] hashInput = new byte[m_encryptionKey.Length + 5];
            int position = m_encryptionKey.Length;
            Buffer.BlockCopy( m_encryptionKey, 0, hashInput, 0, m_encryptionKey.Length );
            hashInput[position++] = (byte)indirectObjectReference.ObjectNumber;
            hashInput[position++] = (byte)( indirectObjectReference.ObjectNumber >> 8 );
            // This shift takes bits 16 to 23 of the object number.
            hashInput[position++] = (byte)( indirectObjectReference.ObjectNumber >> 16 );
            hashInput[position++] = (byte)indirectObjectReference.Generation;
            hashInput[position++] = (byte)( indirectObjectReference.Generation >> 8 );

            using( MD5 md5 = System.Security.Cryptography.MD5.Create() )
            {
                md5.ComputeHash( hashInput );
                int computedLength = Math.Min( Rc4_128_KeyLength, m_encryptionKey.Length + 5 );
                byte[] objectKey = new byte[computedLength];
                Buffer.BlockCopy( md5.Hash, 0, objectKey, 0, computedLength );
                return Rc4Cipher.Transform( objectKey, bytes );
            }
        }
    }
}
