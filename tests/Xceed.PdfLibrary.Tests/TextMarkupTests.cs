/*
 * Tests text search and markup. A highlight made from a FindText match takes the match's bounds,
 * and after save and reload it is read back as a highlight whose marked text contains the searched
 * word. A second test checks that the search resumes correctly after a partial match.
 */
using System.IO;
using System.Linq;
using Xceed.PdfLibrary.NET;
using Xunit;

public class TextMarkupTests
{
  [Fact]
  public void HighlightOfFoundTextSurvivesSaveAndReload()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      var page = doc.Pages[ 0 ];
      page.AddText( "Hello highlighted world", new Point( 50, 50 ) );
      TextMatch match = page.FindText( new TextSearchOptions( "highlighted" ) ).Single();
      // AddHighlight takes its bounds from the match, as the next assert checks.
      TextMarkup highlight = page.TextMarkups.AddHighlight( match );
      Assert.Equal( TextMarkupType.Highlight, highlight.Type );
      Assert.Equal( match.Bounds, highlight.Bounds );
      doc.Save();
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      TextMarkup markup = loaded.Pages[ 0 ].TextMarkups.Single();
      Assert.Equal( TextMarkupType.Highlight, markup.Type );
      // Contains, not Equal, so extra characters under the highlighted area do not fail the test.
      Assert.Contains( "highlighted", markup.MarkedText );
    }
  }

  [Fact]
  public void FindTextRestartsInsideAPartialMatch()
  {
    Licenser.Unlock();
    using( var doc = PdfDocument.Create( new MemoryStream() ) )
    {
      var page = doc.Pages[ 0 ];
      // In "1123" the search for "123" matches the first "1", then fails on the second "1" against
      // "2". The real match starts at that second "1", so a search that skipped past the failed
      // character would miss it. "11120" likewise holds "1120" from its second character.
      page.AddText( "Order 1123 and 11120", new Point( 50, 50 ) );
      Assert.Single( page.FindText( new TextSearchOptions( "123" ) ) );
      Assert.Single( page.FindText( new TextSearchOptions( "1120" ) ) );
    }
  }
}
