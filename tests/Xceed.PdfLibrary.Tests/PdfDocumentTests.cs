using System.IO;
using Xceed.PdfLibrary.NET;
using Xunit;

// Mono once aborted while several test classes loaded types in parallel; run them one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

public class PdfDocumentTests
{
  [Fact]
  public void CreateWriteSaveLoad()
  {
    Licenser.Unlock();
    var stream = new MemoryStream();
    using( var doc = PdfDocument.Create( stream ) )
    {
      // A new document already holds one blank page.
      var page = doc.Pages[ 0 ];
      page.AddText( "Hello PDF", new Point( 50, 50 ) );
      doc.Save();
    }
    using( var loaded = PdfDocument.Load( new MemoryStream( stream.ToArray() ) ) )
    {
      Assert.Equal( 1, loaded.Pages.Count );
      Assert.Contains( "Hello PDF", loaded.Pages[ 0 ].GetTextFromArea( new Rectangle( 0, 0, 600, 800 ) ) );
    }
  }
}
