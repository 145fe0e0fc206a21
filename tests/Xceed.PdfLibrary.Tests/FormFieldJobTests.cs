/*
 * Builds a page holding one field of each of seven kinds and sets their flags and selections. The
 * document is saved and reloaded from a copy of its bytes, and every property is checked again;
 * qpdf then checks the file when it is installed. A second test covers the radio-button rules. A
 * radio button added outside a group makes Save throw, a group given two checked buttons keeps
 * only the later one, and a button choice containing a space is refused.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class FormFieldJobTests
{
  /// <summary>
  /// Loads from a new stream over a copy of the bytes, so reading starts at position 0 and does not
  /// share the stream the document was written to.
  /// </summary>
  private static PdfDocument Reload( MemoryStream stream )
  {
    return PdfDocument.Load( new MemoryStream( stream.ToArray() ) );
  }

  // Runs a Debian checker on the written bytes when it is installed; returns null when it is not.
  internal static string RunTool( string tool, string arguments, byte[] pdf, out int exitCode )
  {
    exitCode = -1;
    // A random file name keeps repeated runs from clashing over one temp file.
    string path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), Guid.NewGuid().ToString( "N" ) + ".pdf" );
    File.WriteAllBytes( path, pdf );
    try
    {
      // Every {0} in the argument template becomes the temp file's path, so "--check {0}" checks
      // the bytes just written.
      var info = new ProcessStartInfo( tool, arguments.Replace( "{0}", path ) ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using( var process = Process.Start( info ) )
      {
        // Standard output and standard error are joined so that a failed assertion shows both.
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        exitCode = process.ExitCode;
        return output;
      }
    }
    catch( System.ComponentModel.Win32Exception )
    {
      // Process.Start throws Win32Exception when the tool cannot be started; returning null lets
      // the caller skip the check.
      return null;
    }
    finally
    {
      // Runs on both paths, so the temp file is removed whether or not the tool ran.
      File.Delete( path );
    }
  }

  [Fact]
  public void AddFillSaveReloadReadAllFieldKinds()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    // The time has no seconds, matching the format below, which shows only hours and minutes; the
    // reload compares against this exact value.
    var date = new DateTime( 2012, 3, 8, 16, 15, 0 );
    using( var doc = PdfDocument.Create( stream ) )
    {
      var fields = doc.Pages[ 0 ].FormFields;

      var text = new TextBoxFormField( "Hello", new Rectangle( 50, 50, 200, 20 ) ) { Name = "name", IsMultiline = true, IsRequired = true, MaxLength = 40 };
      fields.Add( text );

      var check = new CheckBoxFormField( true, new Rectangle( 50, 80, 15, 15 ) ) { Name = "agree", CheckedStyle = CheckBoxFormFieldStyle.Star, IsReadOnly = true };
      fields.Add( check );

      var radios = new RadioButtonGroupFormField( new[]
      {
        new RadioButtonFormField( "Red", new Rectangle( 50, 110, 15, 15 ) ),
        new RadioButtonFormField( "Green", new Rectangle( 70, 110, 15, 15 ) ),
        new RadioButtonFormField( "Blue", new Rectangle( 90, 110, 15, 15 ) )
      } ) { Name = "color", HasRadioButtonsInUnison = true };
      fields.Add( radios );
      // Green is checked before Red is unchecked; after reload only Green is expected to be
      // checked, giving false, true, false.
      radios.Options[ 1 ].IsChecked = true;
      radios.Options[ 0 ].IsChecked = false;

      var combo = new ComboBoxFormField( new[] { new ListItem( "One", "1" ), new ListItem( "Two", "2" ), new ListItem( "Three", "3" ) }, new Rectangle( 50, 140, 100, 20 ) ) { Name = "count", IsEditable = true };
      fields.Add( combo );
      // SelectedIndex is zero-based, so 2 picks "Three", and its export value "3" is what
      // SelectedValue returns after reload.
      combo.SelectedIndex = 2;

      var list = new ListBoxFormField( new[] { new ListItem( "A" ), new ListItem( "B" ), new ListItem( "C" ) }, new Rectangle( 50, 170, 100, 60 ) ) { Name = "letters", IsMultiSelect = true };
      fields.Add( list );
      // Indexes 0 and 2 select A and C; IsMultiSelect lets both stay selected.
      list.SelectedIndexes = new[] { 0, 2 };

      var when = new DateTimeFormField( date, new Rectangle( 50, 240, 100, 20 ) ) { Name = "when", Format = "M/d/yyyy H:mm" };
      fields.Add( when );

      fields.Add( new SignatureFormField( new Rectangle( 50, 270, 150, 40 ) ) { Name = "sign" } );

      doc.Save();
    }

    using( var loaded = Reload( stream ) )
    {
      var fields = loaded.FormFields;
      Assert.Equal( 7, fields.Count );

      var text = Assert.IsType<TextBoxFormField>( fields[ "name" ] );
      Assert.Equal( "Hello", text.Text );
      Assert.True( text.IsMultiline );
      Assert.True( text.IsRequired );
      Assert.Equal( 40, text.MaxLength );

      var check = Assert.IsType<CheckBoxFormField>( fields[ "agree" ] );
      Assert.True( check.IsChecked );
      Assert.True( check.IsReadOnly );
      Assert.Equal( CheckBoxFormFieldStyle.Star, check.CheckedStyle );

      var radios = Assert.IsType<RadioButtonGroupFormField>( fields[ "color" ] );
      Assert.True( radios.HasRadioButtonsInUnison );
      Assert.Equal( new[] { "Red", "Green", "Blue" }, radios.Options.Select( o => o.ButtonChoice ).ToArray() );
      Assert.Equal( new[] { false, true, false }, radios.Options.Select( o => o.IsChecked ).ToArray() );

      var combo = Assert.IsType<ComboBoxFormField>( fields[ "count" ] );
      Assert.True( combo.IsEditable );
      Assert.Equal( 2, combo.SelectedIndex );
      Assert.Equal( "3", combo.SelectedValue );

      var list = Assert.IsType<ListBoxFormField>( fields[ "letters" ] );
      Assert.True( list.IsMultiSelect );
      Assert.Equal( new[] { 0, 2 }, list.SelectedIndexes );

      var when = Assert.IsType<DateTimeFormField>( fields[ "when" ] );
      Assert.Equal( "M/d/yyyy H:mm", when.Format );
      Assert.Equal( date, when.Value );

      var sign = Assert.IsType<SignatureFormField>( fields[ "sign" ] );
      Assert.False( sign.IsSigned );
    }

    int exitCode;
    // The check is skipped when qpdf is absent; otherwise a nonzero exit fails the test with
    // qpdf's output as the message.
    string qpdfCheck = RunTool( "qpdf", "--check {0}", stream.ToArray(), out exitCode );
    if( qpdfCheck != null )
      Assert.True( exitCode == 0, qpdfCheck );
  }

  [Fact]
  public void LoneRadioButtonIsRefusedAndGroupKeepsOneChecked()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      var fields = doc.Pages[ 0 ].FormFields;
      fields.Add( new RadioButtonFormField( "Alone", new Rectangle( 50, 50, 15, 15 ) ) );
      // Add accepts the lone radio button; the refusal only comes at Save.
      Assert.Throws<InvalidDataException>( () => doc.Save() );
    }

    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      var a = new RadioButtonFormField( "A", new Rectangle( 50, 50, 15, 15 ) ) { IsChecked = true };
      var c = new RadioButtonFormField( "C", new Rectangle( 90, 50, 15, 15 ) ) { IsChecked = true };
      doc.Pages[ 0 ].FormFields.Add( new RadioButtonGroupFormField( new[] { a, new RadioButtonFormField( "B", new Rectangle( 70, 50, 15, 15 ) ), c } ) );
      // Both a and c were checked before grouping, and the group keeps only c, the later one.
      Assert.False( a.IsChecked );
      Assert.True( c.IsChecked );
      // A button choice containing a space is refused as soon as it is set.
      Assert.Throws<InvalidDataException>( () => a.ButtonChoice = "two words" );
    }
  }
}
