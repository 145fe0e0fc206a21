/*
 * Splits a PDF into new documents, written either to files named after OutputPath or to
 * caller-supplied streams. SplitByPage checks the From/To pair and hands off to one of three
 * workers: each page to its own output, one page, or one inclusive range. SplitByBookmark picks
 * the bookmarks to split on and turns each into a start/end page range, using the whole bookmark
 * tree sorted by target page. For each range it imports those pages into a new document and
 * rebuilds the bookmark subtree, with page indices shifted by the range start. Each output
 * document is created, filled and saved inside its own using block, one at a time.
 */
using System;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  internal static class SplitterHelper
  {
    /// <summary>
    /// Splits a document by page range, extracting pages from 'from' to 'to' (inclusive)
    /// into one or more separate PDF files or streams.
    /// </summary>
    /// <param name="document">The source document to split.</param>
    /// <param name="options">
    /// Split options that control the output behavior. Three modes are supported:
    /// 
    /// - Split all pages into separate files: leave From and To unset.
    /// 
    /// - Split a single page: set From and To to the same zero-based page index.
    /// 
    /// - Split a range of pages: set From and To to a valid range (inclusive).
    /// 
    /// Note: Both From and To must be specified, or neither. 
    /// Setting only one will throw an ArgumentException.
    /// </param>
    /// <exception cref="ArgumentException">Thrown when only one of From/To is specified.</exception>
    /// <exception cref="IndexOutOfRangeException">Thrown when page indices exceed the document's page count.</exception>
    internal static void SplitByPage(PdfDocument document, SplitByPageOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      // Output target checks live on the options object. The page index checks come next because
      // they need the document's page count.
      options.ValidateOutput();
      // This runs before the mode choice below, so after it From and To are either both null or
      // both set and below the page count. The last branch therefore reads both .Value properties
      // only when they differ; From = 2, To = 5 gives one output holding one-based pages 3 to 6.
      ValidateSplitByPageOptions(document, options);

      // Determine split mode based on provided indices
      if (!options.From.HasValue && !options.To.HasValue)
      {
        // Mode 1: Split each page into its own separate PDF
        SplitAllPagesIndividually(document, options);
      }
      else if (options.From.HasValue && options.To.HasValue && options.From.Value == options.To.Value)
      {
        // Mode 2: Split a single page into its own PDF
        SplitSinglePage(document, options.From.Value, options);
      }
      else
      {
        // Mode 3: Split a range of pages into one PDF
        SplitPageRange(document, options.From.Value, options.To.Value, options);
      }
    }

    /// <summary>
    /// Checks each set index against Pages.Count. With 10 pages, To = 10 throws
    /// IndexOutOfRangeException and To = 9 passes. To is tested before From, so when both are too
    /// large the message names To.
    /// </summary>
    private static void ValidateSplitByPageOptions(PdfDocument document, SplitByPageOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      // Mode 1: Split each page individually - no further validation needed
      if (!options.From.HasValue && !options.To.HasValue)
        return;

      // Mode 2 & 3: Single page or range - validate indices
      if (options.From.HasValue != options.To.HasValue)
        throw new ArgumentException("Both From and To must be specified, or neither.");

      // Validate that pages are not out of document range
      if (options.To.HasValue && options.To.Value >= document.Pages.Count)
        throw new IndexOutOfRangeException(string.Format("To index ({0}) exceeds total page count ({1}).", options.To.Value, document.Pages.Count));

      if (options.From.HasValue && options.From.Value >= document.Pages.Count)
        throw new IndexOutOfRangeException(string.Format("From index ({0}) exceeds total page count ({1}).", options.From.Value, document.Pages.Count));
    }

    /// <summary>
    /// Makes one output per page, in page order, each holding just that page. In stream mode stream
    /// i receives page i, so at least Pages.Count streams are required and extra ones go unused. In
    /// file mode the name is built from OutputPath with a one-based suffix: for 'out/report.pdf',
    /// page index 2 goes to 'out/report_Page_3.pdf'.
    /// </summary>
    private static void SplitAllPagesIndividually(PdfDocument document, SplitByPageOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      int pageCount = document.Pages.Count;

      if (options.UsesStreams && options.OutputStreams.Count < pageCount)
        throw new ArgumentException(
          string.Format(
            "OutputStreams contains {0} streams but document has {1} pages. ", options.OutputStreams.Count, pageCount)
          + "When splitting all pages individually, provide one stream per page.");

      // A document with no pages produces no outputs at all.
      for (int i = 0; i < pageCount; i++)
      {
        // Resolve output path when not using streams
        string outputPath = null;
        if (!options.UsesStreams)
        {
          outputPath = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(options.OutputPath),
            string.Format(
              "{0}_Page_{1}.pdf",
                    System.IO.Path.GetFileNameWithoutExtension(options.OutputPath), i + 1));
        }


        // Each new document is disposed at the end of its pass through the loop, before the next
        // page is handled, so only one output document is open at a time.
        using (PdfDocument newDoc = options.UsesStreams ? PdfDocument.Create(options.OutputStreams[i]) : PdfDocument.Create(outputPath))
        {
          // Import the single page and save
          newDoc.Pages.ImportPageRange(document, i, i, 0, true);
          newDoc.Save();
        }
      }
    }

    /// <summary>
    /// Writes one page to a single output. In stream mode that is the first stream and any others
    /// are ignored. In file mode the file is named as in SplitAllPagesIndividually, so index 0 of
    /// 'report.pdf' becomes 'report_Page_1.pdf' in the same directory.
    /// </summary>
    private static void SplitSinglePage(PdfDocument document, int pageIndex, SplitByPageOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      System.IO.Stream outputStream = null;
      string outputPath = null;

      if (options.UsesStreams)
      {
        // Only index 0 is read, so a non-empty list is the only stream requirement.
        if (options.OutputStreams.Count <= 0)
          throw new ArgumentException("OutputStreams does not contains enough streams to build a document.");

        // Use the first stream
        outputStream = options.OutputStreams[0];
      }
      else
      {
        outputPath = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(options.OutputPath),
            string.Format(
              "{0}_Page_{1}.pdf",
                    System.IO.Path.GetFileNameWithoutExtension(options.OutputPath), pageIndex + 1));
      }

      using (var newDoc = options.UsesStreams ? PdfDocument.Create(outputStream) : PdfDocument.Create(outputPath))
      {
        // Import the single page and save
        newDoc.Pages.ImportPageRange(document, pageIndex, pageIndex, 0, true);
        newDoc.Save();
      }
    }

    /// <summary>
    /// Copies the inclusive range from..to into one output. The file name carries both one-based
    /// bounds, so from = 2, to = 5 on 'report.pdf' gives 'report_Pages_3_to_6.pdf'.
    /// </summary>
    private static void SplitPageRange(PdfDocument document, int from, int to, SplitByPageOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      System.IO.Stream outputStream = null;
      string outputPath = null;

      if (options.UsesStreams)
      {
        if (options.OutputStreams.Count <= 0)
          throw new ArgumentException("OutputStreams does not contains enough streams to build a document.");

        // Use the first stream
        outputStream = options.OutputStreams[0];
      }
      else
      {
        outputPath = System.IO.Path.Combine(
            System.IO.Path.GetDirectoryName(options.OutputPath),
            string.Format(
              "{0}_Pages_{1}_to_{2}.pdf",
                    System.IO.Path.GetFileNameWithoutExtension(options.OutputPath), from + 1, to + 1));
      }

      using (var newDoc = options.UsesStreams ? PdfDocument.Create(outputStream) : PdfDocument.Create(outputPath))
      {
        // Import the page range and save
        newDoc.Pages.ImportPageRange(document, from, to, 0, true);
        newDoc.Save();
      }
    }

    /// <summary>
    /// Splits a document by bookmarks at a specific level, extracting each bookmark's section 
    /// into a separate PDF file or stream.
    /// </summary>
    /// <param name="document">The source document to split.</param>
    /// <param name="options">
    /// Split options that control the output behavior.
    /// 
    /// - Without a Bookmark: the document bookmarks whose Level equals Level are split.
    /// - With a Bookmark: Level is relative to that bookmark, which itself is at level 1.
    /// </param>
    /// <exception cref="InvalidOperationException">Thrown when no bookmarks are found at the specified level.</exception>
    internal static void SplitByBookmark(PdfDocument document, SplitByBookmarkOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      // Unlike SplitByPage there are no index checks here. An empty bookmark selection is the only
      // early failure, and it is raised after the output checks.
      options.ValidateOutput();

      // Collect bookmarks at the specified level
      var targetBookmarks = GetBookmarksForSplitting(document, options);

      // Also thrown when Level asks for a depth deeper than any branch, or when a relative Level
      // is zero or negative, since neither collector then adds anything.
      if (targetBookmarks.Count == 0)
        throw new InvalidOperationException("No bookmarks found at the specified level for splitting.");

      // Build page ranges for each bookmark (including child content)
      var bookmarkRanges = BuildBookmarkPageRanges(document, targetBookmarks);

      // Process each bookmark range
      for (int i = 0; i < bookmarkRanges.Count; i++)
      {
        var range = bookmarkRanges[i];
        // The loop index is also the fallback stream index in SplitBookmarkRange, so range i
        // writes to OutputStreams[i] unless the title map names another stream.
        SplitBookmarkRange(document, range, options, i);
      }
    }

    /// <summary>
    /// Returns the bookmarks whose sections become outputs, in depth-first tree order. That order
    /// later decides which selected bookmark counts as the next one when end pages are computed.
    /// </summary>
    private static System.Collections.Generic.List<Bookmark> GetBookmarksForSplitting(PdfDocument document, SplitByBookmarkOptions options)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      var result = new System.Collections.Generic.List<Bookmark>();

      // If a parent bookmark is specified, split its descendants at the relative Level.
      if (options.Bookmark != null)
      {
        // bookmark itself is at relative level 1, so Level=2 => direct children, etc.
        CollectBookmarksAtRelativeLevel(options.Bookmark, options.Level, result);
      }
      else
      {
        // Split document bookmarks whose Level matches the requested Level.
        CollectBookmarksAtAbsoluteLevel(document.Bookmarks, options.Level, result);
      }

      return result;
    }

    /// <summary>
    /// Goes one level deeper per call, lowering relativeLevel until it reaches 1. For example,
    /// relativeLevel = 3 collects the parent's grandchildren, left to right, and skips the children
    /// and anything deeper. A branch that ends before the target depth adds nothing. A start value
    /// below 1 never reaches 1, so the call only walks the tree.
    /// </summary>
    private static void CollectBookmarksAtRelativeLevel(Bookmark parentBookmark, int relativeLevel, System.Collections.Generic.List<Bookmark> result)
    {
      // "relativeLevel" is one-based depth from parentBookmark.
      // Collect bookmarks at depth relativeLevel; do not collect intermediate depth levels.
      if (relativeLevel == 1)
      {
        result.Add(parentBookmark);
        return;
      }

      // Otherwise, recurse into children until we reach the desired depth.
      foreach (var child in parentBookmark.Children)
      {
        CollectBookmarksAtRelativeLevel(child, relativeLevel - 1, result);
      }
    }

    /// <summary>
    /// Compares each bookmark's Level property with targetLevel, so a level number means whatever
    /// Level reports. A match is added and its children are not searched, so a bookmark is never
    /// collected together with one of its ancestors. A subtree whose root has a Level greater than
    /// targetLevel is skipped entirely.
    /// </summary>
    private static void CollectBookmarksAtAbsoluteLevel(BookmarkCollection bookmarks, int targetLevel, System.Collections.Generic.List<Bookmark> result)
    {
      foreach (var bookmark in bookmarks)
      {
        if (bookmark.Level == targetLevel)
        {
          // Found a bookmark at the target level, add it
          result.Add(bookmark);
        }
        else if (bookmark.Level < targetLevel && bookmark.Children.Count > 0)
        {
          // Keep searching in children
          CollectBookmarksAtAbsoluteLevel(bookmark.Children, targetLevel, result);
        }
      }
    }

    /// <summary>
    /// Turns each selected bookmark into an inclusive page range. The start is the bookmark's own
    /// target page. The end begins at the last page and is cut back to just before the next
    /// selected bookmark's page. It is also cut to just before the first later bookmark in the
    /// page-sorted tree that points past the start and is not a descendant. Neither cut goes below
    /// the start. The end is then pushed out to cover every descendant's page, so ranges can
    /// overlap. With 10 pages and sections at pages 0, 3 and 7, the ranges are 0-2, 3-6 and 7-9.
    /// </summary>
    private static System.Collections.Generic.List<BookmarkPageRange> BuildBookmarkPageRanges(PdfDocument document, System.Collections.Generic.List<Bookmark> bookmarks)
    {
      var ranges = new System.Collections.Generic.List<BookmarkPageRange>();
      // Holds every bookmark in the document that has a target, ordered by page and then by depth,
      // so a parent comes before its children on the same page. OrderBy and ThenBy are stable
      // sorts, so fully equal keys keep their tree order.
      System.Collections.Generic.List<Bookmark> allBookmarksSorted = System.Linq.Enumerable.ToList(
          System.Linq.Enumerable.ThenBy(
              System.Linq.Enumerable.OrderBy(
                  System.Linq.Enumerable.Where(
                      FlattenBookmarks(document.Bookmarks),
                      (b) => b.TargetPageIndex.HasValue),
                      (b) => b.TargetPageIndex.Value),
                      (b) => GetBookmarkLevel(b)));

      for (int i = 0; i < bookmarks.Count; i++)
      {
        var bookmark = bookmarks[i];
        // A bookmark without a target starts its section at the first page.
        int startPage = bookmark.TargetPageIndex ?? (int)0;
        int endPage = document.Pages.Count - 1;

        // Peek at the neighbouring bookmark so a bookmark to the next page does not import that page.
        if (i < bookmarks.Count - 1)
        {
          var nextBookmark = bookmarks[i + 1];
          if (nextBookmark.TargetPageIndex.HasValue)
          {
            // Max(startPage, ...) keeps the range from inverting. If the next bookmark also
            // targets page 3, then 3 - 1 = 2 is raised back to 3, giving a one-page range. The
            // same holds when the next bookmark points to an earlier page.
            endPage = System.Math.Min(endPage, System.Math.Max(startPage, nextBookmark.TargetPageIndex.Value - 1));
          }
        }

        // Find the next bookmark that starts a different page section anywhere after this one in document order.
        // A bookmark that points to the same page as the current section is still part of that section, even
        // when it appears later in the bookmark list.
        int currentBookmarkIndexInDocument = allBookmarksSorted.IndexOf(bookmark);
        // Every entry in the sorted list has a target, so .Value is present. The scan starts just
        // after this bookmark's position. Entries on the same page are passed over because the
        // test needs a page strictly greater than startPage. Descendants are skipped since their
        // pages belong to this section. For a section at page 3 with a child at page 5 and an
        // unrelated bookmark at page 8, this scan ends the section at page 7.
        for (int j = currentBookmarkIndexInDocument + 1; j < allBookmarksSorted.Count; j++)
        {
          var candidate = allBookmarksSorted[j];
          if (candidate.TargetPageIndex.Value > startPage && !IsDescendant(candidate, bookmark))
          {
            endPage = System.Math.Min(endPage, System.Math.Max(startPage, candidate.TargetPageIndex.Value - 1));
            break;
          }
        }

        // Include all child bookmark target ranges by extending end page
        var childPages = GetAllChildBookmarkPages(bookmark);
        if (childPages.Count > 0)
        {
          // This can reach past the cuts made above. A child at page 9 sets the end to 9 even when
          // an unrelated section starts at page 7.
          endPage = System.Math.Max(endPage, childPages.Max());
        }

        ranges.Add(new BookmarkPageRange
        {
          Bookmark = bookmark,
          StartPage = startPage,
          EndPage = endPage
        });
      }

      return ranges;
    }

    /// <summary>
    /// Walks the tree in pre-order: each bookmark is followed by its whole subtree before its next
    /// sibling. The stable sort above keeps this order for bookmarks with equal page and depth.
    /// </summary>
    private static System.Collections.Generic.List<Bookmark> FlattenBookmarks(BookmarkCollection collection)
    {
      var result = new System.Collections.Generic.List<Bookmark>();
      foreach (var bookmark in collection)
      {
        result.Add(bookmark);
        result.AddRange(FlattenBookmarks(bookmark.Children));
      }
      return result;
    }

    /// <summary>
    /// Climbs the ParentBookmark chain comparing references, so a bookmark is not its own
    /// descendant, and a bookmark with the same title elsewhere in the tree does not match.
    /// </summary>
    private static bool IsDescendant(Bookmark candidate, Bookmark ancestor)
    {
      for (var current = candidate.ParentBookmark; current != null; current = current.ParentBookmark)
      {
        if (ReferenceEquals(current, ancestor))
          return true;
      }

      return false;
    }

    /// <summary>
    /// Counts ancestors through ParentBookmark, so a top-level bookmark gives 0 and its child gives
    /// 1. It serves only as a sort key, separate from the Level property used for selection.
    /// </summary>
    private static int GetBookmarkLevel(Bookmark b)
    {
      int level = 0;
      var current = b.ParentBookmark;
      while (current != null)
      {
        level++;
        current = current.ParentBookmark;
      }
      return level;
    }

    /// <summary>
    /// Collects the target pages of every descendant at any depth, in pre-order. A descendant
    /// without a target adds nothing, but its own children are still searched. An empty list leaves
    /// the caller's end page unchanged.
    /// </summary>
    private static System.Collections.Generic.List<int> GetAllChildBookmarkPages(Bookmark bookmark)
    {
      var result = new System.Collections.Generic.List<int>();

      foreach (var child in bookmark.Children)
      {
        if (child.TargetPageIndex.HasValue)
          result.Add(child.TargetPageIndex.Value);

        result.AddRange(GetAllChildBookmarkPages(child));
      }

      return result;
    }

    /// <summary>
    /// Picks one output for the range and fills it. In stream mode, a BookmarkTitleToStreamIndex
    /// entry for the bookmark's title takes priority; otherwise the range index picks the stream.
    /// In file mode the cleaned title is appended to the OutputPath name, so a section titled
    /// 'Intro' from 'report.pdf' goes to 'report_Intro.pdf'.
    /// </summary>
    private static void SplitBookmarkRange(PdfDocument document, BookmarkPageRange range, SplitByBookmarkOptions options, int rangeIndex)
    {
      if (document == null)
        throw new ArgumentNullException("document", "The param 'document' cannot be null.");

      if (options == null)
        throw new ArgumentNullException("options", "The param 'options' cannot be null.");

      System.IO.Stream outputStream = null;
      string outputPath = null;

      if (options.UsesStreams)
      {
        int streamIndex;
        if (options.BookmarkTitleToStreamIndex != null &&
            options.BookmarkTitleToStreamIndex.TryGetValue(range.Bookmark.Title, out streamIndex))
        {
          outputStream = options.OutputStreams[streamIndex];
        }
        else if (rangeIndex < options.OutputStreams.Count)
        {
          outputStream = options.OutputStreams[rangeIndex];
        }
        else
        {
          // Reached when the title has no map entry and the range index is past the last stream,
          // for example the third section when only two streams were given.
          throw new ArgumentException("OutputStreams does not contain enough streams to build a document.");
        }
      }
      else
      {
        var bookmarkTitle = SanitizeFilename(range.Bookmark.Title);
        // Sections whose cleaned titles match get a one-based range suffix so each has its own file.
        var selectedBookmarks = GetBookmarksForSplitting(document, options);
        if (selectedBookmarks.Where((b, k) => k != rangeIndex && string.Equals(SanitizeFilename(b.Title), bookmarkTitle, StringComparison.OrdinalIgnoreCase)).Any())
          bookmarkTitle += "_" + (rangeIndex + 1);
        outputPath = System.IO.Path.Combine(
          System.IO.Path.GetDirectoryName(options.OutputPath),
          System.IO.Path.GetFileNameWithoutExtension(options.OutputPath) + "_" + bookmarkTitle + ".pdf");
      }

      // Create new document for this bookmark section
      using (var newDoc = options.UsesStreams ? PdfDocument.Create(outputStream) : PdfDocument.Create(outputPath))
      {
        // Import the page range
        newDoc.Pages.ImportPageRange(document, range.StartPage, System.Math.Min(range.EndPage, document.Pages.Count - 1), 0, true);

        // Recreate bookmark structure in the new document
        CopyBookmarkHierarchy(range.Bookmark, newDoc, range.StartPage);

        // Saving comes last. CopyBookmarkHierarchy looks up pages by index in the new document, so
        // it has to run after ImportPageRange has added them. The import end is clamped to the
        // source's last page.
        newDoc.Save();
      }
    }

    /// <summary>
    /// Rebuilds the section bookmark and its whole subtree as a new top-level entry in the target
    /// document. Title and styling are copied as they are. Destinations are shifted by pageOffset,
    /// the range's first page, so a source target of page 5 in a range starting at page 3 becomes
    /// page 2 of the new document.
    /// </summary>
    private static void CopyBookmarkHierarchy(Bookmark sourceBookmark, PdfDocument targetDocument, int pageOffset)
    {
      // Create a new bookmark for the target document
      var newBookmark = new Bookmark(sourceBookmark.Title)
      {
        IsBold = sourceBookmark.IsBold,
        IsItalic = sourceBookmark.IsItalic,
        IsExpanded = sourceBookmark.IsExpanded,
        TitleColor = sourceBookmark.TitleColor
      };

      CopyBookmarkTarget(sourceBookmark, newBookmark, pageOffset, targetDocument);

      // Add to target document
      targetDocument.Bookmarks.Add(newBookmark);

      // Recursively copy children
      foreach (var childBookmark in sourceBookmark.Children)
      {
        CopyBookmarkHierarchyRecursive(childBookmark, newBookmark, pageOffset, targetDocument);
      }
    }

    /// <summary>
    /// Makes the same copy as CopyBookmarkHierarchy, but attaches the new bookmark under its
    /// already-copied parent instead of at the document's top level.
    /// </summary>
    private static void CopyBookmarkHierarchyRecursive(Bookmark sourceBookmark, Bookmark parentBookmark, int pageOffset, PdfDocument targetDocument)
    {
      var newBookmark = new Bookmark(sourceBookmark.Title)
      {
        IsBold = sourceBookmark.IsBold,
        IsItalic = sourceBookmark.IsItalic,
        IsExpanded = sourceBookmark.IsExpanded,
        TitleColor = sourceBookmark.TitleColor
      };

      CopyBookmarkTarget(sourceBookmark, newBookmark, pageOffset, targetDocument);

      parentBookmark.Children.Add(newBookmark);

      // Recursively copy children
      foreach (var childBookmark in sourceBookmark.Children)
      {
        CopyBookmarkHierarchyRecursive(childBookmark, newBookmark, pageOffset, targetDocument);
      }
    }

    /// <summary>
    /// Leaves the new bookmark without a destination when the source has no target page, or when
    /// the shifted index falls outside the new document. For example, a child pointing at page 1 in
    /// a range starting at 3 gives 1 - 3 = -2.
    /// </summary>
    private static void CopyBookmarkTarget(Bookmark sourceBookmark, Bookmark targetBookmark, int pageOffset, PdfDocument targetDocument)
    {
      if (sourceBookmark == null)
        throw new ArgumentNullException("sourceBookmark");

      if (targetBookmark == null)
        throw new ArgumentNullException("targetBookmark");

      if (targetDocument == null)
        throw new ArgumentNullException("targetDocument");

      int? pageIndex = sourceBookmark.TargetPageIndex;
      if (!pageIndex.HasValue)
        return;

      int targetPageIndex = pageIndex.Value - pageOffset;
      if (targetPageIndex < 0 || targetPageIndex >= targetDocument.Pages.Count)
        return;

      // Keeps the rest of the source destination and swaps in the new document's page object at
      // the shifted index.
      targetBookmark.Destination = sourceBookmark.Destination.WithPage(targetDocument.Pages[targetPageIndex]);
    }

    /// <summary>
    /// Splits the title on each character the platform forbids in file names and rejoins the pieces
    /// with '_'. Runs of forbidden characters become one underscore and leading or trailing ones
    /// vanish, so 'A/B' gives 'A_B' and '/A' gives 'A'. A null or empty title gives 'Untitled'. The
    /// result is cut to at most 100 characters.
    /// </summary>
    private static string SanitizeFilename(string filename)
    {
      if (string.IsNullOrEmpty(filename))
        return "Untitled";

      var invalidChars = System.IO.Path.GetInvalidFileNameChars();
      var sanitized = string.Join("_", filename.Split(invalidChars, System.StringSplitOptions.RemoveEmptyEntries));

      // Limit length to reasonable display size
      if (sanitized.Length > 100)
        sanitized = sanitized.Substring(0, 100);

      return sanitized;
    }
  }
}
