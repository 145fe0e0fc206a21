/*
 * Saves a one-page document encrypted with each AES-256 profile and with both a user and an owner
 * password. Each saved file is checked for the AESV3 crypt method. It is then reloaded with the
 * user password, where the text must be found again, or with a wrong password, where
 * InvalidPasswordException is expected.
 */
using System.IO;
using Xceed.PdfLibrary.NET;
using Xunit;

public class EncryptionTests
{
  private static byte[] SaveEncrypted( EncryptionProfile profile )
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      doc.Pages[ 0 ].AddText( "Secret text", new Point( 50, 50 ) );
      doc.Save( new SaveOptions { Encryption = new EncryptionOptions { Profile = profile, UserPassword = "user", OwnerPassword = "owner" } } );
    }
    byte[] bytes = stream.ToArray();
    // The names in the encryption dictionary stay readable in the saved bytes, so a plain ASCII
    // search is enough to see that AES-256 was chosen.
    Assert.Contains( "/AESV3", System.Text.Encoding.ASCII.GetString( bytes ) );
    return bytes;
  }

  [Theory]
  [InlineData( EncryptionProfile.Aes256_R5 )]
  [InlineData( EncryptionProfile.Aes256_R6 )]
  public void Aes256RoundTripWithUserPassword( EncryptionProfile profile )
  {
    byte[] bytes = SaveEncrypted( profile );
    using( var loaded = PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "user" } ) )
    {
      Assert.Contains( "Secret text", loaded.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
    }
  }

  [Fact]
  public void Aes256WrongPasswordIsRefused()
  {
    byte[] bytes = SaveEncrypted( EncryptionProfile.Aes256_R6 );
    Assert.Throws<InvalidPasswordException>( () => PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "nope" } ) );
  }
}
