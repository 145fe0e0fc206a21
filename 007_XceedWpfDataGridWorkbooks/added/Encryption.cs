/*
 * Password hashing of sheet protection (SHA-512 with salt and spin count, as stored in the
 * sheetProtection element): hash = SHA512( salt + UTF-16LE password ), then spinCount times
 * hash = SHA512( hash + little-endian iteration index ). Salt and hash are Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class Encryption
  {
    internal const string AlgorithmName = "SHA-512";
    internal const int DefaultIterations = 100000;
    private const int SaltLength = 16;

    private Encryption( string salt, string hash, int iterations )
    {
      this.Salt = salt;
      this.Hash = hash;
      this.Iterations = iterations;
    }

    public string Salt { get; private set; }

    public string Hash { get; private set; }

    public int Iterations { get; private set; }

    internal static Encryption Encrypt( string password )
    {
      byte[] salt = new byte[ SaltLength ];
      using( var random = RandomNumberGenerator.Create() )
      {
        random.GetBytes( salt );
      }
      string saltString = Convert.ToBase64String( salt );
      return new Encryption( saltString, Decrypt( password, saltString, DefaultIterations ), DefaultIterations );
    }

    // Hashes the password with the given salt and spin count; the result is compared with the stored hash.
    internal static string Decrypt( string password, string salt, int spinCount )
    {
      byte[] saltBytes = string.IsNullOrEmpty( salt ) ? new byte[ 0 ] : Convert.FromBase64String( salt );
      byte[] passwordBytes = Encoding.Unicode.GetBytes( password ?? string.Empty );

      using( var sha = SHA512.Create() )
      {
        byte[] buffer = new byte[ saltBytes.Length + passwordBytes.Length ];
        Buffer.BlockCopy( saltBytes, 0, buffer, 0, saltBytes.Length );
        Buffer.BlockCopy( passwordBytes, 0, buffer, saltBytes.Length, passwordBytes.Length );
        byte[] hash = sha.ComputeHash( buffer );

        byte[] round = new byte[ hash.Length + 4 ];
        for( int i = 0; i < spinCount; i++ )
        {
          Buffer.BlockCopy( hash, 0, round, 0, hash.Length );
          byte[] iterator = BitConverter.GetBytes( i );
          Buffer.BlockCopy( iterator, 0, round, hash.Length, 4 );
          hash = sha.ComputeHash( round );
        }

        return Convert.ToBase64String( hash );
      }
    }
  }
}
