/*
 * Imports page ranges from source documents into a target document one after another, starting at
 * options.PageIndex or at the end. The index returned by ImportPageRange is passed back in, so
 * each document's pages follow those of the previous one. Only the first imported document may
 * replace a lone empty target page.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class MergeHelper
  {
    internal static void Merge( PdfDocument targetDocument, MergeOptions options )
    {
      if( targetDocument == null )
        throw new ArgumentNullException( "targetDocument" );

      if( options == null )
        throw new ArgumentNullException( "options" );

      if( options.Documents.Any( document => document == targetDocument ) )
        throw new ArgumentException( "A document cannot be merged into itself.", "options" );

      // Without PageIndex, pages go after the last page; the range check below applies only when
      // PageIndex was given.
      int insertionIndex = options.PageIndex ?? targetDocument.Pages.Count;

      if( options.PageIndex.HasValue
        && ( ( insertionIndex < 0 ) || ( insertionIndex > targetDocument.Pages.Count ) ) )
      {
        throw new ArgumentOutOfRangeException( "PageIndex", "Insertion index is out of range for target document." );
      }

      //Note: If the target document currently contains an implicit blank page,
      //      the first imported source document should replace that page instead
      //      of appending a second page after it. This preserves the natural
      //      workflow where an empty PdfDocument can be used as the merge target.
      bool canReplaceDefaultBlankPage = ( targetDocument.Pages.Count == 1 )
        && ( ( insertionIndex == 0 ) || ( insertionIndex == 1 ) )
        && IsEmptyPage( targetDocument.Pages[ 0 ] );

      foreach( PdfDocument sourceDocument in options.Documents )
      {
        if( sourceDocument == null )
          continue;

        int fromIndex = 0;
        int toIndex = sourceDocument.Pages.Count - 1;

        // From and To are honored only when exactly one document is given; with several, each
        // document is imported whole. Count() enumerates Documents again on every iteration.
        if( options.Documents.Count() == 1 )
        {
          fromIndex = options.From ?? 0;
          toIndex = options.To ?? sourceDocument.Pages.Count - 1;
        }

        if( fromIndex < 0 || fromIndex >= sourceDocument.Pages.Count )
          throw new IndexOutOfRangeException( string.Format( "Start page index {0} is out of range for source document.", fromIndex ) );

        if( toIndex < 0 || toIndex >= sourceDocument.Pages.Count )
          throw new IndexOutOfRangeException( string.Format( "End page index {0} is out of range for source document.", toIndex ) );

        // A reversed range is accepted and swapped, e.g. From 5 and To 2 import pages 2 through 5.
        if( fromIndex > toIndex )
        {
          int temp = fromIndex;
          fromIndex = toIndex;
          toIndex = temp;
        }

        // The returned index becomes the insertion point for the next source document.
        insertionIndex = targetDocument.Pages.ImportPageRange(
          sourceDocument,
          fromIndex,
          toIndex,
          insertionIndex,
          canReplaceDefaultBlankPage );

        // Cleared after the first imported document so later ones are inserted rather than
        // replacing a page; a skipped null document leaves it set.
        canReplaceDefaultBlankPage = false;
      }
    }

    /// <summary>
    /// A null page counts as empty.
    /// </summary>
    private static bool IsEmptyPage( Page page )
    {
      if( page == null )
        return true;

      // Note: An implicit new page is only replaced when the target document
      //       still looks like the original template page. Once the page or
      //       its form fields, watermarks or hyperlinks are populated, merge
      //       is treated as an explicit destination and new pages are inserted.
      return ( page.PageContentOperators.Count == 0 )
        && ( page.ContentItems.Count == 0 )
        && ( page.FormFields.Count == 0 )
        && ( page.Watermarks.Count == 0 )
        && ( page.Hyperlinks.Count == 0 );
    }
  }
}
