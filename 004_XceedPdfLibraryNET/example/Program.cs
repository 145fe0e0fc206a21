/*
 * Builds a PDF in a memory stream, adds text to its first page and saves it, then prints the byte
 * count; any exception prints its type and message and returns 1.
 */
using System;
using System.IO;
using Xceed.PdfLibrary.NET;

static class Program
{
  static int Main()
  {
    try
    {
      var stream = new MemoryStream();
      using( var doc = PdfDocument.Create( stream ) )
      {
        doc.Pages[ 0 ].AddText( "Hello PDF", new Point( 50, 50 ) );
        doc.Save();
      }
      Console.WriteLine( "Saved " + stream.Length + " bytes." );
      return 0;
    }
    catch( Exception ex )
    {
      Console.WriteLine( ex.GetType().Name + ": " + ex.Message );
      return 1;
    }
  }
}
