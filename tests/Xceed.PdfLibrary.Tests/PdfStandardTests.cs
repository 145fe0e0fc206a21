/*
 * Checks PDF/A-2B on new documents. Text in an unembedded standard font fails validation, a blank
 * document passes, and a blank document converted to PDF/A-2B carries an output intent and PDF/A
 * identification metadata.
 */
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class PdfStandardTests
{
  [Fact]
  public void TextInStandardFontIsNotPdfA()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      doc.Pages[ 0 ].AddText( "Hello", new Point( 50, 50 ) );
      PdfStandardValidationResult result = doc.ValidatePdfStandard( PdfStandardOptions.PdfA_2B );
      Assert.False( result.IsValid );
      // The error text must name the unembedded font problem, not just any failure.
      Assert.Contains( result.Errors, error => error.Contains( "not embedded" ) );
    }
  }

  [Fact]
  public void BlankDocumentIsPdfA()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      PdfStandardValidationResult result = doc.ValidatePdfStandard( PdfStandardOptions.PdfA_2B );
      Assert.True( result.IsValid, string.Join( "; ", result.Errors ) );
    }
  }

  [Fact]
  public void BlankDocumentConvertsToPdfA()
  {
    Licenser.Unlock();
    var output = new MemoryStream();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      PdfStandardConversionResult result = doc.ConvertToPdfStandard( output, new PdfStandardConversionOptions( PdfStandardOptions.PdfA_2B ) );
      Assert.True( result.Succeeded, string.Join( "; ", result.Errors ) );
    }
    // ASCII decoding turns each byte into one character, so a plain string search finds these
    // markers in the raw file. It can only do so where the markers are written uncompressed.
    string text = System.Text.Encoding.ASCII.GetString( output.ToArray() );
    Assert.Contains( "/OutputIntents", text );
    Assert.Contains( "pdfaid:part", text );
  }
}
