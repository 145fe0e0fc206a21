/*
 * Reads, checks and writes the standard security handler's /V 5 setup (AES-256, revisions 5 and
 * 6), and encrypts or decrypts each string and stream with AES-256 in CBC mode using the file key
 * itself; each encrypted value carries its own random 16-byte IV in front of its ciphertext.
 * Passwords are UTF-8, cut to 127 bytes. /U and /O hold a 32-byte hash, an 8-byte validation salt
 * and an 8-byte key salt; /UE and /OE hold the file key encrypted with the hash of the password
 * and the key salt (owner hashes also take the 48-byte /U). Revision 5 hashes with one SHA-256;
 * revision 6 uses the iterated SHA-256/384/512 hash of ISO 32000-2. /Perms holds the permissions
 * encrypted with the file key in ECB mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// The reading constructor tests a password against an existing dictionary and recovers the file
  /// key; the writing constructor creates a new key and a new dictionary. Subclasses supply only
  /// Revision and ComputeHash. Every string and stream is then encrypted or decrypted by the same
  /// AES-256 CBC routines, using the inherited m_encryptionKey.
  /// </summary>
  internal abstract class Aes256EncryptionBase : StandardEncryption
  {
    /// <summary>
    /// The /V value that the writing constructor emits and ValidateSupportedDictionary requires.
    /// </summary>
    private const int Algorithm = 5;
    /// <summary>
    /// File key length in bytes; the main dictionary writes it in bits (256), while the crypt
    /// filter writes it in bytes (32).
    /// </summary>
    private const int KeyLength = 32;
    private const int SaltLength = 8;
    private const int MaxPasswordLength = 127;

    protected Aes256EncryptionBase( Dictionary<NameToken, IToken> encryptionDictionary, string password )
      : base( encryptionDictionary )
    {
      byte[] ownerEntry = ReadRequiredBytes( encryptionDictionary, NameToken.Owner, "Encryption owner string was not found in AES-256 encryption." );
      byte[] userEntry = ReadRequiredBytes( encryptionDictionary, NameToken.User, "Encryption user string was not found in AES-256 encryption." );
      byte[] ownerKeyEntry = ReadRequiredBytes( encryptionDictionary, NameToken.OwnerEncryption, "Encryption OE string was not found in AES-256 encryption." );
      byte[] userKeyEntry = ReadRequiredBytes( encryptionDictionary, NameToken.UserEncryption, "Encryption UE string was not found in AES-256 encryption." );

      // Only minimum lengths are checked: longer entries are accepted, and only their first 48 or
      // 32 bytes are used.
      if( ownerEntry.Length < 48 || userEntry.Length < 48 || ownerKeyEntry.Length < 32 || userKeyEntry.Length < 32 )
        throw new InvalidDataException( "AES-256 encryption entries are too short." );

      IToken token;
      var accessToken = encryptionDictionary.TryGetValue( NameToken.Access, out token ) ? token as NumberToken : null;
      if( accessToken == null )
        throw new InvalidDataException( "Encryption access flags was not found in AES-256 encryption." );
      // Permissions come from /P, cast to int, and are set before either password test, whichever
      // role matches later.
      this.SetPermissions( EncryptionOptions.FromAccessPermissions( ( int )accessToken.Data ) );

      byte[] passwordBytes = GetPasswordBytes( password );
      // Owner hashes always take exactly the first 48 bytes of /U. The owner test hashes the
      // password with /O bytes 32 to 39 (the validation salt) and compares the result with /O
      // bytes 0 to 31.
      byte[] userEntry48 = Slice( userEntry, 0, 48 );

      // The owner check comes first, so a password valid for both roles grants owner rights.
      if( BytesEqual( this.ComputeHash( passwordBytes, Slice( ownerEntry, 32, SaltLength ), userEntry48 ), ownerEntry, 32 ) )
      {
        // Bytes 40 to 47 of /O are the key salt; their hash is the AES key that turns the first 32
        // bytes of /OE back into the file key.
        byte[] intermediateKey = this.ComputeHash( passwordBytes, Slice( ownerEntry, 40, SaltLength ), userEntry48 );
        // 32 bytes are exactly two AES blocks, so the decryption needs no padding.
        m_encryptionKey = AesCbcNoPadding( intermediateKey, Slice( ownerKeyEntry, 0, 32 ), false );
        this.SetIsOwnerAuthenticated( true );
        return;
      }

      // The user test passes null for /U, which Concat skips, so this hash covers only the
      // password and the salt.
      if( BytesEqual( this.ComputeHash( passwordBytes, Slice( userEntry, 32, SaltLength ), null ), userEntry, 32 ) )
      {
        byte[] intermediateKey = this.ComputeHash( passwordBytes, Slice( userEntry, 40, SaltLength ), null );
        m_encryptionKey = AesCbcNoPadding( intermediateKey, Slice( userKeyEntry, 0, 32 ), false );
        this.SetIsOwnerAuthenticated( false );
        return;
      }

      // Reached only when neither hash matches; a null password was already turned into empty
      // bytes, so a document with an empty user password opens with either null or "".
      throw new InvalidPasswordException( "Invalid PDF password." );
    }

    /// <summary>
    /// Builds a fresh random file key and a complete /V 5 dictionary for the revision the subclass
    /// reports.
    /// </summary>
    protected Aes256EncryptionBase( EncryptionOptions options )
    {
      if( options == null )
        throw new ArgumentNullException( "options" );

      // The revision comes from the derived type; it is written as /R and also passed to
      // GetAccessPermissions.
      int revision = this.Revision;
      byte[] userPasswordBytes = GetPasswordBytes( options.UserPassword );
      // A missing owner password falls back to the user password, as for the other handlers.
      byte[] ownerPasswordBytes = GetPasswordBytes( options.OwnerPassword ?? options.UserPassword );
      int accessPermissions = options.GetAccessPermissions( revision );

      m_encryptionKey = GetRandomBytes( KeyLength );

      byte[] userValidationSalt = GetRandomBytes( SaltLength );
      byte[] userKeySalt = GetRandomBytes( SaltLength );
      // /U is 48 bytes: the 32-byte hash, then the validation salt, then the key salt, which is
      // the layout the reading constructor slices at offsets 32 and 40.
      byte[] userEntry = Concat( this.ComputeHash( userPasswordBytes, userValidationSalt, null ), userValidationSalt, userKeySalt );
      // /UE is the file key encrypted under the hash of the user password and the key salt, the
      // reverse of the reading constructor's decryption.
      byte[] userKeyEntry = AesCbcNoPadding( this.ComputeHash( userPasswordBytes, userKeySalt, null ), m_encryptionKey, true );

      byte[] ownerValidationSalt = GetRandomBytes( SaltLength );
      byte[] ownerKeySalt = GetRandomBytes( SaltLength );
      // The owner hashes include the 48-byte /U built just above, so /U must exist before /O and
      // /OE are computed.
      byte[] ownerEntry = Concat( this.ComputeHash( ownerPasswordBytes, ownerValidationSalt, userEntry ), ownerValidationSalt, ownerKeySalt );
      byte[] ownerKeyEntry = AesCbcNoPadding( this.ComputeHash( ownerPasswordBytes, ownerKeySalt, userEntry ), m_encryptionKey, true );

      // Perms: P as four little-endian bytes, four 0xFF bytes, 'T' because metadata is
      // encrypted, "adb", then four random bytes.
      byte[] perms = new byte[ 16 ];
      // P is split little-endian: for example -3904 (0xFFFFF0C0) gives C0 F0 FF FF.
      perms[ 0 ] = ( byte )accessPermissions;
      perms[ 1 ] = ( byte )( accessPermissions >> 8 );
      perms[ 2 ] = ( byte )( accessPermissions >> 16 );
      perms[ 3 ] = ( byte )( accessPermissions >> 24 );
      perms[ 4 ] = perms[ 5 ] = perms[ 6 ] = perms[ 7 ] = 0xFF;
      perms[ 8 ] = ( byte )'T';
      perms[ 9 ] = ( byte )'a';
      perms[ 10 ] = ( byte )'d';
      perms[ 11 ] = ( byte )'b';
      Buffer.BlockCopy( GetRandomBytes( 4 ), 0, perms, 12, 4 );
      byte[] permsEntry;
      // The 16 bytes are exactly one AES block, so ECB without padding gives a single 16-byte
      // /Perms value and needs no IV.
      using( Aes aes = Aes.Create() )
      {
        aes.Key = m_encryptionKey;
        aes.Mode = CipherMode.ECB;
        aes.Padding = PaddingMode.None;
        using( ICryptoTransform encryptor = aes.CreateEncryptor() )
        {
          permsEntry = encryptor.TransformFinalBlock( perms, 0, perms.Length );
        }
      }

      // One crypt filter, named by StandardCryptFilter, serves both /StmF and /StrF, which is the
      // only layout ValidateSupportedDictionary accepts.
      Dictionary<NameToken, IToken> cryptFilter = new Dictionary<NameToken, IToken>()
      {
        { NameToken.CryptFilterMethod, NameToken.AESV3 },
        { NameToken.Length, new NumberToken( KeyLength ) },
        { NameToken.AuthEvent, NameToken.DocOpen }
      };

      Dictionary<NameToken, IToken> stdCF = new Dictionary<NameToken, IToken>()
      {
        { NameToken.StandardCryptFilter, new DictionaryToken( cryptFilter ) }
      };

      // Assigned last, once every value has been computed; it holds every entry that the reading
      // constructor and ValidateSupportedDictionary look for.
      this.EncryptionDictionary = new Dictionary<NameToken, IToken>()
      {
        { NameToken.Filter, NameToken.Standard },
        { NameToken.V, new NumberToken( Algorithm ) },
        { NameToken.Revision, new NumberToken( revision ) },
        { NameToken.Length, new NumberToken( KeyLength * 8 ) },
        { NameToken.Owner, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( ownerEntry ) ) },
        { NameToken.User, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( userEntry ) ) },
        { NameToken.OwnerEncryption, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( ownerKeyEntry ) ) },
        { NameToken.UserEncryption, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( userKeyEntry ) ) },
        { NameToken.Access, new NumberToken( accessPermissions ) },
        { NameToken.Permissions, new HexadecimalToken( WriterHelper.ToHexAsciiBytes( permsEntry ) ) },
        { NameToken.EncryptMetadata, BooleanToken.True },
        { NameToken.CryptFilter, new DictionaryToken( stdCF ) },
        { NameToken.StreamFilter, NameToken.StandardCryptFilter },
        { NameToken.StringFilter, NameToken.StandardCryptFilter }
      };
    }

    protected abstract int Revision { get; }

    /// <summary>
    /// Hash of the password, an 8-byte salt and, for the owner, the 48-byte /U; 32 bytes long.
    /// </summary>
    protected abstract byte[] ComputeHash( byte[] password, byte[] salt, byte[] userEntry );

    /// <summary>
    /// Checks the dictionary's structure without any password: unsupported choices throw
    /// NotSupportedException and missing entries throw InvalidDataException. Entry lengths are left
    /// to the reading constructor.
    /// </summary>
    internal static void ValidateSupportedDictionary( Dictionary<NameToken, IToken> encryptionDictionary, int revision )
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
        throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, "AES-256 encryption only supports /V {0}.", Algorithm ) );

      var revisionToken = encryptionDictionary.TryGetValue( NameToken.Revision, out token ) ? token as NumberToken : null;
      if( revisionToken == null )
        throw new InvalidDataException( "Encryption revision number was not found." );
      // The caller passes the revision it expects, so a /R 6 dictionary fails this check for
      // revision 5, and a /R 5 dictionary fails it for revision 6.
      if( revisionToken.Data != revision )
        throw new NotSupportedException( string.Format( CultureInfo.InvariantCulture, "AES-256 encryption expected /R {0}.", revision ) );

      if( !encryptionDictionary.ContainsKey( NameToken.Owner ) )
        throw new InvalidDataException( "Encryption owner entry was not found." );
      if( !encryptionDictionary.ContainsKey( NameToken.User ) )
        throw new InvalidDataException( "Encryption user entry was not found." );
      if( !encryptionDictionary.ContainsKey( NameToken.OwnerEncryption ) )
        throw new InvalidDataException( "Encryption OE entry was not found." );
      if( !encryptionDictionary.ContainsKey( NameToken.UserEncryption ) )
        throw new InvalidDataException( "Encryption UE entry was not found." );
      if( !encryptionDictionary.ContainsKey( NameToken.Access ) )
        throw new InvalidDataException( "Encryption access entry was not found." );

      var streamFilterToken = encryptionDictionary.TryGetValue( NameToken.StreamFilter, out token ) ? token as NameToken : null;
      var stringFilterToken = encryptionDictionary.TryGetValue( NameToken.StringFilter, out token ) ? token as NameToken : null;
      // /StmF and /StrF must both be names and must be the same name; that name selects the crypt
      // filter inside /CF.
      if( streamFilterToken == null || stringFilterToken == null )
        throw new NotSupportedException( "AESV3 encryption must define /StmF and /StrF." );
      if( !streamFilterToken.Equals( stringFilterToken ) )
        throw new NotSupportedException( "Only AESV3 crypt filters for both strings and streams are currently supported." );

      var cryptFilters = encryptionDictionary.TryGetValue( NameToken.CryptFilter, out token ) ? token as DictionaryToken : null;
      var cryptFilter = ( cryptFilters != null && cryptFilters.Data.TryGetValue( streamFilterToken, out token ) ) ? token as DictionaryToken : null;
      if( cryptFilter == null )
        throw new NotSupportedException( "AESV3 selected crypt filter was not found." );

      var method = cryptFilter.Data.TryGetValue( NameToken.CryptFilterMethod, out token ) ? token as NameToken : null;
      if( method == null || !method.Equals( NameToken.AESV3 ) )
        throw new NotSupportedException( "Only /AESV3 crypt filters are supported." );
    }

    /// <summary>
    /// The object reference is not used: AESV3 encrypts every object with the file key itself, so
    /// object and generation numbers play no part.
    /// </summary>
    internal override byte[] DecryptStringCore( byte[] bytes, IndirectObjectReference reference )
    {
      return this.DecryptAesV3( bytes );
    }

    internal override byte[] EncryptStringCore( byte[] bytes, IndirectObjectReference reference )
    {
      return this.EncryptAesV3( bytes );
    }

    internal override byte[] DecryptStreamCore( byte[] bytes, IndirectObjectReference reference )
    {
      return this.DecryptAesV3( bytes );
    }

    internal override byte[] EncryptStreamCore( byte[] bytes, IndirectObjectReference reference )
    {
      return this.EncryptAesV3( bytes );
    }

    private byte[] DecryptAesV3( byte[] bytes )
    {
      // Null and empty input come back unchanged.
      if( bytes == null || bytes.Length == 0 )
        return bytes;

      const int ivLength = 16;
      if( bytes.Length < ivLength )
        throw new InvalidDataException( "AESV3 encrypted data must include a 16-byte initialization vector." );

      // The first 16 bytes are the IV and the rest is ciphertext with PKCS7 padding, so 48 bytes
      // in give 16 to 31 bytes out; a ciphertext whose length is not a multiple of 16, or bad
      // padding, makes the transform throw CryptographicException.
      using( Aes aes = Aes.Create() )
      {
        aes.Key = m_encryptionKey;
        aes.IV = Slice( bytes, 0, ivLength );
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        using( ICryptoTransform decryptor = aes.CreateDecryptor() )
        {
          return decryptor.TransformFinalBlock( bytes, ivLength, bytes.Length - ivLength );
        }
      }
    }

    /// <summary>
    /// A fresh random IV on every call means the same plaintext encrypts differently each time.
    /// PKCS7 always adds 1 to 16 bytes, so 5 bytes give 16 + 16 = 32 bytes and 16 bytes give 16 +
    /// 32 = 48.
    /// </summary>
    private byte[] EncryptAesV3( byte[] bytes )
    {
      // Null stays null, but an empty array is still encrypted and gives 32 bytes: the IV plus one
      // block of padding.
      if( bytes == null )
        return null;

      byte[] initializationVector = GetRandomBytes( 16 );
      using( Aes aes = Aes.Create() )
      {
        aes.Key = m_encryptionKey;
        aes.IV = initializationVector;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;

        using( ICryptoTransform encryptor = aes.CreateEncryptor() )
        {
          return Concat( initializationVector, encryptor.TransformFinalBlock( bytes, 0, bytes.Length ) );
        }
      }
    }

    /// <summary>
    /// AES-256 in CBC mode with a zero IV and no padding, as used for /UE and /OE.
    /// </summary>
    private static byte[] AesCbcNoPadding( byte[] key, byte[] data, bool encrypt )
    {
      // Because no padding is applied, the data must be a multiple of 16 bytes; every caller
      // passes exactly 32.
      using( Aes aes = Aes.Create() )
      {
        aes.Key = key;
        aes.IV = new byte[ 16 ];
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.None;

        using( ICryptoTransform transform = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor() )
        {
          return transform.TransformFinalBlock( data, 0, data.Length );
        }
      }
    }

    private static byte[] GetPasswordBytes( string password )
    {
      // A null password becomes the empty string, so null and "" produce the same hashes.
      byte[] bytes = Encoding.UTF8.GetBytes( password ?? string.Empty );
      // For example, a 130-byte encoding keeps its first 127 bytes.
      return ( bytes.Length > MaxPasswordLength ) ? Slice( bytes, 0, MaxPasswordLength ) : bytes;
    }

    private static byte[] GetRandomBytes( int count )
    {
      byte[] bytes = new byte[ count ];
      // Cryptographic random source, used for the file key, every salt, every IV and the last four
      // bytes of /Perms.
      using( RandomNumberGenerator rng = RandomNumberGenerator.Create() )
      {
        rng.GetBytes( bytes );
      }
      return bytes;
    }

    protected static byte[] Slice( byte[] bytes, int offset, int count )
    {
      byte[] result = new byte[ count ];
      // Buffer.BlockCopy throws if offset plus count runs past the source, so callers depend on
      // the earlier length checks.
      Buffer.BlockCopy( bytes, offset, result, 0, count );
      return result;
    }

    /// <summary>
    /// Null parts add nothing, which is how the user hashes leave out /U.
    /// </summary>
    protected static byte[] Concat( params byte[][] parts )
    {
      int length = 0;
      foreach( byte[] part in parts )
      {
        length += ( part != null ) ? part.Length : 0;
      }

      byte[] result = new byte[ length ];
      int position = 0;
      foreach( byte[] part in parts )
      {
        if( part == null )
          continue;

        Buffer.BlockCopy( part, 0, result, position, part.Length );
        position += part.Length;
      }
      return result;
    }

    /// <summary>
    /// Compares only the first count bytes, and returns false when either array is null or shorter
    /// than count. It ORs the XOR of every pair rather than stopping at the first difference, so
    /// all count bytes are read every time.
    /// </summary>
    private static bool BytesEqual( byte[] left, byte[] right, int count )
    {
      if( left == null || right == null || left.Length < count || right.Length < count )
        return false;

      int result = 0;
      for( int i = 0; i < count; i++ )
      {
        result |= left[ i ] ^ right[ i ];
      }
      return result == 0;
    }
  }

  /// <summary>
  /// Revision 5: the hash is a single SHA-256.
  /// </summary>
  internal sealed class Aes256R5Encryption : Aes256EncryptionBase
  {
    internal Aes256R5Encryption( Dictionary<NameToken, IToken> encryptionDictionary, string password )
      : base( encryptionDictionary, password )
    {
    }

    internal Aes256R5Encryption( EncryptionOptions options )
      : base( options )
    {
    }

    protected override int Revision => 5;

    protected override byte[] ComputeHash( byte[] password, byte[] salt, byte[] userEntry )
    {
      using( SHA256 sha = SHA256.Create() )
      {
        // The user entry is null for user hashes and Concat skips it, so the input is the password
        // and the salt, plus the 48-byte /U for owner hashes only.
        return sha.ComputeHash( Concat( password, salt, userEntry ) );
      }
    }
  }

  /// <summary>
  /// Revision 6: SHA-256 of the input starts a loop that encrypts 64 copies of password, hash and
  /// /U with AES-128 (key and IV from the hash) and rehashes with SHA-256, -384 or -512 chosen by
  /// the first 16 encrypted bytes modulo 3. It runs at least 64 rounds, then until the last
  /// encrypted byte is at most the round count minus 32.
  /// </summary>
  internal sealed class Aes256R6Encryption : Aes256EncryptionBase
  {
    internal Aes256R6Encryption( Dictionary<NameToken, IToken> encryptionDictionary, string password )
      : base( encryptionDictionary, password )
    {
    }

    internal Aes256R6Encryption( EncryptionOptions options )
      : base( options )
    {
    }

    protected override int Revision => 6;

    protected override byte[] ComputeHash( byte[] password, byte[] salt, byte[] userEntry )
    {
      byte[] k;
      using( SHA256 sha = SHA256.Create() )
      {
        // The first K is a plain SHA-256 of the password, the salt and /U, the same input that
        // revision 5 hashes once.
        k = sha.ComputeHash( Concat( password, salt, userEntry ) );
      }

      // e stays null until the first round ends, but the loop test reads it only once round
      // reaches 64, by which point it has been set.
      byte[] e = null;
      int round = 0;
      // The last byte of e is at most 255, so the test must fail once round - 32 reaches 255; the
      // loop therefore runs between 64 and 287 rounds.
      while( round < 64 || e[ e.Length - 1 ] > round - 32 )
      {
        // K is 32, 48 or 64 bytes depending on the previous hash, so the block length changes from
        // round to round; 64 copies of any length always total a multiple of 16, which is why no
        // padding is needed.
        byte[] block = Concat( password, k, userEntry );
        byte[] k1 = new byte[ block.Length * 64 ];
        for( int i = 0; i < 64; i++ )
        {
          Buffer.BlockCopy( block, 0, k1, i * block.Length, block.Length );
        }

        using( Aes aes = Aes.Create() )
        {
          aes.Key = Slice( k, 0, 16 );
          aes.IV = Slice( k, 16, 16 );
          aes.Mode = CipherMode.CBC;
          aes.Padding = PaddingMode.None;
          using( ICryptoTransform encryptor = aes.CreateEncryptor() )
          {
            e = encryptor.TransformFinalBlock( k1, 0, k1.Length );
          }
        }

        // 256 leaves remainder 1 when divided by 3, so the sum of the first 16 bytes modulo 3
        // equals those bytes read as one 128-bit number modulo 3; a sum of 1000 gives 1 and picks
        // SHA-384.
        int sum = 0;
        for( int i = 0; i < 16; i++ )
        {
          sum += e[ i ];
        }

        switch( sum % 3 )
        {
          case 0:
            using( SHA256 sha = SHA256.Create() ) { k = sha.ComputeHash( e ); }
            break;
          case 1:
            using( SHA384 sha = SHA384.Create() ) { k = sha.ComputeHash( e ); }
            break;
          default:
            using( SHA512 sha = SHA512.Create() ) { k = sha.ComputeHash( e ); }
            break;
        }

        round++;
      }

      // After the last round K may be 48 or 64 bytes long; only its first 32 bytes are returned.
      return Slice( k, 0, 32 );
    }
  }
}
