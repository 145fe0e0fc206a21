/*
 * Checks document creation: page settings, text in fonts and boxes, paragraphs that overflow onto
 * later pages, vector drawing, images, and saving to a file, to a stream and incrementally. The
 * main test writes one document to a temporary file and to a stream, then reloads both copies.
 * Where the tools are installed, it also runs poppler and qpdf tools on the file through RunTool,
 * which the annotation tests share. The smaller tests cover page size limits, clipped and empty
 * text, paragraph continuation across documents, save targets and Symbol-font text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class CreateJobTests
{
  /// <summary>
  /// An optional system font: each step that uses it is skipped when the file is absent.
  /// </summary>
  private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

  // A 4 x 3 red RGB PNG.
  private const string RedPng = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAAEElEQVR4nGP4z8AARww4OQD1MQv1NXv7ggAAAABJRU5ErkJggg==";

  // Runs a poppler/qpdf tool on a file; null when the tool is not installed.
  internal static string RunTool( string tool, string arguments )
  {
    try
    {
      // Both output streams are redirected and read to the end before waiting, and the combined
      // text serves as both the failure message and the return value.
      var info = new ProcessStartInfo( tool, arguments ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
      using( var process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
        process.WaitForExit();
        // A missing tool gives null, but a tool that runs and exits with a non-zero code fails the
        // test.
        Assert.True( process.ExitCode == 0, tool + " failed: " + output );
        return output;
      }
    }
    catch( System.ComponentModel.Win32Exception )
    {
      // Process.Start raises Win32Exception when it cannot start the executable, for example when
      // the tool is not installed, and that case counts as no result.
      return null;
    }
  }

  [Fact]
  public void CreateWriteDrawSaveToFileAndStream()
  {
    Licenser.Unlock();
    string file = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "createjob-" + Guid.NewGuid().ToString( "N" ) + ".pdf" );
    var stream = new MemoryStream();
    try
    {
      using( var doc = PdfDocument.Create( file ) )
      {
        // Settings set on the document apply to pages added afterwards, while the already existing
        // first page keeps its own.
        doc.PageSettings = PageSettings.Predefined[ PageFormatType.Letter ].SetOrientation( PageOrientation.Landscape );
        Page first = doc.Pages[ 0 ];
        Page second = doc.Pages.Add();
        // Landscape Letter is 11 inches wide: 11 × 72 = 792 points.
        Assert.Equal( 792, second.PageSettings.Width );

        Font bold = doc.Fonts.GetStandardFont( StandardFontType.HelveticaBold );
        first.AddText( "Title text", new Point( 50, 50 ), TextStyle.WithFont( bold, 20 ) );
        // Accented characters in a standard font check that non-ASCII text round-trips through the
        // text layer.
        first.AddText( "Café à la carte", new Point( 50, 80 ), TextStyle.WithFont( bold, 12 ) );
        // A box 80 points wide forces the eight words onto several lines.
        LayoutResult wrapped = first.AddText( "one two three four five six seven eight", new Rectangle( 50, 100, 80, 200 ) );
        Assert.True( wrapped.NumberOfLinesWritten > 1 );
        first.AddParagraph( "Centered", 200, null, new ParagraphStyle( ParagraphHorizontalAlignment.Center ) );
        // A TrueType font is embedded when the system has one.
        if( File.Exists( DejaVuSans ) )
          first.AddText( "Embedded font", new Point( 300, 50 ), TextStyle.WithFont( doc.Fonts.GetFontFromFile( DejaVuSans ), 14 ) );

        first.Graphics.DrawLine( Pen.Default, new Point( 50, 300 ), new Point( 300, 300 ) );
        first.Graphics.DrawRectangle( Pen.Default, Brush.FromColor( Color.Blue ), new Rectangle( 50, 320, 100, 50 ) );
        // The image comes from the embedded PNG. After reload, its source reports the original
        // 4-pixel width, not the 40-point drawn size.
        first.Graphics.DrawImage( ImageSource.FromStream( new MemoryStream( Convert.FromBase64String( RedPng ) ) ), new Rectangle( 200, 320, 40, 30 ) );

        // 500 repeats overflow one page. ContinueOn places the remainder on the third page and
        // reports nothing left over.
        ParagraphLayoutResult overflow = second.AddParagraph( string.Join( " ", Enumerable.Repeat( "overflowing words", 500 ) ) );
        Assert.True( overflow.HasRemainingText );
        Page third = doc.Pages.Add();
        Assert.False( overflow.ContinueOn( third ).HasRemainingText );

        // Save writes to the file given to Create, then SaveAs writes the same document to the
        // stream, and both copies are checked alike below.
        doc.Save();
        doc.SaveAs( stream );
      }

      foreach( byte[] bytes in new[] { File.ReadAllBytes( file ), stream.ToArray() } )
      {
        using( var loaded = PdfDocument.Load( new MemoryStream( bytes ) ) )
        {
          Assert.Equal( 3, loaded.Pages.Count );
          // The blank first page keeps the default A4 settings; pages added later take the document's.
          Assert.Equal( PageFormatType.A4, loaded.Pages[ 0 ].PageSettings.FormatType );
          Assert.Equal( PageOrientation.Landscape, loaded.Pages[ 1 ].PageSettings.Orientation );
          Assert.Equal( 792, loaded.Pages[ 1 ].PageSettings.Width );
          Page page = loaded.Pages[ 0 ];
          Assert.Contains( "Title text", page.Text );
          Assert.Contains( "Café à la carte", page.Text );
          Assert.Contains( "eight", page.Text );
          // A4 margins are even, so centred text sits around the middle of the 595-point width.
          Rectangle centered = page.FindText( new TextSearchOptions( "Centered" ) ).Single().Bounds;
          // Half of 595 is 297.5, so the centre of the word's bounds must fall within about ten
          // points of it.
          Assert.InRange( centered.Left + centered.Width / 2, 287, 308 );
          // The line and the rectangle are the page's two paths; the text and the image do not add
          // to this count.
          Assert.Equal( 2, page.Paths.Count );
          Assert.Equal( 4, page.Images.Single().Source.OriginalSize.Width );
          Assert.Contains( "overflowing", loaded.Pages[ 2 ].Text );
        }
      }

      string text = RunTool( "pdftotext", "\"" + file + "\" -" );
      if( text != null )
      {
        Assert.Contains( "Title text", text );
        Assert.Contains( "Café à la carte", text );
        Assert.Contains( "overflowing", text );
        if( File.Exists( DejaVuSans ) )
          Assert.Contains( "Embedded font", text );
      }
      string info = RunTool( "pdfinfo", "\"" + file + "\"" );
      if( info != null )
        Assert.Matches( @"Pages:\s+3\s", info );
      RunTool( "qpdf", "--check \"" + file + "\"" );
    }
    finally
    {
      File.Delete( file );
    }
  }

  [Fact]
  public void PageSizeMustLieBetween3And14400Points()
  {
    // 2.5 is below the 3-point minimum and 20000 is above the 14400 maximum, so both are rejected.
    Assert.Throws<ArgumentException>( () => PageSettings.Default.SetSize( 2.5, 500 ) );
    Assert.Throws<ArgumentException>( () => PageSettings.Default.SetHeight( 20000 ) );
    PageSettings custom = PageSettings.Default.SetSize( 842, 595 );
    // 842 wide by 595 high is wider than tall, hence landscape. 500 by 500 matches no predefined
    // format and becomes Custom.
    Assert.Equal( PageOrientation.Landscape, custom.Orientation );
    Assert.Equal( PageFormatType.Custom, PageSettings.Default.SetSize( 500, 500 ).FormatType );
  }

  [Fact]
  public void TextInAreaIsClippedAndEmptyTextDrawsNothing()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      Page page = doc.Pages[ 0 ];
      // Empty text writes nothing and returns null rather than a layout result.
      Assert.Null( page.AddText( "", new Point( 50, 50 ) ) );
      // Twenty words in a box one line high: only the first line is written.
      LayoutResult result = page.AddText( string.Join( " ", Enumerable.Repeat( "clip", 20 ) ), new Rectangle( 50, 50, 60, 16 ) );
      Assert.Equal( 1, result.NumberOfLinesWritten );
      // A negative value for the paragraph's second argument is refused.
      Assert.Throws<ArgumentOutOfRangeException>( () => page.AddParagraph( "x", -1 ) );
    }
  }

  [Fact]
  public void ParagraphContinuesOnlyInItsOwnDocument()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    using( var other = PdfDocument.Create( new MemoryStream() ) )
    {
      ParagraphLayoutResult result = doc.Pages[ 0 ].AddParagraph( string.Join( " ", Enumerable.Repeat( "word", 3000 ) ) );
      Assert.True( result.HasRemainingText );
      // 3000 words overflow the first page, and the remainder can only continue on a page of the
      // document that produced it.
      Assert.Throws<ArgumentException>( () => result.ContinueOn( other.Pages[ 0 ] ) );
    }
  }

  [Fact]
  public void SaveNeedsATargetAndAppendsIncrementally()
  {
    Licenser.Unlock();
    var source = new MemoryStream();
    using( var doc = PdfDocument.Create( source ) )
    {
      // The document was created on a stream, so Save writes back to that stream.
      doc.Save();
    }
    byte[] original = source.ToArray();
    using( var loaded = PdfDocument.Load( new MemoryStream( original ) ) )
    {
      // A document loaded from a stream has no save target.
      Assert.Throws<InvalidDataException>( () => loaded.Save() );
      loaded.Pages[ 0 ].AddText( "Added later", new Point( 50, 50 ) );
      var target = new MemoryStream();
      // The stream given to SaveAs receives the original bytes followed by the appended update.
      loaded.SaveAs( target );
      // Without options the save is incremental: the original bytes come first, unchanged.
      byte[] saved = target.ToArray();
      Assert.True( saved.Length > original.Length );
      Assert.Equal( original, saved.Take( original.Length ).ToArray() );
      using( var reloaded = PdfDocument.Load( new MemoryStream( saved ) ) )
      {
        Assert.Contains( "Added later", reloaded.Pages[ 0 ].Text );
      }
    }
  }

  [Fact]
  public void SymbolFontTextIsMeasuredSavedAndReloaded()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      // Codes 97 and 98 are alpha and beta in the Symbol font's own encoding.
      Font symbol = doc.Fonts.GetStandardFont( StandardFontType.Symbol );
      doc.Pages[ 0 ].AddText( "ab", new Point( 50, 50 ), TextStyle.WithFont( symbol, 12 ) );
      doc.Save();
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      // The text extracted after reload comes back as the same characters that were written.
      Assert.Contains( "ab", loaded.Pages[ 0 ].Text );
    }
  }
}
