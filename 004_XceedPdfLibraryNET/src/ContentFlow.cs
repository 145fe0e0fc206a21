/*
 * Collects paragraphs, images and page breaks in order, then lays them out down a document's
 * pages, inserting a new page after the current one whenever an item does not fit. ContentFlow
 * only records entries, and each entry takes a snapshot of its ContentFlowItemOptions for spacing
 * and KeepWithNext. ContentFlowLayout.LayoutFlow walks the entries from a starting page and
 * position. It measures runs of KeepWithNext items with FitsKeepGroup before drawing them. It
 * returns the last page used and the position after the final item. The gap between neighbours is
 * the larger of one item's SpaceAfter and the next item's SpaceBefore, not their sum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public sealed class ContentFlow
  {
    /// <summary>
    /// Entries in insertion order; LayoutFlow reads them through FlowEntries without removing them,
    /// so one flow can be laid out more than once.
    /// </summary>
    readonly List<FlowEntry> m_entries = new List<FlowEntry>();

    public ContentFlow()
    {
    }

    /// <summary>
    /// Get the Flow entries of this instance.
    /// </summary>
    internal IList<FlowEntry> FlowEntries
    {
      get
      {
        return m_entries;
      }
    }

    /// <summary>
    /// Adds a paragraph to the content flow.
    /// The content is rendered in a way similar to Page:AddParagraph().
    /// </summary>
    /// <param name="text">The text to be written. Portions of it
    /// will not be written if it does not fit. In this case, an
    /// instance of ParagraphLayoutResult will be returned by the
    /// AddParagraph method to determine how much text was consumed.</param>
    /// <param name="textStyle">The TextStyle used to write the text,
    /// including horizontal alignment.</param>
    /// <param name="paragraphStyle">The ParagraphStyle used to
    /// write the text.</param>
    public void AddParagraph( string text, TextStyle textStyle = null,
      ParagraphStyle paragraphStyle = null, ContentFlowItemOptions options = null )
    {
      // Empty text adds no entry, so it never takes space or a place in a KeepWithNext group.
      if( text == null || text == string.Empty )
        return;

      m_entries.Add( new FlowParagraphEntry( text, textStyle, null, paragraphStyle, options ) );
    }

    /// <summary>
    /// Adds a paragraph composed of several runs with distinct styles on the same text line.
    /// </summary>
    public void AddParagraph( IEnumerable<TextRun> runs, ParagraphStyle paragraphStyle = null, ContentFlowItemOptions options = null )
    {
      if( runs == null )
        return;

      // Empty runs are dropped and the rest copied into an array, so later changes to the caller's
      // sequence do not reach the entry; if nothing remains, no entry is added.
      var runsCopy = runs.Where( run => run.Text.Length > 0 ).ToArray();
      if( runsCopy.Length == 0 )
        return;

      m_entries.Add( new FlowParagraphEntry( null, null, runsCopy, paragraphStyle, options ) );
    }

    /// <summary>
    /// Adds an image that is measured and drawn as part of this content flow.
    /// </summary>
    /// <param name="imageSource">The image to add. It remains owned by the caller.</param>
    /// <param name="imageSize">The optional drawing size. When null, the image pixel size is used.</param>
    /// <param name="alignment">The horizontal alignment inside the current page content area.</param>
    /// <param name="options">The optional flow item positioning options.</param>
    public void AddImage( ImageSource imageSource, Size? imageSize = null, HorizontalAlignment alignment = HorizontalAlignment.Centered, ContentFlowItemOptions options = null )
    {
      if( imageSource == null )
        return;

      // With no explicit size, the pixel width and height are used directly as document units. The
      // check covers both sources, so an image with zero pixels also throws, reported under
      // imageSize.
      var size = imageSize.HasValue ? imageSize.Value : new Size( imageSource.Width, imageSource.Height );
      if( !MathUtils.IsFinite( size.Width ) || size.Width <= 0 || !MathUtils.IsFinite( size.Height ) || size.Height <= 0 )
        throw new ArgumentOutOfRangeException( "imageSize", "The image width and height must be finite and positive." );

      m_entries.Add( new FlowImageEntry( imageSource, size, alignment, options ) );
    }

    /// <summary>
    /// Adds a page break to the content flow.
    /// </summary>
    public void AddPageBreak()
    {
      // The break carries default options, but LayoutFlow skips its SpaceAfter and resets spacing
      // on the new page.
      m_entries.Add( new FlowPageBreakEntry() );
    }
  }

  /// <summary>
  /// Controls spacing and pagination for an item added to a content flow.
  /// </summary>
  public sealed class ContentFlowItemOptions
  {
    /// <summary>
    /// Gap below an item both when options are omitted and when a fresh options object is created.
    /// </summary>
    internal const double DefaultSpaceAfter = 6.0;

    double m_spaceBefore = 0.0;
    double m_spaceAfter = DefaultSpaceAfter;

    public ContentFlowItemOptions()
    {
    }

    public bool KeepWithNext
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the space left below the item, in document units.
    /// </summary>
    public double SpaceAfter
    {
      get
      {
        return m_spaceAfter;
      }
      set
      {
        // Rejected values throw InvalidDataException, not an argument exception.
        if( !MathUtils.IsFinite( value ) || value < 0 )
          throw new InvalidDataException( "The SpaceAfter must be finite and non-negative." );

        m_spaceAfter = value;
      }
    }

    /// <summary>
    /// Gets or sets the space left above the item, in document units.
    /// </summary>
    public double SpaceBefore
    {
      get
      {
        return m_spaceBefore;
      }
      set
      {
        if( !MathUtils.IsFinite( value ) || value < 0 )
          throw new InvalidDataException( "The SpaceBefore must be finite and non-negative." );

        m_spaceBefore = value;
      }
    }
  }

  internal static class ContentFlowLayout
  {
    /// <summary>
    /// verticalPosition is measured from the top of the page's content box, while the returned
    /// NextVerticalPosition has ContentBox.Top added. A null flow returns null without touching the
    /// page.
    /// </summary>
    internal static ContentFlowLayoutResult LayoutFlow( ContentFlow flow, Page page, double verticalPosition )
    {
      if( flow == null )
        return null;

      if( page == null )
        throw new ArgumentNullException( "page" );

      if( !MathUtils.IsFinite( verticalPosition ) || verticalPosition < 0 )
        throw new ArgumentOutOfRangeException( "verticalPosition", verticalPosition, "The vertical position must be finite and non-negative." );

      // For an empty flow the page is not checked against the document, and the result is
      // ContentBox.Top plus the start position, for example 72 plus 20 gives 92.
      if( flow.FlowEntries.Count == 0 )
        return new ContentFlowLayoutResult( page, page.ContentBox.Top + verticalPosition );

      PageCollection pages = page.Document.Pages;
      int pageIndex = pages.IndexOf( page );
      if( pageIndex < 0 )
        throw new InvalidOperationException( "The starting page is no longer in the document." );

      double currentVerticalPosition = verticalPosition;
      // Despite its name, this holds the previous entry's SpaceAfter. It is 0 at the start and
      // after a page break, so the next item then gets only its own SpaceBefore.
      double currentSpaceBefore = 0;
      IList<FlowEntry> entries = flow.FlowEntries;
      int keepGroupEndIndex = -1;

      for( int entryIndex = 0; entryIndex < entries.Count; entryIndex++ )
      {
        FlowEntry entry = entries[ entryIndex ];
        double firstSpaceBefore = GetEffectiveSpace( currentSpaceBefore, entry.SpaceBefore );
        // Example: at position 100 after an item with SpaceAfter 6, an entry with SpaceBefore 10
        // starts at 110. The start is capped at the content height, and an empty content box puts
        // it at 0.
        double firstItemTop = page.ContentBox.IsEmpty
          ? 0 : Math.Min( page.ContentBox.Height, currentVerticalPosition + firstSpaceBefore );

        // A group is measured only at its first entry, and entries inside an already checked group
        // skip this test. Page breaks are excluded because they end a group rather than start one.
        if( entryIndex > keepGroupEndIndex
          && entry.KeepWithNext
          && !( entry is FlowPageBreakEntry ) )
        {
          Page fittingPage = EnsureKeepGroupFits( entries, entryIndex, page, pageIndex,
            firstItemTop, out keepGroupEndIndex );
          // A different page means the group moved to a newly inserted page, so layout restarts at
          // its top and the first item's SpaceBefore is dropped, matching the position 0 used when
          // measuring there.
          if( !ReferenceEquals( fittingPage, page ) )
          {
            page = fittingPage;
            pageIndex++;
            currentVerticalPosition = 0;
            currentSpaceBefore = 0;
            firstItemTop = 0;
          }
        }

        if( entry is FlowPageBreakEntry )
        {
          // Inserting at pageIndex + 1 puts the new page right after the current one, ahead of any
          // pages that already followed, and reuses the current PageSettings. The continue skips
          // recording the break's SpaceAfter.
          page = pages.Insert( pageIndex + 1, page.PageSettings );
          pageIndex++;
          currentVerticalPosition = 0;
          currentSpaceBefore = 0;
          continue;
        }

        if( entry is FlowImageEntry imageEntry )
        {
          if( !TryDrawFlowImage( imageEntry, page, firstItemTop ) )
          {
            // An image is never split: it gets one retry at the top of a new page. If that also
            // fails, or drawing throws, the inserted page is removed before the exception
            // propagates.
            Page imagePage = pages.Insert( pageIndex + 1, page.PageSettings );
            try
            {
              if( !TryDrawFlowImage( imageEntry, imagePage, 0 ) )
                throw new InvalidOperationException( "The image cannot fit in the content area of a new page." );
            }
            catch
            {
              pages.Remove( imagePage );
              throw;
            }

            page = imagePage;
            pageIndex++;
            firstItemTop = 0;
          }

          currentVerticalPosition = firstItemTop + imageEntry.Size.Height;
        }
        else if( entry is FlowParagraphEntry paragraphEntry )
        {
          ParagraphLayoutResult layoutResult = paragraphEntry.Runs == null
            ? page.AddParagraph( paragraphEntry.Text, firstItemTop,
                paragraphEntry.TextStyle, paragraphEntry.ParagraphStyle )
            : page.AddParagraph( paragraphEntry.Runs, firstItemTop,
                paragraphEntry.ParagraphStyle );

          // Each pass adds one page and resumes the remaining text at its top until the paragraph
          // is fully written; a failing continuation removes its empty page before rethrowing.
          while( layoutResult.HasRemainingText )
          {
            Page continuationPage = pages.Insert( pageIndex + 1, page.PageSettings );
            try
            {
              layoutResult = layoutResult.ContinueOn( continuationPage );
            }
            catch
            {
              pages.Remove( continuationPage );
              throw;
            }

            page = continuationPage;
            pageIndex++;
          }

          // The paragraph's end position becomes the base for the next item's spacing.
          currentVerticalPosition = layoutResult.EndVerticalPosition;
        }

        currentSpaceBefore = entry.SpaceAfter;
      }

      Rectangle pageContentBox = page.ContentBox;
      // The last item's SpaceAfter is added and the sum capped at the content height before
      // ContentBox.Top is added; for Top 72, Height 648 and position 645 plus 6, the result is 72
      // + 648 = 720.
      double endVerticalPosition = pageContentBox.IsEmpty
        ? 0 : pageContentBox.Top + Math.Min( pageContentBox.Height, currentVerticalPosition + currentSpaceBefore );

      return new ContentFlowLayoutResult( page, endVerticalPosition );
    }

    static Page EnsureKeepGroupFits( IList<FlowEntry> entries, int firstIndex,
      Page page, int pageIndex, double firstPosition, out int groupEnd )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      // The group grows while the current entry has KeepWithNext and the next is not a page break,
      // so it ends with the first entry lacking the flag; for A(keep), B(keep), C it spans A to C.
      groupEnd = firstIndex;
      while( groupEnd + 1 < entries.Count
        && entries[ groupEnd ].KeepWithNext
        && !( entries[ groupEnd + 1 ] is FlowPageBreakEntry ) )
      {
        groupEnd++;
      }

      // A one-entry group, when the next entry is a page break or there is none, is not measured.
      if( groupEnd == firstIndex
        || FitsKeepGroup( entries, firstIndex, groupEnd, page, firstPosition ) )
      {
        return page;
      }

      PageCollection pages = page.Document.Pages;
      // The group is measured at the top of a new page. That page is returned empty for LayoutFlow
      // to fill, or removed if even a whole page cannot hold the group.
      Page fittingPage = pages.Insert( pageIndex + 1, page.PageSettings );
      try
      {
        if( !FitsKeepGroup( entries, firstIndex, groupEnd, fittingPage, 0 ) )
          throw new InvalidOperationException( "The items linked by KeepWithNext cannot fit together on one page." );
      }
      catch
      {
        pages.Remove( fittingPage );
        throw;
      }

      return fittingPage;
    }

    static bool TryDrawFlowImage( FlowImageEntry imageEntry, Page page, double verticalPosition )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      Size imageSize = imageEntry.Size;
      Rectangle contentBox = page.ContentBox;
      // The image fits only if it is no wider than the content box and no taller than the space
      // left below verticalPosition, which is relative to the content box top.
      if( contentBox.IsEmpty
        || imageSize.Width > contentBox.Width
        || imageSize.Height > contentBox.Height - verticalPosition )
      {
        return false;
      }

      double left = contentBox.Left;
      // Any alignment other than Centered or Right keeps the image at the left edge. Example:
      // content left 50 and width 500 with a 200-wide centered image gives left 200.
      if( imageEntry.Alignment == HorizontalAlignment.Centered )
        left += ( contentBox.Width - imageSize.Width ) / 2;
      else if( imageEntry.Alignment == HorizontalAlignment.Right )
        left = contentBox.Right - imageSize.Width;

      var imageBounds = new Rectangle( left, contentBox.Top + verticalPosition, imageSize.Width, imageSize.Height );
      page.Graphics.DrawImage( imageEntry.ImageSource, imageBounds );
      return true;
    }

    /// <summary>
    /// Checks entries firstIndex to lastIndex without drawing and returns false as soon as one
    /// would not fit entirely on this page, starting from firstPosition.
    /// </summary>
    static bool FitsKeepGroup( IList<FlowEntry> entries, int firstIndex,
      int lastIndex, Page page, double firstPosition )
    {
      if( entries == null )
        throw new ArgumentNullException( "entries" );

      if( page == null )
        throw new ArgumentNullException( "page" );

      Rectangle contentBox = page.ContentBox;
      if( contentBox.IsEmpty )
        return false;

      double position = firstPosition;
      for( int index = firstIndex; index <= lastIndex; index++ )
      {
        FlowEntry entry = entries[ index ];
        if( index > firstIndex )
        {
          // Same collapsing rule as LayoutFlow; Math.Max makes the argument order irrelevant.
          position += GetEffectiveSpace( entry.SpaceBefore,
            entries[ index - 1 ].SpaceAfter );
        }

        // A position at or past the bottom leaves no room, even for an entry of zero height.
        if( position >= contentBox.Height )
          return false;

        if( entry is FlowImageEntry imageEntry )
        {
          if( imageEntry.Size.Width > contentBox.Width
            || imageEntry.Size.Height > contentBox.Height - position )
          {
            return false;
          }

          position += imageEntry.Size.Height;
          continue;
        }

        // Page breaks do not reach here, since EnsureKeepGroupFits stops a group before one and
        // LayoutFlow never starts a group with one.
        if( !( entry is FlowParagraphEntry paragraphEntry ) )
          throw new InvalidOperationException( "This flow entry cannot be part of a KeepWithNext group." );

        // Paragraphs are measured with LayoutParagraph instead of AddParagraph and must fit
        // completely; any leftover text means the group does not fit.
        ParagraphLayoutResult measurement = paragraphEntry.Runs == null
          ? page.LayoutParagraph( paragraphEntry.Text, position,
              paragraphEntry.TextStyle, paragraphEntry.ParagraphStyle, false )
          : page.LayoutParagraph( paragraphEntry.Runs, position,
              paragraphEntry.ParagraphStyle, false );

        // A null measurement leaves the position unchanged and counts the entry as fitting.
        if( measurement == null )
          continue;

        if( measurement.HasRemainingText
          || !MathUtils.IsFinite( measurement.EndVerticalPosition )
          || measurement.EndVerticalPosition > contentBox.Height )
        {
          return false;
        }

        position = measurement.EndVerticalPosition;
      }

      return true;
    }

    /// <summary>
    /// Example: SpaceAfter 6 followed by SpaceBefore 10 gives 10, not 16.
    /// </summary>
    static double GetEffectiveSpace( double spaceBefore, double spaceAfter )
    {
      return Math.Max( spaceBefore, spaceAfter );
    }
  }

  /// <summary>
  /// Returned by LayoutFlow, whose NextVerticalPosition already includes ContentBox.Top.
  /// </summary>
  public sealed class ContentFlowLayoutResult
  {
    internal ContentFlowLayoutResult( Page lastPage, double nextVerticalPosition )
    {
      LastPage = lastPage ?? throw new ArgumentNullException( "lastPage" );
      NextVerticalPosition = nextVerticalPosition;
    }

    /// <summary>
    /// The page on which the content flow write operation stopped.
    /// </summary>
    public Page LastPage
    {
      get;
    }

    /// <summary>
    /// The vertical position where the content flow write operation stopped.
    /// </summary>
    public double NextVerticalPosition
    {
      get;
    }
  }

  /// <summary>
  /// Copies the option values at construction, so editing an options object after adding an item
  /// does not affect it. Null options give KeepWithNext false, SpaceBefore 0 and SpaceAfter 6.
  /// </summary>
  abstract class FlowEntry
  {
    protected FlowEntry( ContentFlowItemOptions options )
    {
      KeepWithNext = options?.KeepWithNext ?? false;
      SpaceBefore = options?.SpaceBefore ?? 0;
      SpaceAfter = options?.SpaceAfter ?? ContentFlowItemOptions.DefaultSpaceAfter;
    }

    internal bool KeepWithNext
    {
      get;
    }

    internal double SpaceBefore
    {
      get;
    }

    internal double SpaceAfter
    {
      get;
    }
  }

  sealed class FlowImageEntry : FlowEntry
  {
    /// <summary>
    /// The image source is kept by reference and drawn each time the flow is laid out.
    /// </summary>
    internal FlowImageEntry( ImageSource imageSource, Size size, HorizontalAlignment alignment, ContentFlowItemOptions options )
      : base( options )
    {
      ImageSource = imageSource;
      Size = size;
      Alignment = alignment;
    }

    internal HorizontalAlignment Alignment
    {
      get;
    }

    internal ImageSource ImageSource
    {
      get;
    }

    internal Size Size
    {
      get;
    }
  }

  sealed class FlowPageBreakEntry : FlowEntry
  {
    internal FlowPageBreakEntry()
      : base( null )
    {
    }
  }

  sealed class FlowParagraphEntry : FlowEntry
  {
    internal FlowParagraphEntry( string text, TextStyle textStyle,
      IEnumerable<TextRun> runs, ParagraphStyle paragraphStyle,
      ContentFlowItemOptions options )
      : base( options )
    {
      // At least one of text and runs is required; AddParagraph passes exactly one of them.
      if( text == null && runs == null )
        throw new ArgumentNullException( "text or runs parameter must be set for a new Paragraph entry." );

      Text = text;
      TextStyle = textStyle;
      Runs = runs;
      // The paragraph style is cloned so later edits by the caller do not change the entry, while
      // the text style is kept by reference.
      ParagraphStyle = paragraphStyle == null ? null : paragraphStyle.Clone();
    }

    /// <summary>
    /// The text to draw 
    /// </summary>
    internal string Text
    {
      get;
    }

    /// <summary>
    /// The Style of the text to be drawn.
    /// </summary>
    internal TextStyle TextStyle
    {
      get;
    }

    /// <summary>
    /// The text runs to draw. A null value means the legacy single-style path should be used.
    /// </summary>
    internal IEnumerable<TextRun> Runs
    {
      get;
    }

    /// <summary>
    /// The style of the paragraph to be drawn.
    /// </summary>
    internal ParagraphStyle ParagraphStyle
    {
      get;
    }
  }
}
