/*
 * Round-trips page decorations and annotations through save and load: headers, footers, page
 * numbers, watermarks, hyperlinks, bookmarks, attachments, comments with replies and text markups.
 * Each test unlocks the library, builds a document in a temporary file or memory stream, saves it
 * and reads the items back from a fresh load. The first test also runs poppler and qpdf tools on
 * the file when they are installed. The other tests check that links to another document's pages
 * are refused, that a range footer numbers from the range's first page, and that removals made
 * before a second save stick.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.PdfLibrary.NET;
using Xunit;

public class AnnotationJobTests
{
  [Fact]
  public void AnnotateSaveReloadReadBack()
  {
    Licenser.Unlock();
    // A unique temporary name keeps runs apart, and the finally block deletes the file even when
    // an assertion fails.
    string file = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "annotationjob-" + Guid.NewGuid().ToString( "N" ) + ".pdf" );
    try
    {
      using( var doc = PdfDocument.Create( file ) )
      {
        // A created document already has one page, so only the second page is added.
        Page first = doc.Pages[ 0 ];
        Page second = doc.Pages.Add();
        first.AddText( "Read the marked words here", new Point( 50, 200 ) );

        var header = new HeaderDefinition();
        header.AddText( "Report header" );
        // Header and footer are set on the document, so the reload finds them on both pages. The
        // footer's placeholder becomes the page number, giving "Page 2" on the second page.
        doc.Header = header;
        var footer = new FooterDefinition();
        footer.AddPageNumber( "Page {PageNumber}" );
        doc.Footer = footer;

        doc.Watermarks.Add( new WatermarkDefinition( "DRAFT" ) { Opacity = 0.5, RotationAngle = 45 } );

        first.Hyperlinks.Add( new Hyperlink( "https://example.com/", new Rectangle( 50, 300, 100, 20 ) ) );
        // The second link targets another page of the same document instead of a URL, which is the
        // condition the second test shows must hold.
        first.Hyperlinks.Add( new Hyperlink( PdfDestination.CreateFitPage( second ), new Rectangle( 50, 330, 100, 20 ) ) );

        var chapter = new Bookmark( "Chapter" ) { Destination = PdfDestination.CreateFitPage( first ), IsBold = true, TitleColor = Color.Green };
        chapter.Children.Add( new Bookmark( "Section" ) { Destination = PdfDestination.CreateFitPage( second ) } );
        doc.Bookmarks.Add( chapter );

        var attachment = new Attachment( "notes.txt", new MemoryStream( Encoding.ASCII.GetBytes( "attached notes" ) ) ) { Description = "Notes" };
        doc.Attachments.Add( attachment );

        Comment comment = first.Comments.Add( "Check this", new Point( 400, 200 ) );
        comment.Author = "Reviewer";
        comment.Reply( "Checked" );

        // Single fails the test unless the word occurs exactly once, so each markup covers one
        // known match.
        TextMatch match = first.FindText( new TextSearchOptions( "marked" ) ).Single();
        first.TextMarkups.AddUnderline( match );
        first.TextMarkups.AddStrikethrough( first.FindText( new TextSearchOptions( "words" ) ).Single(), Color.Red );

        doc.Save();
      }

      using( var loaded = PdfDocument.Load( file ) )
      {
        Page first = loaded.Pages[ 0 ];
        Page second = loaded.Pages[ 1 ];
        Assert.Equal( "Report header", ( (HeaderFooterText)first.Header.Source.Contents.Single() ).Text );
        // Header, footer and watermark are written as artifacts, which Page.Text leaves out.
        Assert.Equal( "Report header", ( (HeaderFooterText)second.Header.Source.Contents.Single() ).Text );
        var pageNumber = (HeaderFooterPageNumber)second.Footer.Source.Contents.Single();
        Assert.Equal( "Page 2", pageNumber.GetText( second ) );
        Watermark watermark = second.Watermarks.Single();
        Assert.Equal( "DRAFT", watermark.Source.Texts.Single().Text );
        Assert.Equal( 0.5, watermark.Source.Opacity, 3 );
        Assert.Equal( 45, watermark.Source.RotationAngle, 3 );

        // The document-level collection counts the links of every page, here the two on the first
        // page.
        Assert.Equal( 2, loaded.Hyperlinks.Count );
        Assert.Equal( "https://example.com/", first.Hyperlinks[ 0 ].Url );
        Assert.Equal( new Rectangle( 50, 300, 100, 20 ), first.Hyperlinks[ 0 ].Bounds );
        // After reload, the internal link's destination resolves to the page at index 1.
        Assert.Equal( 1, loaded.Pages.IndexOf( first.Hyperlinks[ 1 ].Destination.Page ) );

        // AllBookmarks flattens the tree parent first, so the child follows its chapter, and the
        // nested child reports level 2.
        Assert.Equal( new[] { "Chapter", "Section" }, loaded.AllBookmarks.Select( b => b.Title ).ToArray() );
        Assert.True( loaded.Bookmarks[ 0 ].IsBold );
        Assert.Equal( Color.Green, loaded.Bookmarks[ 0 ].TitleColor );
        Bookmark section = loaded.Bookmarks[ 0 ].Children.Single();
        Assert.Equal( 2, section.Level );
        // Same rather than Equal: the loaded destination must be the very Page object that the
        // page collection returned.
        Assert.Same( second, section.Destination.Page );

        Attachment attachment = loaded.Attachments.Single();
        Assert.Equal( "notes.txt", attachment.Name );
        Assert.Equal( "Notes", attachment.Description );
        Assert.Equal( "attached notes", Encoding.ASCII.GetString( attachment.Data ) );

        // The reply is itself one of the page's comments, so the top-level comment is picked by
        // having no InReplyTo.
        Comment comment = first.Comments.First( c => c.InReplyTo == null );
        Assert.Equal( "Check this", comment.Message );
        Assert.Equal( "Reviewer", comment.Author );
        Assert.Equal( new Point( 400, 200 ), comment.Location );
        Assert.Equal( "Checked", comment.Replies.Single().Message );

        // Markups come back in the order they were added, and the strikethrough keeps its red
        // colour.
        Assert.Equal( new[] { TextMarkupType.Underline, TextMarkupType.Strikethrough }, first.TextMarkups.Select( m => m.Type ).ToArray() );
        Assert.Equal( Color.Red, first.TextMarkups[ 1 ].Color );
      }

      // Each external check runs only when its tool is installed, since RunTool returns null
      // otherwise. The qpdf check is asserted only through its exit code.
      string info = CreateJobTests.RunTool( "pdfinfo", "\"" + file + "\"" );
      if( info != null )
        Assert.Matches( @"Pages:\s+2\s", info );
      string text = CreateJobTests.RunTool( "pdftotext", "\"" + file + "\" -" );
      if( text != null )
      {
        Assert.Contains( "Report header", text );
        Assert.Contains( "Page 2", text );
        // The 45-degree watermark comes out of pdftotext in pieces, so it is checked through the library above.
      }
      string attachments = CreateJobTests.RunTool( "pdfdetach", "-list \"" + file + "\"" );
      if( attachments != null )
        Assert.Contains( "notes.txt", attachments );
      CreateJobTests.RunTool( "qpdf", "--check \"" + file + "\"" );
    }
    finally
    {
      File.Delete( file );
    }
  }

  [Fact]
  public void LinkDestinationMustBeAPageOfTheSameDocument()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    using( var other = PdfDocument.Create( new MemoryStream() ) )
    {
      var link = new Hyperlink( PdfDestination.CreateFitPage( other.Pages[ 0 ] ), new Rectangle( 0, 0, 10, 10 ) );
      // A destination page from another document and a null link both raise
      // InvalidOperationException, and neither is added.
      Assert.Throws<InvalidOperationException>( () => doc.Pages[ 0 ].Hyperlinks.Add( link ) );
      Assert.Throws<InvalidOperationException>( () => doc.Pages[ 0 ].Hyperlinks.Add( null ) );
      Assert.Equal( 0, doc.Hyperlinks.Count );
    }
  }

  [Fact]
  public void PageNumbersOfARangeFooterCountFromTheRangeStart()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      doc.Pages.Add();
      doc.Pages.Add();
      var footer = new FooterDefinition();
      footer.AddPageNumber();
      // Three pages exist: the initial one plus two added. The footer covers indexes 1 and 2, so
      // index 1 shows 1 and index 2 shows 2, while index 0 has no footer.
      doc.Pages.SetFooter( footer, PageRange.BetweenIndexes( 1, 2 ) );
      doc.Save();
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      Assert.Null( loaded.Pages[ 0 ].Footer );
      Page last = loaded.Pages[ 2 ];
      Assert.Equal( "2", ( (HeaderFooterPageNumber)last.Footer.Source.Contents.Single() ).GetText( last ) );
    }
  }

  [Fact]
  public void RemovedAnnotationsAreGoneAfterReload()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      Page page = doc.Pages[ 0 ];
      page.Comments.Add( "first", new Point( 50, 50 ) );
      page.Comments.Add( "second", new Point( 50, 100 ) );
      doc.Bookmarks.Add( new Bookmark( "Kept" ) );
      doc.Bookmarks.Add( new Bookmark( "Dropped" ) );
      doc.Attachments.Add( new Attachment( "a.txt", new MemoryStream( new byte[] { 1 } ) ) );
      // The first save writes all five items. The second save, made after removals on the same
      // open document, must leave only the kept items on reload.
      doc.Save();

      page.Comments.RemoveAt( 0 );
      doc.Bookmarks.RemoveAt( 1 );
      doc.Attachments.Clear();
      doc.Save();
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      Assert.Equal( "second", loaded.Pages[ 0 ].Comments.Single().Message );
      Assert.Equal( "Kept", loaded.AllBookmarks.Single().Title );
      Assert.Equal( 0, loaded.Attachments.Count );
    }
  }
}
