/*
 * Checks page content removal. Text and paths inside an area are removed, and the removed text is
 * absent from every stream of an optimized save. A partly covered path follows the chosen
 * PartialElementHandling, and content types left out of the options stay on the page.
 * InflateAllStreams supports the first test by joining the raw file with every Flate stream it can
 * inflate, so a search finds text whether it is compressed or not and whether it is still
 * reachable or not.
 */
using System;
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class ContentRemovalJobTests
{
  /// <summary>
  /// The area the tests use to read back a page's text, and as a removal area that covers
  /// everything they draw.
  /// </summary>
  private static readonly Rectangle WholePage = new Rectangle( 0, 0, 600, 800 );

  [Fact]
  public void RemovedTextAndAreaAreGoneFromSavedFile()
  {
    Licenser.Unlock();
    var original = new MemoryStream();
    using( var doc = PdfDocument.Create( original ) )
    {
      doc.Pages[ 0 ].AddText( "Secret figures", new Point( 50, 50 ) );
      doc.Pages[ 0 ].AddText( "Public figures", new Point( 50, 300 ) );
      doc.Pages[ 0 ].Graphics.DrawRectangle( Brushes.Black, new Rectangle( 300, 400, 100, 50 ) );
      doc.Save();
    }

    var output = new MemoryStream();
    using( var doc = PdfDocument.Load( new MemoryStream( original.ToArray() ) ) )
    {
      Page page = doc.Pages[ 0 ];
      Rectangle secret = page.FindText( new TextSearchOptions( "Secret" ) ).Single().Bounds;
      // Default options remove the text under the word's bounds. The rest of that line stays,
      // which is why "figures" is still found after reload.
      Assert.True( page.RemoveContent( secret ) );
      // Only paths are targeted. The area spans 290..410 by 390..460, which fully encloses the
      // rectangle drawn at 300..400 by 400..450.
      Assert.True( page.RemoveContent( new Rectangle( 290, 390, 120, 70 ), new ContentRemovalOptions { ContentTypes = PageContentTypes.Paths } ) );
      Assert.Equal( 0, page.Paths.Count );
      // The copy is saved optimized, and the byte check below requires the removed text to be
      // absent from it.
      doc.SaveAs( output, SaveOptions.Optimized );
    }

    byte[] saved = output.ToArray();
    // Every stream in the file, reachable or not, inflated; the content writes text as hex strings.
    const string SecretHex = "536563726574";
    // The original must contain the text's hex form, so its absence from the saved file is
    // meaningful.
    Assert.Contains( SecretHex, InflateAllStreams( original.ToArray() ) );
    Assert.DoesNotContain( SecretHex, InflateAllStreams( saved ) );
    using( var loaded = PdfDocument.Load( new MemoryStream( saved ) ) )
    {
      string text = loaded.Pages[ 0 ].GetTextFromArea( WholePage );
      Assert.DoesNotContain( "Secret", text );
      Assert.Contains( "figures", text );
      Assert.Contains( "Public figures", text );
      Assert.Equal( 0, loaded.Pages[ 0 ].Paths.Count );
    }
    string pdftotext = SignatureJobTests.RunTool( "pdftotext", saved, "", "-" );
    if( pdftotext != null )
    {
      Assert.DoesNotContain( "Secret", pdftotext );
      Assert.Contains( "Public figures", pdftotext );
    }
  }

  [Fact]
  public void PartlyCoveredPathFollowsPartialElementHandling()
  {
    Licenser.Unlock();
    // The area ends at x = 350 and so covers the left half of the rectangle, which runs from 300
    // to 400. The path is therefore only partly inside.
    var area = new Rectangle( 0, 0, 350, 800 );
    foreach( PartialElementHandling handling in new[] { PartialElementHandling.Keep, PartialElementHandling.Clip, PartialElementHandling.Remove } )
    {
      using( var doc = PdfDocument.Create( new MemoryStream() ) )
      {
        Page page = doc.Pages[ 0 ];
        page.Graphics.DrawRectangle( Brushes.Black, new Rectangle( 300, 400, 100, 50 ) );
        bool removed = page.RemoveContent( area, new ContentRemovalOptions { ContentTypes = PageContentTypes.Paths, PartialElementHandling = handling } );

        // Keep reports nothing removed and leaves the path. Clip reports a removal, yet one path
        // remains. Remove deletes the path.
        Assert.Equal( handling != PartialElementHandling.Keep, removed );
        Assert.Equal( handling == PartialElementHandling.Remove ? 0 : 1, page.Paths.Count );
      }
    }
  }

  [Fact]
  public void TypesOutsideOptionsAreKeptAndBadOptionsRefused()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      Page page = doc.Pages[ 0 ];
      page.AddText( "Kept text", new Point( 50, 50 ) );

      // The page holds only text, so a paths-only removal finds nothing and returns false. A
      // zero-size area also removes nothing.
      Assert.False( page.RemoveContent( WholePage, new ContentRemovalOptions { ContentTypes = PageContentTypes.Paths } ) );
      Assert.False( page.RemoveContent( new Rectangle( 0, 0, 0, 0 ) ) );
      Assert.Contains( "Kept text", page.GetTextFromArea( WholePage ) );

      // Option values the method does not accept throw ArgumentOutOfRangeException instead of
      // being ignored.
      Assert.Throws<ArgumentOutOfRangeException>( () => page.RemoveContent( WholePage, new ContentRemovalOptions { ContentTypes = (PageContentTypes)0x80 } ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => page.RemoveContent( WholePage, new ContentRemovalOptions { PartialElementHandling = (PartialElementHandling)7 } ) );
    }
  }

  private static string InflateAllStreams( byte[] pdf )
  {
    // The loop uses indexes into raw as byte offsets into pdf, which needs an encoding that maps
    // each byte to one character.
    string raw = System.Text.Encoding.GetEncoding( 28591 ).GetString( pdf );
    var text = new System.Text.StringBuilder( raw );
    // The search also matches the tail of each endstream keyword followed by a line break, and the
    // end check below skips those matches.
    for( int start = raw.IndexOf( "stream\r\n" ); start >= 0; start = raw.IndexOf( "stream\r\n", start + 1 ) )
    {
      int end = raw.IndexOf( "endstream", start );
      int dataStart = start + "stream\r\n".Length + 2; // past the zlib header
      // Skips matches with no endstream after them, streams too short to hold data past the
      // header, and matches that are the end of an endstream keyword.
      if( end < 0 || end <= dataStart || raw.Substring( start - 3, 3 ) == "end" )
        continue;
      try
      {
        // DeflateStream reads raw deflate data, which is why the two zlib header bytes were
        // skipped.
        using( var inflater = new System.IO.Compression.DeflateStream( new MemoryStream( pdf, dataStart, end - dataStart ), System.IO.Compression.CompressionMode.Decompress ) )
        using( var reader = new StreamReader( inflater, System.Text.Encoding.GetEncoding( 28591 ) ) )
        {
          text.Append( reader.ReadToEnd() );
        }
      }
      catch( InvalidDataException )
      {
        // Not a Flate stream.
      }
    }
    // The result starts with the raw file, so uncompressed content is searched as well as the
    // inflated streams.
    return text.ToString();
  }
}
