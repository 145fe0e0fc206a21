/*
 * Tests PDF/A conversion and validation. A document with text in an unembedded standard font fails
 * PDF/A-2u, converts once a substitute font provider supplies an embeddable TrueType font, and
 * reloads as valid with its text intact. The other tests check the error messages the PDF/A-4,
 * PDF/A-4F and PDF/A-2B profiles report for a blank document, and check that Strict conversion
 * refuses to repair and writes nothing. External pdfinfo, pdffonts and pdftotext checks run
 * through SignatureJobTests.RunTool and are skipped when it returns null.
 */
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class PdfStandardJobTests
{
  // DejaVu comes with fontconfig, which libgdiplus installs.
  private const string TrueTypeFontPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

  [Fact]
  public void TextDocumentConvertsToPdfA2UWithSubstituteFont()
  {
    // The test returns early and passes when the font file is absent, because FileFontProvider
    // loads that exact file and conversion would otherwise have no substitute.
    if( !File.Exists( TrueTypeFontPath ) )
      return;

    Licenser.Unlock();
    var output = new MemoryStream();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      doc.Pages[ 0 ].AddText( "Archived text", new Point( 50, 50 ) );
      doc.Informations.Title = "Archive";
      // Before conversion the page's standard font is not embedded, so the profile must fail; this
      // shows that the later pass comes from the conversion.
      Assert.False( doc.ValidatePdfStandard( PdfStandardOptions.PdfA_2U ).IsValid );

      // FileFontProvider answers every font the converter asks to replace with the same DejaVu
      // font.
      var options = new PdfStandardConversionOptions( PdfStandardOptions.PdfA_2U ) { FontSubstitutionProvider = new FileFontProvider() };
      PdfStandardConversionResult result = doc.ConvertToPdfStandard( output, options );
      Assert.True( result.Succeeded, string.Join( "; ", result.Errors ) );
    }

    // Reloading from a copy of the written bytes makes the checks see only what the conversion
    // wrote, not the state of the in-memory document.
    using( var converted = PdfDocument.Load( new MemoryStream( output.ToArray() ) ) )
    {
      Assert.Contains( "Archived text", converted.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
      PdfStandardValidationResult validation = converted.ValidatePdfStandard( PdfStandardOptions.PdfA_2U );
      Assert.True( validation.IsValid, string.Join( "; ", validation.Errors ) );
    }
    // Each external check is skipped when RunTool returns null, which it does when the tool cannot
    // be started.
    string pdfinfo = SignatureJobTests.RunTool( "pdfinfo", output.ToArray() );
    if( pdfinfo != null )
    {
      Assert.Contains( "Archive", pdfinfo );
      Assert.Contains( "Metadata Stream: yes", pdfinfo );
    }
    string pdffonts = SignatureJobTests.RunTool( "pdffonts", output.ToArray() );
    if( pdffonts != null )
    {
      // The substitute must appear in the font list and Helvetica must be gone, so the standard
      // font was replaced in the output rather than kept next to the new one.
      Assert.Contains( "DejaVuSans", pdffonts );
      Assert.DoesNotContain( "Helvetica", pdffonts );
    }
    // An empty argument before the file and "-" after it make pdftotext print the extracted text
    // to standard output, where RunTool collects it.
    string pdftotext = SignatureJobTests.RunTool( "pdftotext", output.ToArray(), "", "-" );
    if( pdftotext != null )
      Assert.Contains( "Archived text", pdftotext );
  }

  [Fact]
  public void ProfilesReportVersionEmbeddedFileAndMetadataRules()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      PdfStandardValidationResult pdfA4 = doc.ValidatePdfStandard( PdfStandardOptions.PdfA_4 );
      // For a blank new document, PDF/A-4 reports a version error that mentions PDF 2.0.
      Assert.Contains( pdfA4.Errors, error => error.Contains( "PDF version 2.0" ) );

      PdfStandardValidationResult pdfA4F = doc.ValidatePdfStandard( PdfStandardOptions.PdfA_4F );
      // The F variant of PDF/A-4 also expects at least one embedded file, which the blank document
      // lacks.
      Assert.Contains( pdfA4F.Errors, error => error.Contains( "at least one embedded file" ) );

      // U+0007 is a control character that XMP cannot hold, so the Title cannot be copied into the
      // metadata. Single() also proves this is the only PDF/A-2B error for an otherwise blank
      // document.
      doc.Informations.Title = "Bell\u0007";
      PdfStandardValidationResult pdfA2B = doc.ValidatePdfStandard( PdfStandardOptions.PdfA_2B );
      Assert.Equal( "PDF/A metadata cannot hold the document information Title: it contains a character not allowed in XMP.", pdfA2B.Errors.Single() );
    }
  }

  [Fact]
  public void StrictConversionRepairsNothing()
  {
    Licenser.Unlock();
    var output = new MemoryStream();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      doc.Pages[ 0 ].AddText( "Hello", new Point( 50, 50 ) );
      // Strict mode reports problems instead of repairing them, so the unembedded standard font
      // stays an error.
      var options = new PdfStandardConversionOptions( PdfStandardOptions.PdfA_2B ) { ConversionMode = PdfStandardConversionMode.Strict };
      PdfStandardConversionResult result = doc.ConvertToPdfStandard( output, options );
      Assert.False( result.Succeeded );
      Assert.Contains( result.Errors, error => error.Contains( "not embedded" ) );
    }
    // A failed conversion must leave the output stream empty, not partly written.
    Assert.Equal( 0, output.Length );
  }

  /// <summary>
  /// Every font is replaced by the same DejaVu file, loaded into the font collection of the
  /// document being converted.
  /// </summary>
  private sealed class FileFontProvider : FontSubstitutionProvider
  {
    public override Font GetSubstituteFont( PdfDocument document, Font originalFont )
    {
      return document.Fonts.GetFontFromFile( TrueTypeFontPath );
    }
  }
}
