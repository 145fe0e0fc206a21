/*
 * Tests splitting and merging of PDF documents. MakeDocument saves a document whose pages each
 * carry one numbered line, and PageTexts reloads bytes and returns each page's trimmed text. The
 * tests compare those lists after splitting by page range, by single page, to files and at
 * top-level bookmarks, and after merging whole documents or a page range at an index.
 * LoadJobTests.CheckWithDebianReaders adds checks by external readers, and the last test covers
 * the argument errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;
using Path = System.IO.Path;

public class SplitMergeJobTests
{
  // A saved document whose page i reads "<prefix> i".
  private static byte[] MakeDocument( string prefix, int pageCount )
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      for( int i = 0; i < pageCount; i++ )
      {
        // A new document already has one page, so page 0 is reused and only later pages are added.
        // pageCount 3 gives "X 0", "X 1" and "X 2", while pageCount 0 leaves the blank page.
        Page page = ( i == 0 ) ? doc.Pages[ 0 ] : doc.Pages.Add();
        page.AddText( prefix + " " + i, new Point( 50, 50 ) );
      }
      // Save writes into the stream passed to Create, so its bytes are complete once the document
      // is disposed.
      doc.Save();
    }
    return stream.ToArray();
  }

  private static PdfDocument Open( byte[] bytes )
  {
    return PdfDocument.Load( new MemoryStream( bytes ) );
  }

  private static string[] PageTexts( byte[] bytes )
  {
    using( var doc = Open( bytes ) )
    {
      // Trim lets the comparison ignore whitespace around each page's extracted text.
      return doc.Pages.Select( page => page.Text.Trim() ).ToArray();
    }
  }

  [Fact]
  public void SplitPageRangeAndEachPage()
  {
    byte[] source = MakeDocument( "Page", 4 );
    using( var doc = Open( source ) )
    {
      var range = new MemoryStream();
      // Page indexes start at zero and the range includes its end, so 1 to 2 gives the second and
      // third pages.
      doc.Split( SplitByPageOptions.ToStream( 1, 2, range ) );
      Assert.Equal( new[] { "Page 1", "Page 2" }, PageTexts( range.ToArray() ) );
      LoadJobTests.CheckWithDebianReaders( range.ToArray(), "Page 1", "Page 2" );

      var streams = Enumerable.Range( 0, 4 ).Select( i => (Stream)new MemoryStream() ).ToList();
      // ToStreams takes one stream per page, in page order.
      doc.Split( SplitByPageOptions.ToStreams( streams ) );
      for( int i = 0; i < 4; i++ )
        Assert.Equal( new[] { "Page " + i }, PageTexts( ( (MemoryStream)streams[ i ] ).ToArray() ) );
    }
  }

  [Fact]
  public void SplitByPageToFilesNamesEachOutput()
  {
    byte[] source = MakeDocument( "Page", 3 );
    string dir = Path.Combine( Path.GetTempPath(), "pdfsplit_" + Guid.NewGuid().ToString( "N" ) );
    Directory.CreateDirectory( dir );
    try
    {
      using( var doc = Open( source ) )
      {
        // Output names come from the base name, with pages counted from one: single page index 1
        // gives report_Page_2.pdf, and range 0 to 2 gives report_Pages_1_to_3.pdf.
        doc.Split( SplitByPageOptions.ToPath( 1, Path.Combine( dir, "report.pdf" ) ) );
        doc.Split( SplitByPageOptions.ToPath( 0, 2, Path.Combine( dir, "report.pdf" ) ) );
      }
      Assert.Equal( new[] { "Page 1" }, PageTexts( File.ReadAllBytes( Path.Combine( dir, "report_Page_2.pdf" ) ) ) );
      Assert.Equal( 3, PageTexts( File.ReadAllBytes( Path.Combine( dir, "report_Pages_1_to_3.pdf" ) ) ).Length );
    }
    finally
    {
      // The recursive delete removes the split files along with the folder.
      Directory.Delete( dir, true );
    }
  }

  [Fact]
  public void SplitByTopLevelBookmarks()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      for( int i = 0; i < 5; i++ )
        ( i == 0 ? doc.Pages[ 0 ] : doc.Pages.Add() ).AddText( "Page " + i, new Point( 50, 50 ) );
      // Intro points at page 0 and Body at page 2. Detail is a child of Body, so it is not a split
      // point at level 1.
      var intro = new Bookmark( "Intro" ) { Destination = PdfDestination.CreateFitPage( doc.Pages[ 0 ] ) };
      var body = new Bookmark( "Body" ) { Destination = PdfDestination.CreateFitPage( doc.Pages[ 2 ] ) };
      body.Children.Add( new Bookmark( "Detail" ) { Destination = PdfDestination.CreateFitPage( doc.Pages[ 3 ] ) } );
      doc.Bookmarks.Add( intro );
      doc.Bookmarks.Add( body );
      doc.Save();
    }

    using( var doc = Open( stream.ToArray() ) )
    {
      var introStream = new MemoryStream();
      var bodyStream = new MemoryStream();
      // Level 1 splits only at top-level bookmarks. Each section runs from its bookmark's page to
      // the page before the next bookmark's page, and the last runs to the end, giving pages 0–1
      // and 2–4. Each section goes to the stream keyed by its bookmark's title.
      doc.Split( SplitByBookmarkOptions.ToStreams( 1, new Dictionary<string, Stream> { { "Intro", introStream }, { "Body", bodyStream } } ) );

      Assert.Equal( new[] { "Page 0", "Page 1" }, PageTexts( introStream.ToArray() ) );
      using( var bodyDoc = Open( bodyStream.ToArray() ) )
      {
        Assert.Equal( new[] { "Page 2", "Page 3", "Page 4" }, bodyDoc.Pages.Select( page => page.Text.Trim() ) );
        Bookmark bodyMark = bodyDoc.Bookmarks.Single();
        Assert.Equal( "Body", bodyMark.Title );
        // The bookmarks in a section point at that section's own pages: Body at its page 0, and
        // Detail, from source page 3, at section page 1.
        Assert.Same( bodyDoc.Pages[ 0 ], bodyMark.Destination.Page );
        Assert.Same( bodyDoc.Pages[ 1 ], bodyMark.Children.Single().Destination.Page );
      }
      LoadJobTests.CheckWithDebianReaders( bodyStream.ToArray(), "Page 2", "Page 4" );
    }
  }

  [Fact]
  public void MergeTwoDocumentsIntoNewOne()
  {
    byte[] first = MakeDocument( "First", 2 );
    byte[] second = MakeDocument( "Second", 3 );
    var merged = new MemoryStream();
    using( var a = Open( first ) )
    using( var b = Open( second ) )
    using( var target = PdfDocument.Create( merged ) )
    {
      // The blank page of the new document is replaced by the first document's pages.
      target.Merge( new MergeOptions( new[] { a, b } ) );
      target.Save();
    }
    // Pages keep their source order: all of the first document, then all of the second.
    Assert.Equal( new[] { "First 0", "First 1", "Second 0", "Second 1", "Second 2" }, PageTexts( merged.ToArray() ) );
    LoadJobTests.CheckWithDebianReaders( merged.ToArray(), "First 0", "Second 2" );
  }

  [Fact]
  public void MergePageRangeAtIndex()
  {
    byte[] target = MakeDocument( "Target", 2 );
    byte[] source = MakeDocument( "Source", 4 );
    var merged = new MemoryStream();
    using( var doc = Open( target ) )
    using( var src = Open( source ) )
    {
      // Source pages 1 to 2, end included, are inserted before target page 1. Target page 0 stays
      // first and target page 1 moves after them.
      doc.Merge( new MergeOptions( src, 1, 2 ) { PageIndex = 1 } );
      doc.SaveAs( merged );
    }
    Assert.Equal( new[] { "Target 0", "Source 1", "Source 2", "Target 1" }, PageTexts( merged.ToArray() ) );
  }

  [Fact]
  public void SplitAndMergeRefuseBadArguments()
  {
    using( var doc = Open( MakeDocument( "Page", 2 ) ) )
    {
      // Page range beyond the document, one stream short when every page is split, and a merge into itself.
      Assert.Throws<IndexOutOfRangeException>( () => doc.Split( SplitByPageOptions.ToStream( 0, 2, new MemoryStream() ) ) );
      Assert.Throws<ArgumentException>( () => doc.Split( SplitByPageOptions.ToStreams( new List<Stream> { new MemoryStream() } ) ) );
      Assert.Throws<ArgumentException>( () => doc.Merge( new MergeOptions( doc ) ) );
      // No bookmarks to split at, a reversed range and a range end past the last page.
      Assert.Throws<InvalidOperationException>( () => doc.Split( SplitByBookmarkOptions.ToStreams( 1, new Dictionary<string, Stream> { { "x", new MemoryStream() } } ) ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => SplitByPageOptions.ToStream( 1, 0, new MemoryStream() ) );
      // In a two-page document index 2 is past the last page, so the MergeOptions constructor
      // already rejects it.
      Assert.Throws<ArgumentOutOfRangeException>( () => new MergeOptions( doc, 0, 2 ) );
    }
  }
}
