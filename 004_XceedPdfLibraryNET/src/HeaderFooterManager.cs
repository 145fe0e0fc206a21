/*
 * Detects, when first needed, whether every page of a PDF document carries an equivalent header or
 * footer, and if so promotes it to one document-wide definition that the pages inherit. It also
 * scans the text items of page headers and footers for runs whose values count up from page to
 * page, and rewrites them into page-number fields. Initialization is lazy: the definition
 * properties, ApplyToPage, both setters and InvalidateDynamicHeaderFooters all call
 * EnsureInitialized first. EnsureInitialized runs page-number inference before the promotion test,
 * so the test compares the rewritten content. Two dictionaries keyed by object reference map
 * XObjects met during loading back to the definitions built for them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class HeaderFooterManager
  {
    private readonly PdfDocument m_pdfDoc;
    /// <summary>
    /// Null unless initialization promoted a header shared by all pages or SetHeaderDefinition
    /// assigned one; while null, ApplyToPage applies no document header.
    /// </summary>
    private HeaderDefinition m_headerDefinition;
    private FooterDefinition m_footerDefinition;
    private bool m_isInitialized;
    /// <summary>
    /// Set only while the scan runs, so any nested call back into EnsureInitialized during that
    /// scan returns at once instead of recursing.
    /// </summary>
    private bool m_isInitializing;

    /// <summary>
    /// Caches keyed by the XObject's object reference. The first definition added for a reference
    /// wins, and XObjects without a reference are never stored.
    /// </summary>
    private readonly Dictionary<IndirectObjectReference, HeaderDefinition> m_loadedHeaderDefinitions = new Dictionary<IndirectObjectReference, HeaderDefinition>();
    private readonly Dictionary<IndirectObjectReference, FooterDefinition> m_loadedFooterDefinitions = new Dictionary<IndirectObjectReference, FooterDefinition>();

    internal HeaderFooterManager( PdfDocument pdfDoc )
    {
      m_pdfDoc = pdfDoc ?? throw new ArgumentNullException( "pdfDoc" );
    }

    internal HeaderDefinition HeaderDefinition
    {
      get
      {
        // Reading this property can trigger the lazy scan, so the first access on a loaded
        // document may rewrite page text into page-number fields.
        EnsureInitialized();
        return m_headerDefinition;
      }
    }

    internal FooterDefinition FooterDefinition
    {
      get
      {
        EnsureInitialized();
        return m_footerDefinition;
      }
    }

    internal void EnsureInitialized()
    {
      // Returns at once after a completed scan, or while a scan is already under way further up
      // the stack.
      if( m_isInitialized || m_isInitializing )
        return;

      m_isInitializing = true;

      try
      {
        // Pages are copied to a list because they are indexed and enumerated several times below.
        List<Page> pages = m_pdfDoc.Pages.ToList();
        if( pages.Count > 0 )
        {
          // Entries are null for pages without a header; both the inference and the promotion
          // check accept nulls.
          List<Header> headers = pages.Select( page => page.Header ).ToList();
          InferPageNumbers( pages, headers.Cast<HeaderFooter>().ToList() );
          Header firstHeader = headers[ 0 ];

          // Promotion needs a non-null first header, and every other header must match its source
          // and layout. With a single page, Skip(1) is empty and All returns true, so that page's
          // header is always promoted if present.
          if( CanPromoteToDocumentHeader( firstHeader, headers.Skip( 1 ) ) )
          {
            m_headerDefinition = CreateDocumentHeaderDefinition( firstHeader );
            // Every page's header, including the first, is rebound to the new definition and then
            // marked as inherited, which is the flag that ApplyToPage and SetHeaderDefinition
            // filter on.
            RebindHeadersFooters( headers, m_headerDefinition );

            foreach( Page page in pages )
            {
              page.MarkHeaderAsInherited();
            }
          }

          List<Footer> footers = pages.Select( page => page.Footer ).ToList();
          InferPageNumbers( pages, footers.Cast<HeaderFooter>().ToList() );
          Footer firstFooter = footers[ 0 ];

          if( CanPromoteToDocumentFooter( firstFooter, footers.Skip( 1 ) ) )
          {
            m_footerDefinition = CreateDocumentFooterDefinition( firstFooter );
            RebindHeadersFooters( footers, m_footerDefinition );

            foreach( Page page in pages )
            {
              page.MarkFooterAsInherited();
            }
          }
        }

        // Set only on success; if the scan throws, the finally block still clears
        // m_isInitializing, so the next call retries the whole scan.
        m_isInitialized = true;
      }
      finally
      {
        m_isInitializing = false;
      }
    }

    internal void ClearDirtyFlag()
    {
      // The same list instance is passed to every page call, so whatever one page records in it is
      // visible to the pages after it.
      List<HeaderFooterDefinition> clearedDefinitions = new List<HeaderFooterDefinition>();

      foreach( Page page in m_pdfDoc.Pages )
      {
        page.ClearInitializedHeaderFooterDefinitionDirtyFlags( clearedDefinitions );
      }
    }

    internal void ApplyToPage( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      EnsureInitialized();

      // A page receives the document header only when one exists and the page is flagged as
      // inheriting it; other pages keep their own.
      if( ( m_headerDefinition != null ) && ( page.InheritsDocumentHeader == true ) )
      {
        page.ApplyDocumentHeader( m_headerDefinition );
      }

      if( ( m_footerDefinition != null ) && ( page.InheritsDocumentFooter == true ) )
      {
        page.ApplyDocumentFooter( m_footerDefinition );
      }
    }

    internal void AddLoadedHeaderDefinition( XObject xObject, HeaderDefinition definition )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( definition == null )
        throw new ArgumentNullException( "definition" );

      // An XObject without an object reference cannot serve as a key, so it is silently left out
      // of the cache.
      if( xObject.ObjectReference == null )
        return;

      if( !m_loadedHeaderDefinitions.ContainsKey( xObject.ObjectReference ) )
      {
        m_loadedHeaderDefinitions.Add( xObject.ObjectReference, definition );
      }
    }

    internal void AddLoadedFooterDefinition( XObject xObject, FooterDefinition definition )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( definition == null )
        throw new ArgumentNullException( "definition" );

      if( xObject.ObjectReference == null )
        return;

      if( !m_loadedFooterDefinitions.ContainsKey( xObject.ObjectReference ) )
      {
        m_loadedFooterDefinitions.Add( xObject.ObjectReference, definition );
      }
    }

    internal bool TryGetLoadedHeaderDefinition( XObject xObject, out HeaderDefinition definition )
    {
      definition = null;

      // A null XObject or a missing reference reports false with a null definition rather than
      // throwing.
      if( ( xObject == null ) || ( xObject.ObjectReference == null ) )
        return false;

      return m_loadedHeaderDefinitions.TryGetValue( xObject.ObjectReference, out definition );
    }

    internal bool TryGetLoadedFooterDefinition( XObject xObject, out FooterDefinition definition )
    {
      definition = null;

      if( ( xObject == null ) || ( xObject.ObjectReference == null ) )
        return false;

      return m_loadedFooterDefinitions.TryGetValue( xObject.ObjectReference, out definition );
    }

    internal void SetHeaderDefinition( HeaderDefinition headerDefinition )
    {
      EnsureInitialized();

      // Passing the same instance does nothing, with no validation. An equal but distinct instance
      // is still processed.
      if( ReferenceEquals( m_headerDefinition, headerDefinition ) )
        return;

      // Only pages that inherit the document header are affected. They are collected before the
      // field changes.
      List<Page> affectedPages = m_pdfDoc.Pages
        .Where( page => page.InheritsDocumentHeader )
        .ToList();

      // Every affected page is validated before anything is assigned. If validation rejects a page
      // by throwing, the old definition and all pages are left unchanged.
      if( headerDefinition != null )
      {
        foreach( Page page in affectedPages )
        {
          Header.ValidateLayout( page, headerDefinition );
        }
      }

      m_headerDefinition = headerDefinition;

      foreach( Page page in affectedPages )
      {
        // A null definition detaches the inherited header from each affected page instead of
        // applying one.
        if( headerDefinition == null )
        {
          page.ClearDocumentHeader();
        }
        else
        {
          page.ApplyDocumentHeader( headerDefinition );
        }
      }
    }

    internal void SetFooterDefinition( FooterDefinition footerDefinition )
    {
      EnsureInitialized();

      if( ReferenceEquals( m_footerDefinition, footerDefinition ) )
        return;

      List<Page> affectedPages = m_pdfDoc.Pages
        .Where( page => page.InheritsDocumentFooter )
        .ToList();

      if( footerDefinition != null )
      {
        foreach( Page page in affectedPages )
        {
          Footer.ValidateLayout( page, footerDefinition );
        }
      }

      m_footerDefinition = footerDefinition;

      foreach( Page page in affectedPages )
      {
        if( footerDefinition == null )
        {
          page.ClearDocumentFooter();
        }
        else
        {
          page.ApplyDocumentFooter( footerDefinition );
        }
      }
    }

    /// <summary>
    /// Marks dirty only the header and footer sources that report dynamic content; static sources
    /// keep their state. A source shared by several pages is simply set dirty more than once.
    /// </summary>
    internal void InvalidateDynamicHeaderFooters()
    {
      EnsureInitialized();

      foreach( Page page in m_pdfDoc.Pages )
      {
        Header header = page.Header;
        // The null-conditional operator together with == true skips pages whose header is null.
        if( header?.SourceCore.HasDynamicContent == true )
        {
          header.SourceCore.SetIsDirty( true );
        }

        Footer footer = page.Footer;
        if( footer?.SourceCore.HasDynamicContent == true )
        {
          footer.SourceCore.SetIsDirty( true );
        }
      }
    }

    private static bool CanPromoteToDocumentFooter( Footer firstFooter, IEnumerable<Footer> remainingFooters )
    {
      // A null first footer blocks promotion. A null footer on a later page fails inside
      // HasSameResolvedFooterLayout.
      return ( firstFooter != null ) &&
        remainingFooters.All( footer => HasSameResolvedFooterLayout( firstFooter, footer ) );
    }

    private static bool CanPromoteToDocumentHeader( Header firstHeader, IEnumerable<Header> remainingHeaders )
    {
      return ( firstHeader != null ) &&
        remainingHeaders.All( header => HasSameResolvedHeaderLayout( firstHeader, header ) );
    }

    private static bool HasSameResolvedFooterLayout( Footer firstFooter, Footer footer )
    {
      // Two footers match when their sources are equivalent and their height and left, right and
      // bottom margins are within MathUtils.AreClose tolerance. The header variant compares the
      // top margin instead of the bottom one.
      return ( footer != null ) &&
        ( firstFooter.Source.IsEquivalentTo( footer.Source ) == true ) &&
        MathUtils.AreClose( firstFooter.Height, footer.Height ) &&
        MathUtils.AreClose( firstFooter.LeftMargin, footer.LeftMargin ) &&
        MathUtils.AreClose( firstFooter.RightMargin, footer.RightMargin ) &&
        MathUtils.AreClose( firstFooter.BottomMargin, footer.BottomMargin );
    }

    private static bool HasSameResolvedHeaderLayout( Header firstHeader, Header header )
    {
      return ( header != null ) &&
        ( firstHeader.Source.IsEquivalentTo( header.Source ) == true ) &&
        MathUtils.AreClose( firstHeader.Height, header.Height ) &&
        MathUtils.AreClose( firstHeader.LeftMargin, header.LeftMargin ) &&
        MathUtils.AreClose( firstHeader.RightMargin, header.RightMargin ) &&
        MathUtils.AreClose( firstHeader.TopMargin, header.TopMargin );
    }

    private static FooterDefinition CreateDocumentFooterDefinition( Footer footer )
    {
      if( footer == null )
        throw new ArgumentNullException( "footer" );

      // The page's source is cloned, so the shared definition is a separate object. The page's
      // resolved height and margins are then copied onto it, and the dirty flag is cleared so that
      // a newly promoted definition does not count as modified.
      FooterDefinition definition = (FooterDefinition)footer.Source.Clone();
      definition.Height = footer.Height;
      definition.LeftMargin = footer.LeftMargin;
      definition.RightMargin = footer.RightMargin;
      definition.BottomMargin = footer.BottomMargin;
      definition.SetIsDirty( false );

      return definition;
    }

    private static HeaderDefinition CreateDocumentHeaderDefinition( Header header )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      HeaderDefinition definition = (HeaderDefinition)header.Source.Clone();
      definition.Height = header.Height;
      definition.LeftMargin = header.LeftMargin;
      definition.RightMargin = header.RightMargin;
      definition.TopMargin = header.TopMargin;
      definition.SetIsDirty( false );

      return definition;
    }

    private static void RebindHeadersFooters( IEnumerable<HeaderFooter> headerFooters, HeaderFooterDefinition definition )
    {
      foreach( HeaderFooter headerFooter in headerFooters )
      {
        headerFooter.RebindLoadedSource( definition );
      }
    }

    /// <summary>
    /// For each content slot index, walks the pages in runs of consecutive pages whose slot holds
    /// text with the same layout as the run's first text. Each run of two or more texts goes to
    /// TryInferPageNumberFormat. On success, every text in the run is replaced by a page-number
    /// item built from the inferred format. Documents with fewer than two pages are left untouched.
    /// </summary>
    private static void InferPageNumbers( IList<Page> pages, IList<HeaderFooter> headerFooters )
    {
      if( ( pages == null ) || ( headerFooters == null ) || ( pages.Count < 2 ) || ( pages.Count != headerFooters.Count ) )
        return;

      // Gives the highest content count among non-null items. DefaultIfEmpty keeps Max from
      // throwing when every item is null.
      int maxContentCount = headerFooters
        .Where( headerFooter => headerFooter != null )
        .Select( headerFooter => headerFooter.SourceCore.Contents.Count )
        .DefaultIfEmpty( 0 )
        .Max();

      for( int contentIndex = 0; contentIndex < maxContentCount; contentIndex++ )
      {
        int pageIndex = 0;
        while( pageIndex < pages.Count )
        {
          int candidateStartPageIndex = FindNextPageNumberCandidateStart( headerFooters, contentIndex, pageIndex );
          if( candidateStartPageIndex < 0 )
            break;

          List<HeaderFooterText> texts = new List<HeaderFooterText>();
          List<string> textValues = new List<string>();
          List<int> pageIndexes = new List<int>();

          // The direct cast holds because FindNextPageNumberCandidateStart returned this index
          // only after checking that the slot is a HeaderFooterText.
          HeaderFooterText startText = (HeaderFooterText)headerFooters[ candidateStartPageIndex ].SourceCore.Contents[ contentIndex ];
          // The run includes the start text itself and stops at the first page that lacks the
          // slot, holds a non-text item there, or differs in layout. Example: with text in slot 0
          // on pages 0, 1 and 2, an image on page 3 and text on page 4, the run is pages 0 to 2.
          // The next search starts at page 3 and finds a one-text run at page 4, which is skipped.
          for( int currentPageIndex = candidateStartPageIndex; currentPageIndex < pages.Count; currentPageIndex++ )
          {
            HeaderFooter headerFooter = headerFooters[ currentPageIndex ];
            if( ( headerFooter == null ) || ( headerFooter.SourceCore.Contents.Count <= contentIndex ) )
              break;

            HeaderFooterText currentText = headerFooter.SourceCore.Contents[ contentIndex ] as HeaderFooterText;
            if( ( currentText == null ) || ( HasSameLayout( startText, currentText ) == false ) )
              break;

            texts.Add( currentText );
            textValues.Add( currentText.Text );
            pageIndexes.Add( currentPageIndex );
          }

          string pageNumberFormat;
          int startNumber;
          int startPageIndex;
          int? pageCountOverride;
          PageNumberStyle pageNumberStyle;
          if( texts.Count >= 2 )
          {
            bool hasPageNumberFormat = TryInferPageNumberFormat(
              textValues,
              pageIndexes,
              pages.Count,
              out pageNumberFormat,
              out startNumber,
              out startPageIndex,
              out pageCountOverride,
              out pageNumberStyle );

            if( hasPageNumberFormat == true )
            {
              for( int reboundIndex = 0; reboundIndex < texts.Count; reboundIndex++ )
              {
                headerFooters[ pageIndexes[ reboundIndex ] ].SourceCore.TryReplaceLoadedTextWithPageNumber(
                  texts[ reboundIndex ],
                  pageNumberFormat,
                  startNumber,
                  pageNumberStyle,
                  startPageIndex,
                  pageCountOverride );
              }
            }
          }

          // Resumes after the run. Math.Max guarantees the loop advances by at least one page.
          pageIndex = candidateStartPageIndex + Math.Max( texts.Count, 1 );
        }
      }
    }

    /// <summary>
    /// Returns the first page index at or after startPageIndex whose slot contentIndex holds a
    /// HeaderFooterText, or -1 if there is none.
    /// </summary>
    private static int FindNextPageNumberCandidateStart( IList<HeaderFooter> headerFooters, int contentIndex, int startPageIndex )
    {
      if( headerFooters == null )
        throw new ArgumentNullException( "headerFooters" );

      for( int pageIndex = startPageIndex; pageIndex < headerFooters.Count; pageIndex++ )
      {
        HeaderFooter headerFooter = headerFooters[ pageIndex ];
        if( ( headerFooter != null ) &&
          ( headerFooter.SourceCore.Contents.Count > contentIndex ) &&
          ( headerFooter.SourceCore.Contents[ contentIndex ] is HeaderFooterText ) )
        {
          return pageIndex;
        }
      }

      return -1;
    }

    private static bool HasSameLayout( HeaderFooterText headerFooterText1, HeaderFooterText headerFooterText2 )
    {
      if( headerFooterText1 == null )
        throw new ArgumentNullException( "headerFooterText1" );

      if( headerFooterText2 == null )
        throw new ArgumentNullException( "headerFooterText2" );

      // Alignments must be equal, both offsets must be within tolerance, and the text styles must
      // be equal. The text content itself is not compared, since it is expected to differ between
      // pages.
      return ( headerFooterText1.HorizontalAlignment == headerFooterText2.HorizontalAlignment )
        && ( headerFooterText1.VerticalAlignment == headerFooterText2.VerticalAlignment )
        && MathUtils.AreClose( headerFooterText1.Offset.X, headerFooterText2.Offset.X )
        && MathUtils.AreClose( headerFooterText1.Offset.Y, headerFooterText2.Offset.Y )
        && Equals( headerFooterText1.TextStyle, headerFooterText2.TextStyle );
    }

    /// <summary>
    /// Example: for a run at page indexes 2 and 3 of a 10-page document, the texts "Page 3 of 10"
    /// and "Page 4 of 10" split into seven parts. The word parts do not form a sequence in any
    /// style. "3" and "4" match 3 + index - 2, so that part becomes the page number with
    /// startNumber 3. "10" is neither sequential nor the run length 2, but it equals the document
    /// count, so it becomes the page count. The format is "Page {PageNumber} of {PageCount}", and
    /// pageCountOverride stays null, so the field keeps showing the document's 10 pages.
    /// </summary>
    private static bool TryInferPageNumberFormat( IList<string> headerFooterTextValues, IList<int> pageIndexes, int documentPageCount, out string format, out int startNumber, out int startPageIndex, out int? pageCountOverride, out PageNumberStyle pageNumberStyle )
    {
      format = null;
      startNumber = 1;
      startPageIndex = 0;
      pageCountOverride = null;
      pageNumberStyle = PageNumberStyle.Numeric;

      // The out values are assigned first, so every false return leaves them at these defaults,
      // apart from any values changed before the rejection.
      if( ( headerFooterTextValues == null ) || ( pageIndexes == null ) || ( headerFooterTextValues.Count < 2 ) || ( headerFooterTextValues.Count != pageIndexes.Count ) )
        return false;

      // Sequential numbers are checked relative to the run's first page index, not to page zero.
      startPageIndex = pageIndexes[ 0 ];
      int pageCount = pageIndexes.Count;
      List<List<PageNumberFormatPart>> pageParts = new List<List<PageNumberFormatPart>>();

      foreach( string headerFooterTextValue in headerFooterTextValues )
      {
        List<PageNumberFormatPart> currentPageParts = TokenizePageNumberText( headerFooterTextValue );
        // Empty text, or text containing a number that overflows or has a leading zero, tokenizes
        // to no parts, and the whole run is rejected.
        if( currentPageParts.Count == 0 )
          return false;

        pageParts.Add( currentPageParts );
      }

      int partCount = pageParts[ 0 ].Count;

      int pageNumberPartIndex = -1;
      HashSet<int> pageCountPartIndexes = new HashSet<int>();

      for( int partIndex = 0; partIndex < partCount; partIndex++ )
      {
        // Each part must have the same kind on every page, and literal parts must match exactly.
        // Number and word parts may still vary at this stage.
        if( HasSamePartShape( pageParts, partIndex, partCount ) == false )
          return false;

        if( pageParts[ 0 ][ partIndex ].Kind == PageNumberFormatPartKind.Number )
        {
          int partStartNumber;
          if( TryGetSequentialStartNumber( pageParts, pageIndexes, partIndex, PageNumberStyle.Numeric, startPageIndex, out partStartNumber ) == true )
          {
            pageNumberStyle = PageNumberStyle.Numeric;
            // A second sequential part makes the numbering ambiguous, so the run is rejected. For
            // example, "1-1" followed by "2-2" is rejected.
            if( pageNumberPartIndex >= 0 )
              return false;

            pageNumberPartIndex = partIndex;
            startNumber = partStartNumber;
          }
          else if( IsPageCountPart( pageParts, partIndex, pageCount ) == true )
          {
            pageCountPartIndexes.Add( partIndex );
            if( pageCount != documentPageCount )
            {
              pageCountOverride = pageCount;
            }
          }
          else if( IsPageCountPart( pageParts, partIndex, documentPageCount ) == true )
          {
            pageCountPartIndexes.Add( partIndex );
          }
        }
        else if( pageParts[ 0 ][ partIndex ].Kind == PageNumberFormatPartKind.Word )
        {
          // Uppercase Roman is tried first, then lowercase Roman, uppercase Latin and lowercase
          // Latin. The first style that reads as a sequence wins, and break stops the other styles
          // from being tried.
          foreach( PageNumberStyle candidateStyle in new[] { PageNumberStyle.UpperRoman, PageNumberStyle.LowerRoman, PageNumberStyle.UpperLatin, PageNumberStyle.LowerLatin } )
          {
            int partStartNumber;
            if( TryGetSequentialStartNumber( pageParts, pageIndexes, partIndex, candidateStyle, startPageIndex, out partStartNumber ) == true )
            {
              pageNumberStyle = candidateStyle;
              if( pageNumberPartIndex >= 0 )
                return false;

              pageNumberPartIndex = partIndex;
              startNumber = partStartNumber;
              break;
            }
          }
        }
      }

      if( pageNumberPartIndex < 0 )
        return false;

      // Every remaining part must be identical on all pages. For example, a word that changes from
      // page to page without counting up rejects the run.
      for( int partIndex = 0; partIndex < partCount; partIndex++ )
      {
        if( ( partIndex != pageNumberPartIndex ) &&
          ( pageCountPartIndexes.Contains( partIndex ) == false ) &&
          ( HasSameText( pageParts, partIndex ) == false ) )
        {
          return false;
        }
      }

      StringBuilder formatBuilder = new StringBuilder();
      for( int partIndex = 0; partIndex < partCount; partIndex++ )
      {
        if( partIndex == pageNumberPartIndex )
        {
          formatBuilder.Append( "{PageNumber}" );
        }
        else if( pageCountPartIndexes.Contains( partIndex ) == true )
        {
          formatBuilder.Append( "{PageCount}" );
        }
        else
        {
          // Constant parts are copied from the first page's text; the other pages hold the same
          // text here.
          formatBuilder.Append( pageParts[ 0 ][ partIndex ].Text );
        }
      }

      // Even without any page-count part, a run shorter than the document gets its own length as
      // the override.
      if( pageCountOverride.HasValue == false && ( pageCountPartIndexes.Count == 0 ) && ( pageCount != documentPageCount ) )
      {
        pageCountOverride = pageCount;
      }

      format = formatBuilder.ToString();
      return true;
    }

    private static bool HasSameText( IList<List<PageNumberFormatPart>> pageParts, int partIndex )
    {
      if( pageParts == null )
        throw new ArgumentNullException( "pageParts" );

      string text = pageParts[ 0 ][ partIndex ].Text;
      // Uses an ordinal string comparison of the part at partIndex on every page against the first
      // page.
      return pageParts.All( pagePart => pagePart[ partIndex ].Text == text );
    }

    /// <summary>
    /// Splits text into maximal runs of ASCII digits, ASCII letters and everything else. For
    /// example, "Page 12" gives "Page", " " and "12". Only number parts carry a parsed value; the
    /// others carry 0.
    /// </summary>
    private static List<PageNumberFormatPart> TokenizePageNumberText( string pageNumberText )
    {
      if( pageNumberText == null )
        throw new ArgumentNullException( "pageNumberText" );

      List<PageNumberFormatPart> parts = new List<PageNumberFormatPart>();
      int index = 0;

      while( index < pageNumberText.Length )
      {
        int startIndex = index;
        PageNumberFormatPartKind kind = GetPartKind( pageNumberText[ index ] );

        while( index < pageNumberText.Length && GetPartKind( pageNumberText[ index ] ) == kind )
        {
          index++;
        }

        string text = pageNumberText.Substring( startIndex, index - startIndex );
        if( kind == PageNumberFormatPartKind.Number )
        {
          int number;
          // NumberStyles.None rejects signs and whitespace. A digit run too large for int fails to
          // parse, and the whole text is then rejected.
          if( int.TryParse( text, NumberStyles.None, CultureInfo.InvariantCulture, out number ) == false )
            return new List<PageNumberFormatPart>();

          // A leading zero such as "07" rejects the text. A lone "0" is kept, but
          // TryGetSequentialStartNumber later refuses it as a start value.
          if( ( text.Length > 1 ) && text.StartsWith( "0", StringComparison.Ordinal ) )
            return new List<PageNumberFormatPart>();

          parts.Add( new PageNumberFormatPart( kind, text, number ) );
        }
        else
        {
          parts.Add( new PageNumberFormatPart( kind, text, 0 ) );
        }
      }

      return parts;
    }

    private static PageNumberFormatPartKind GetPartKind( char c )
    {
      if( c >= '0' && c <= '9' )
        return PageNumberFormatPartKind.Number;

      // Only ASCII letters count as word characters. Accented letters and non-ASCII digits fall
      // into the Literal kind.
      if( ( c >= 'A' && c <= 'Z' ) || ( c >= 'a' && c <= 'z' ) )
        return PageNumberFormatPartKind.Word;

      return PageNumberFormatPartKind.Literal;
    }

    private static bool HasSamePartShape( IList<List<PageNumberFormatPart>> pageParts, int partIndex, int expectedPartCount )
    {
      if( pageParts == null )
        throw new ArgumentNullException( "pageParts" );

      PageNumberFormatPart referencePart = pageParts[ 0 ][ partIndex ];
      foreach( List<PageNumberFormatPart> pageNumberParts in pageParts )
      {
        // Every page must split into as many parts as the first page, otherwise the indexing by
        // partIndex would not line up.
        if( pageNumberParts.Count != expectedPartCount )
          return false;

        PageNumberFormatPart currentPart = pageNumberParts[ partIndex ];
        if( currentPart.Kind != referencePart.Kind )
          return false;

        if( ( currentPart.Kind == PageNumberFormatPartKind.Literal ) &&
          ( currentPart.Text != referencePart.Text ) )
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// The first page's value becomes the start number and must be at least 1. Every page must then
    /// show start + (its page index − startPageIndex). Because InferPageNumbers passes consecutive
    /// page indexes, this means the value rises by one per page: 5, 6, 7 for pages 4, 5, 6 gives a
    /// start number of 5.
    /// </summary>
    private static bool TryGetSequentialStartNumber( IList<List<PageNumberFormatPart>> pageParts, IList<int> pageIndexes, int partIndex, PageNumberStyle style, int startPageIndex, out int startNumber )
    {
      if( pageParts == null )
        throw new ArgumentNullException( "pageParts" );

      if( pageIndexes == null )
        throw new ArgumentNullException( "pageIndexes" );

      startNumber = 1;
      int firstNumber;
      if( TryParsePageNumber( pageParts[ 0 ][ partIndex ].Text, style, out firstNumber ) == false )
        return false;

      startNumber = firstNumber;
      if( startNumber < 1 )
        return false;

      for( int pageIndex = 0; pageIndex < pageParts.Count; pageIndex++ )
      {
        int actualNumber;
        if( TryParsePageNumber( pageParts[ pageIndex ][ partIndex ].Text, style, out actualNumber ) == false )
          return false;

        // For the first page, pageIndexes[0] equals startPageIndex, so its expected value is the
        // start number itself.
        int expectedNumber = startNumber + pageIndexes[ pageIndex ] - startPageIndex;
        if( actualNumber != expectedNumber )
          return false;
      }

      return true;
    }

    private static bool IsPageCountPart( IList<List<PageNumberFormatPart>> pageParts, int partIndex, int pageCount )
    {
      if( pageParts == null )
        throw new ArgumentNullException( "pageParts" );

      // Compares the parsed Number field. This is only called for number parts, since other parts
      // hold 0, and the counts passed in are at least 2.
      return pageParts.All( pagePart => pagePart[ partIndex ].Number == pageCount );
    }

    /// <summary>
    /// Parses text in the given style. Any style not listed returns false.
    /// </summary>
    private static bool TryParsePageNumber( string text, PageNumberStyle style, out int value )
    {
      value = 0;

      switch( style )
      {
        case PageNumberStyle.Numeric:
          return int.TryParse( text, NumberStyles.None, CultureInfo.InvariantCulture, out value );

        case PageNumberStyle.UpperLatin:
        case PageNumberStyle.LowerLatin:
          return TryParseLatin( text, style == PageNumberStyle.LowerLatin, out value );

        case PageNumberStyle.UpperRoman:
        case PageNumberStyle.LowerRoman:
          return TryParseRoman( text, style == PageNumberStyle.LowerRoman, out value );

        default:
          return false;
      }
    }

    private static bool TryParseRoman( string text, bool lowerCase, out int value )
    {
      value = 0;

      if( string.IsNullOrEmpty( text ) )
        return false;

      if( lowerCase )
      {
        if( text != text.ToLowerInvariant() )
          return false;
      }
      else
      {
        if( text != text.ToUpperInvariant() )
          return false;
      }

      string roman = text.ToUpperInvariant();
      for( int index = 0; index < roman.Length; index++ )
      {
        int current = GetRomanValue( roman[ index ] );
        // A character that is not a Roman symbol maps to 0 and rejects the text.
        if( current == 0 )
          return false;

        int next = ( index + 1 < roman.Length ) ? GetRomanValue( roman[ index + 1 ] ) : 0;
        if( next > current )
        {
          value -= current;
        }
        else
        {
          value += current;
        }
      }

      // The round trip through FormatPageNumber accepts only the spelling that the formatter
      // itself produces for the value.
      return ( value > 0 ) &&
        ( value <= 3999 ) &&
        ( HeaderFooterPageNumber.FormatPageNumber( value, lowerCase
          ? PageNumberStyle.LowerRoman
          : PageNumberStyle.UpperRoman ) == text );
    }

    private static int GetRomanValue( char c )
    {
      switch( c )
      {
        case 'I':
          return 1;
        case 'V':
          return 5;
        case 'X':
          return 10;
        case 'L':
          return 50;
        case 'C':
          return 100;
        case 'D':
          return 500;
        case 'M':
          return 1000;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Reads letters as base-26 digits from 1 to 26, so with uppercase "AB" gives 1 × 26 + 2 = 28.
    /// Letters of the other case fail. The result is accepted only if FormatPageNumber turns it
    /// back into the same text.
    /// </summary>
    private static bool TryParseLatin( string text, bool lowerCase, out int value )
    {
      value = 0;

      if( string.IsNullOrEmpty( text ) )
        return false;

      char asciiOffset = lowerCase ? 'a' : 'A';
      char asciiEnd = lowerCase ? 'z' : 'Z';

      foreach( char c in text )
      {
        if( c < asciiOffset || c > asciiEnd )
          return false;

        int digit = ( c - asciiOffset ) + 1;
        // This holds exactly when value × 26 + digit stays within int.MaxValue, so overflow is
        // caught before the multiplication happens.
        if( value > ( int.MaxValue - digit ) / 26 )
        {
          value = 0;
          return false;
        }

        value = ( value * 26 ) + digit;
      }

      return HeaderFooterPageNumber.FormatPageNumber( value, lowerCase
        ? PageNumberStyle.LowerLatin
        : PageNumberStyle.UpperLatin ) == text;
    }

    private enum PageNumberFormatPartKind
    {
      Literal,
      Number,
      Word
    }

    /// <summary>
    /// One token of a page-number text. Number holds the parsed value for number parts and 0 for
    /// the other kinds.
    /// </summary>
    private readonly struct PageNumberFormatPart
    {
      internal PageNumberFormatPart(
        PageNumberFormatPartKind kind,
        string text,
        int number )
      {
        Kind = kind;
        Text = text;
        Number = number;
      }

      internal PageNumberFormatPartKind Kind
      {
        get;
      }

      internal string Text
      {
        get;
      }

      internal int Number
      {
        get;
      }
    }
  }
}
