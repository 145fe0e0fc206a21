/*
 * Writes by hand a small PDF whose only page draws a form XObject placed by a Matrix. It then
 * loads the file and checks that text extraction both finds the text and places it where the
 * Matrix puts it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xceed.PdfLibrary.NET;
using Xunit;

public class FormXObjectTests
{
  // Builds a one-page file whose page content only draws a form XObject; the text lives inside
  // the form, moved by the form's Matrix.
  private static byte[] BuildPdfWithForm()
  {
    string formContent = "BT /F1 12 Tf 0 0 Td (Inside form) Tj ET";
    string pageContent = "q /Fm1 Do Q";
    var objects = new List<string>
    {
      "<< /Type /Catalog /Pages 2 0 R >>",
      "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
      "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /XObject << /Fm1 5 0 R >> >> /Contents 4 0 R >>",
      "<< /Length " + pageContent.Length + " >>\nstream\n" + pageContent + "\nendstream",
      "<< /Type /XObject /Subtype /Form /BBox [0 0 300 100] /Matrix [1 0 0 1 100 600] /Resources << /Font << /F1 6 0 R >> >> /Length " + formContent.Length + " >>\nstream\n" + formContent + "\nendstream",
      "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
    };

    // Each object's byte offset is recorded before the object is written, and the cross-reference
    // table lists the offsets as ten-digit entries after the free entry for object 0.
    var pdf = new StringBuilder( "%PDF-1.4\n" );
    var offsets = new List<int>();
    for( int i = 0; i < objects.Count; i++ )
    {
      offsets.Add( pdf.Length );
      pdf.Append( ( i + 1 ) + " 0 obj\n" + objects[ i ] + "\nendobj\n" );
    }

    // startxref must hold the table's own offset, so the offset is taken before the table is
    // written.
    int xref = pdf.Length;
    pdf.Append( "xref\n0 " + ( objects.Count + 1 ) + "\n0000000000 65535 f \n" );
    foreach( int offset in offsets )
    {
      pdf.Append( offset.ToString( "D10" ) + " 00000 n \n" );
    }
    pdf.Append( "trailer\n<< /Size " + ( objects.Count + 1 ) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n" );
    // All the text is ASCII, so string lengths equal byte lengths; the StringBuilder positions are
    // therefore valid byte offsets, and each /Length is correct.
    return Encoding.ASCII.GetBytes( pdf.ToString() );
  }

  [Fact]
  public void TextInsideFormIsExtractedAtFormPosition()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Load( new MemoryStream( BuildPdfWithForm() ) ) )
    {
      var page = doc.Pages[ 0 ];
      Assert.Contains( "Inside form", page.GetTextFromArea( new Rectangle( 0, 0, 612, 792 ) ) );
      // The form Matrix moves the text 600 points up from the bottom, so it is near the top.
      Assert.DoesNotContain( "Inside form", page.GetTextFromArea( new Rectangle( 0, 400, 612, 392 ) ) );
    }
  }
}
