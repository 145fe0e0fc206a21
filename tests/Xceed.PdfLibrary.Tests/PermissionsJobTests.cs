/*
 * Tests encrypted saving and password-based loading. SaveEncrypted saves a one-page text document
 * with a given encryption profile, a user password, an owner password and the Print and
 * FillFormFields permissions, and the tests reload those bytes. They check that the profile's
 * marker appears in the file and that the user password keeps text extraction refused while the
 * owner password allows it. They also check that RC4 40-bit keeps only Print, that wrong or
 * missing passwords throw, that restricted permissions need a distinct owner password, and that
 * adding a form field without that right fails when saving. qpdf and pdftotext checks run only
 * when FormFieldJobTests.RunTool returns output.
 */
using System;
using System.IO;
using Xceed.PdfLibrary.NET;
using Xunit;

public class PermissionsJobTests
{
  /// <summary>
  /// Leaves out the copy-content right, so text extraction with the user password throws. It also
  /// leaves out the right to add or modify form fields.
  /// </summary>
  private const Permissions PrintAndFill = Permissions.Print | Permissions.FillFormFields;

  /// <summary>
  /// Save writes in place to the stream the document was created on, so the returned bytes are the
  /// encrypted file.
  /// </summary>
  private static byte[] SaveEncrypted( EncryptionProfile profile, Permissions permissions = PrintAndFill )
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      doc.Pages[ 0 ].AddText( "Locked text", new Point( 50, 50 ) );
      doc.Save( new SaveOptions { Encryption = new EncryptionOptions { Profile = profile, UserPassword = "user", OwnerPassword = "owner", Permissions = permissions } } );
    }
    return stream.ToArray();
  }

  [Theory]
  [InlineData( EncryptionProfile.Aes128, "/AESV2" )]
  [InlineData( EncryptionProfile.Rc4_128, "/V 2" )]
  public void SaveEncryptedReloadWithUserPasswordReadsTextAndPermissions( EncryptionProfile profile, string cryptMarker )
  {
    byte[] bytes = SaveEncrypted( profile );
    // The marker must appear in the file's encryption dictionary: /AESV2 for AES-128 and /V 2 for
    // RC4 128-bit.
    Assert.Contains( cryptMarker, System.Text.Encoding.ASCII.GetString( bytes ) );

    using( var loaded = PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "user" } ) )
    {
      Assert.True( loaded.IsEncrypted );
      // The stored flags read back the same for either password; only the owner password lifts
      // their enforcement, as the extraction calls show.
      Assert.Equal( PrintAndFill, loaded.Permissions );
      // Without CopyContent the user may not extract text; the owner may.
      Assert.Throws<InvalidOperationException>( () => loaded.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "owner" } ) )
    {
      Assert.Equal( PrintAndFill, loaded.Permissions );
      Assert.Contains( "Locked text", loaded.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
    }

    int exitCode;
    // Both external checks are skipped when no output comes back. qpdf must exit with 0, and its
    // output becomes the failure message.
    string output = FormFieldJobTests.RunTool( "qpdf", "--password=owner --check {0}", bytes, out exitCode );
    if( output != null )
      Assert.True( exitCode == 0, output );
    output = FormFieldJobTests.RunTool( "pdftotext", "-upw user {0} -", bytes, out exitCode );
    if( output != null )
      Assert.Contains( "Locked text", output );
  }

  [Fact]
  public void Rc4_40KeepsOnlyTheFourBasicPermissions()
  {
    byte[] bytes = SaveEncrypted( EncryptionProfile.Rc4_40 );
    using( var loaded = PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "owner" } ) )
    {
      // RC4 40-bit keeps only the four basic permission bits, so FillFormFields is dropped and
      // only Print comes back; the owner password can still extract text.
      Assert.Equal( Permissions.Print, loaded.Permissions );
      Assert.Contains( "Locked text", loaded.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
    }
  }

  [Theory]
  [InlineData( EncryptionProfile.Aes128 )]
  [InlineData( EncryptionProfile.Rc4_128 )]
  public void WrongOrMissingPasswordIsRefused( EncryptionProfile profile )
  {
    byte[] bytes = SaveEncrypted( profile );
    // A wrong password and loading with no password at all are refused the same way.
    Assert.Throws<InvalidPasswordException>( () => PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "nope" } ) );
    Assert.Throws<InvalidPasswordException>( () => PdfDocument.Load( new MemoryStream( bytes ) ) );
  }

  [Fact]
  public void RestrictedPermissionsNeedADistinctOwnerPassword()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      // Restricting permissions is refused both with no owner password and with an owner password
      // equal to the user password, because in either case the restrictions would not separate the
      // two passwords.
      Assert.Throws<InvalidOperationException>( () => doc.Save( new SaveOptions { Encryption = new EncryptionOptions { Profile = EncryptionProfile.Aes128, UserPassword = "user", Permissions = Permissions.Print } } ) );
      Assert.Throws<InvalidOperationException>( () => doc.Save( new SaveOptions { Encryption = new EncryptionOptions { Profile = EncryptionProfile.Aes128, UserPassword = "same", OwnerPassword = "same", Permissions = Permissions.Print } } ) );
    }
  }

  [Fact]
  public void UserWithoutModifyAnnotationsCannotAddFormFields()
  {
    byte[] bytes = SaveEncrypted( EncryptionProfile.Aes128 );
    using( var loaded = PdfDocument.Load( new MemoryStream( bytes ), new LoadOptions { Password = "user" } ) )
    {
      // Adding the field is not refused at Add; the refusal comes from SaveAs, and its message
      // names the missing right.
      loaded.Pages[ 0 ].FormFields.Add( new TextBoxFormField( "x", new Rectangle( 50, 100, 100, 20 ) ) { Name = "late" } );
      var error = Assert.Throws<InvalidOperationException>( () => loaded.SaveAs( new MemoryStream() ) );
      Assert.Contains( "Add or modify form fields", error.Message );
    }
  }
}
