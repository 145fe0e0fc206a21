/*
 * Shared helpers run external command-line tools and check written PDFs with qpdf and pdftotext,
 * skipping each check whose tool is missing. One test builds a two-page document with a font, an
 * image, a comment, nested bookmarks and an attachment. It saves the document, checks it with the
 * external tools, and reloads it to compare each part. Another test writes PostScript, turns it
 * into PDF with gs, and loads that file to check the same kinds of parts made by another writer.
 * It returns early when gs cannot run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.PdfLibrary.NET;
using Xunit;
using Path = System.IO.Path;

public class LoadJobTests
{
  // A 2 x 2 red RGB PNG.
  internal const string TinyPng = "iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==";

  // Runs a tool from Debian's packages; returns null when it is not installed or fails.
  internal static string Run( string tool, string arguments )
  {
    try
    {
      var info = new ProcessStartInfo( tool, arguments ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using( var process = Process.Start( info ) )
      {
        // Standard error is read and dropped; only standard output is returned, and only on exit
        // code 0.
        string output = process.StandardOutput.ReadToEnd();
        process.StandardError.ReadToEnd();
        process.WaitForExit();
        return process.ExitCode == 0 ? output : null;
      }
    }
    catch( System.ComponentModel.Win32Exception )
    {
      // Win32Exception means the tool could not be started, which callers treat as not installed.
      return null;
    }
  }

  // Checks the written bytes with qpdf and pdftotext when they are installed.
  internal static void CheckWithDebianReaders( byte[] bytes, params string[] expectedTexts )
  {
    string file = Path.Combine( Path.GetTempPath(), "pdfjob_" + Guid.NewGuid().ToString( "N" ) + ".pdf" );
    File.WriteAllBytes( file, bytes );
    try
    {
      // Probing --version first separates a missing qpdf, which skips the check, from qpdf failing
      // --check, which fails the test because Run then returns null.
      if( Run( "qpdf", "--version" ) != null )
        Assert.NotNull( Run( "qpdf", "--check \"" + file + "\"" ) );
      // The trailing "-" makes pdftotext write the text to standard output, which Run returns.
      string text = Run( "pdftotext", "\"" + file + "\" -" );
      if( text != null )
      {
        foreach( string expected in expectedTexts )
          Assert.Contains( expected, text );
      }
    }
    finally
    {
      File.Delete( file );
    }
  }

  [Fact]
  public void LoadLibraryMadeDocument()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      Page first = doc.Pages[ 0 ];
      // Courier is chosen so that the reloaded font list can be searched for it by name.
      first.AddText( "Alpha page", new Point( 50, 50 ), TextStyle.WithFont( doc.Fonts.GetStandardFont( StandardFontType.Courier ), 12 ) );
      // The image is drawn at 40 x 40, but after reload its OriginalSize must still be its pixel
      // size, 2 x 2.
      first.Graphics.DrawImage( ImageSource.FromStream( new MemoryStream( Convert.FromBase64String( TinyPng ) ) ), new Rectangle( 50, 100, 40, 40 ) );
      first.Comments.Add( "Look here", new Point( 200, 200 ) );
      Page second = doc.Pages.Add();
      second.AddText( "Beta page", new Point( 50, 50 ) );
      // After reload, bookmark destinations must point to the very Page instances that the loaded
      // document's Pages returns.
      var chapter = new Bookmark( "Chapter" ) { Destination = PdfDestination.CreateFitPage( first ) };
      chapter.Children.Add( new Bookmark( "Section" ) { Destination = PdfDestination.CreateFitPage( second ) } );
      doc.Bookmarks.Add( chapter );
      doc.Attachments.Add( new Attachment( "notes.txt", new MemoryStream( Encoding.ASCII.GetBytes( "attached notes" ) ) ) );
      doc.Save();
    }
    // External readers see the saved bytes before the library reloads them.
    CheckWithDebianReaders( stream.ToArray(), "Alpha page", "Beta page" );

    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      Assert.Equal( 2, loaded.Pages.Count );
      Assert.Contains( "Alpha page", loaded.Pages[ 0 ].Text );
      Assert.Contains( "Beta page", loaded.Pages[ 1 ].Text );
      Image image = loaded.Pages[ 0 ].Images.Single();
      Assert.Equal( new Size( 2, 2 ), image.Source.OriginalSize );
      Assert.Contains( loaded.Fonts, font => font.Name.Contains( "Courier" ) );
      Bookmark loadedChapter = loaded.Bookmarks.Single();
      Assert.Equal( "Chapter", loadedChapter.Title );
      Assert.Same( loaded.Pages[ 0 ], loadedChapter.Destination.Page );
      Assert.Equal( "Section", loadedChapter.Children.Single().Title );
      Assert.Same( loaded.Pages[ 1 ], loadedChapter.Children.Single().Destination.Page );
      Attachment attachment = loaded.Attachments.Single();
      Assert.Equal( "notes.txt", attachment.Name );
      Assert.Equal( "attached notes", Encoding.ASCII.GetString( attachment.Data ) );
      Assert.Equal( "Look here", loaded.Pages[ 0 ].Comments.Single().Message );
    }
  }

  [Fact]
  public void LoadGhostscriptMadeDocument()
  {
    // A private temp folder holds both the PostScript input and the gs output, so one recursive
    // delete cleans up everything.
    string dir = Path.Combine( Path.GetTempPath(), "pdfload_" + Guid.NewGuid().ToString( "N" ) );
    Directory.CreateDirectory( dir );
    try
    {
      string ps = Path.Combine( dir, "in.ps" );
      string pdf = Path.Combine( dir, "gs.pdf" );
      // Two pages of Helvetica text, a 64 x 64 red image (big enough that gs makes it an XObject), two bookmarks, an embedded file and a text annotation.
      File.WriteAllText( ps,
        "%!PS\n" +
        "[ /Title (Ghost chapter) /Page 1 /View [/Fit] /OUT pdfmark\n" +
        "[ /Title (Ghost later) /Page 2 /View [/Fit] /OUT pdfmark\n" +
        "[ /_objdef {notes} /type /stream /OBJ pdfmark\n" +
        "[ {notes} (ghost notes) /PUT pdfmark\n" +
        // The file specification is made an indirect object: the library reads only references in the
        // EmbeddedFiles name tree, while gs by default writes the dictionary directly there.
        "[ /_objdef {spec} /type /dict /OBJ pdfmark\n" +
        "[ {spec} << /Type /Filespec /F (notes.txt) /EF << /F {notes} >> >> /PUT pdfmark\n" +
        "[ /Name (notes.txt) /FS {spec} /EMBED pdfmark\n" +
        "[ /Rect [300 600 320 620] /Subtype /Text /Contents (Ghost comment) /ANN pdfmark\n" +
        "/Helvetica findfont 20 scalefont setfont\n" +
        "72 700 moveto (Ghost first) show\n" +
        "/row 192 string def 0 3 189 { row exch 255 put } for\n" +
        "gsave 72 500 translate 64 64 scale 64 64 8 [64 0 0 -64 0 64] { row } false 3 colorimage grestore\n" +
        "showpage\n" +
        "72 700 moveto (Ghost second) show showpage\n" );
      // -dNOPAUSE and -dBATCH make gs process the file and exit without prompting, and
      // -sDEVICE=pdfwrite writes PDF to the given output file.
      if( Run( "gs", "-q -dNOPAUSE -dBATCH -dSAFER -sDEVICE=pdfwrite -sOutputFile=" + pdf + " " + ps ) == null )
        return; // gs is not installed here.

      Licenser.Unlock();
      using( var loaded = PdfDocument.Load( pdf ) )
      {
        Assert.Equal( 2, loaded.Pages.Count );
        Assert.Contains( "Ghost first", loaded.Pages[ 0 ].Text );
        Assert.Contains( "Ghost second", loaded.Pages[ 1 ].Text );
        // gs may substitute a Helvetica-compatible font under another name, so either name is
        // accepted.
        Assert.Contains( loaded.Fonts, font => font.Name.Contains( "Helvetica" ) || font.Name.Contains( "NimbusSans" ) );
        Image image = loaded.Pages[ 0 ].Images.Single();
        Assert.Equal( new Size( 64, 64 ), image.Source.OriginalSize );
        var exported = new MemoryStream();
        // Export writes PNG data; a PNG file starts with one signature byte followed by the
        // letters PNG, which are bytes 1 to 3.
        image.Export( exported );
        Assert.Equal( "PNG", Encoding.ASCII.GetString( exported.ToArray(), 1, 3 ) );
        Assert.Equal( new[] { "Ghost chapter", "Ghost later" }, loaded.Bookmarks.Select( b => b.Title ) );
        // The second bookmark was made with /Page 2, so its destination must be the second loaded
        // page.
        Assert.Same( loaded.Pages[ 1 ], loaded.Bookmarks[ 1 ].Destination.Page );
        Attachment attachment = loaded.Attachments.Single();
        Assert.Equal( "notes.txt", attachment.Name );
        Assert.Equal( "ghost notes", Encoding.ASCII.GetString( attachment.Data ) );
        Assert.Equal( "Ghost comment", loaded.Pages[ 0 ].Comments.Single().Message );
      }
    }
    finally
    {
      // The recursive delete runs even when an assertion failed, removing both files with the
      // folder.
      Directory.Delete( dir, true );
    }
  }
}
