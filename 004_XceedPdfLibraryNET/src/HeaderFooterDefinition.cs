/*
 * Models a page header or footer band as an ordered list of content items (text, images, lines and
 * page numbers) plus a height and left and right margins, and converts it to and from a PDF form
 * XObject. Writing runs through WriteXObject and then CreateWriteContent, where each item appends
 * its operators to a shared write context. Static content reuses a cached XObject for each
 * document and layout size, while page-number content forces a fresh object on every call. Loading
 * runs through TryCreate (from an XObject's operators) or MergeLoaded (from placed fragments);
 * both infer alignment, round offsets and end with SetIsDirty(false). RemoveContent trims items
 * inside an area by splitting text into surviving runs and clipping images and lines, and public
 * edits call SetIsDirty(true), which also invalidates every cache entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public abstract class HeaderFooterDefinition
  {
    /// <summary>
    /// Set by the property setters and by SetIsDirty, and cleared by ClearDirtyFlag or
    /// SetIsDirty(false); IsDirty() reports it.
    /// </summary>
    internal bool m_isDirty;
    /// <summary>
    /// Number of decimal places NormalizeLoadedValue keeps when rounding loaded heights, margins
    /// and offsets; for example, 12.0000004 becomes 12.
    /// </summary>
    private const int LoadedGeometryPrecision = 6;
    internal const double DefaultHeight = 70;
    /// <summary>
    /// The left and right defaults are also the fallbacks InferLoadedHorizontalMargins uses when no
    /// left-aligned or right-aligned item gives a margin.
    /// </summary>
    internal const double DefaultLeftMargin = 10;
    internal const double DefaultRightMargin = 10;

    /// <summary>
    /// Written as the form's Subtype in CreateWriteContent and as the Private entry of the
    /// PieceInfo dictionary in WriteXObject.
    /// </summary>
    internal abstract NameToken ArtifactSubtype { get; }

    internal abstract HeaderFooterDefinition Clone();

    /// <summary>
    /// MergeLoaded passes the union of all fragment bounds here, then rounds the result and stores
    /// it in Height.
    /// </summary>
    internal abstract double GetLoadedHeight( Page page, Rectangle bounds );

    /// <summary>
    /// Read-only view over the live list; changes must go through the Add and Remove methods so
    /// that the dirty state stays correct.
    /// </summary>
    public ReadOnlyCollection<HeaderFooterContent> Contents
    {
      get
      {
        return m_contents.AsReadOnly();
      }
    }

    public double Height
    {
      get
      {
        return m_height;
      }
      set
      {
        // NaN is rejected first because NaN < 0 is false, so the range check alone would let it
        // through.
        if( double.IsNaN( value ) || double.IsInfinity( value ) )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's Height must be finite." );
        }

        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's Height must be greater than or equal to 0." );
        }

        // Assigning the current value returns early, so it does not mark the definition dirty.
        if( m_height == value )
          return;

        m_height = value;
        m_isDirty = true;
      }
    }

    public double LeftMargin
    {
      get
      {
        return m_leftMargin;
      }
      set
      {
        if( double.IsNaN( value ) || double.IsInfinity( value ) )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's LeftMargin must be finite." );
        }

        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's LeftMargin must be greater than or equal to 0." );
        }

        if( m_leftMargin == value )
          return;

        m_leftMargin = value;
        m_isDirty = true;
      }
    }

    public double RightMargin
    {
      get
      {
        return m_rightMargin;
      }
      set
      {
        if( double.IsNaN( value ) || double.IsInfinity( value ) )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's RightMargin must be finite." );
        }

        if( value < 0 )
        {
          throw new ArgumentOutOfRangeException( "HeaderFooterDefinition's RightMargin must be greater than or equal to 0." );
        }

        if( m_rightMargin == value )
          return;

        m_rightMargin = value;
        m_isDirty = true;
      }
    }

    internal bool IsEmpty
    {
      get
      {
        return m_contents.Count == 0;
      }
    }

    /// <summary>
    /// When true, WriteXObject bypasses the cache, because page-number text differs from page to
    /// page.
    /// </summary>
    internal bool HasDynamicContent
    {
      get
      {
        return m_contents.Any( content => content is HeaderFooterPageNumber );
      }
    }

    /// <summary>
    /// AddTextCore only appends the item; the public method then calls SetIsDirty(true) so that
    /// every cached XObject is rewritten. Loaders call the Core helpers directly to avoid setting
    /// the flag.
    /// </summary>
    public HeaderFooterText AddText( string text, TextStyle textStyle = null )
    {
      HeaderFooterText result = AddTextCore( text, textStyle );

      SetIsDirty( true );

      return result;
    }

    public HeaderFooterImage AddImage( ImageSource imageSource, Size? imageSize = null )
    {
      HeaderFooterImage result = AddImageCore( imageSource, imageSize );

      SetIsDirty( true );

      return result;
    }

    public HeaderFooterLine AddLine( Point from, Point to, Pen pen = null )
    {
      // A null pen falls back to Pen.Default.
      HeaderFooterLine result = AddLineCore( pen ?? Pen.Default, from, to );

      SetIsDirty( true );

      return result;
    }

    public HeaderFooterPageNumber AddPageNumber( string format = "{PageNumber}", TextStyle textStyle = null )
    {
      var result = new HeaderFooterPageNumber( this, format, textStyle );

      m_contents.Add( result );

      SetIsDirty( true );

      return result;
    }

    public bool Remove( HeaderFooterContent content )
    {
      if( content == null )
        throw new ArgumentNullException( "content" );

      // Matches by reference through object casts, so an equal but distinct item is not removed
      // and any == overload on the content types is bypassed.
      int index = m_contents.FindIndex( item => ( object )item == ( object )content );
      if( index < 0 )
        return false;

      m_contents.RemoveAt( index );

      SetIsDirty( true );

      return true;
    }

    public void RemoveAt( int index )
    {
      if( index < 0 || index >= m_contents.Count )
        throw new ArgumentOutOfRangeException( "index" );
 
      m_contents.RemoveAt( index );

      SetIsDirty( true );
    }

    public void Clear()
    {
      // Clearing an empty list returns early and leaves the dirty state unchanged.
      if( m_contents.Count == 0 )
        return;

      m_contents.Clear();

      SetIsDirty( true );
    }

    /// <summary>
    /// The comparison depends on order. Items are compared with their default equality, and the
    /// margins and height must match exactly.
    /// </summary>
    internal virtual bool IsEquivalentTo( HeaderFooterDefinition other )
    {
      if( other == null )
        return false;

      return m_contents.SequenceEqual( other.m_contents )
        && LeftMargin == other.LeftMargin
        && RightMargin == other.RightMargin
        && Height == other.Height;
    }

    /// <summary>
    /// Builds the property list for a pagination artifact, with Type /Pagination and the given
    /// Subtype.
    /// </summary>
    internal static Dictionary<NameToken, IToken> CreateArtifactProperties( NameToken subTypeToken )
    {
      return new Dictionary<NameToken, IToken>()
      {
        { NameToken.Subtype, subTypeToken },
        { NameToken.Type, NameToken.Pagination },
      };
    }

    /// <summary>
    /// Passing true marks every cache entry, across all documents and sizes, as dirty so the next
    /// WriteXObject rewrites it. Passing false clears only the definition's own flag and leaves the
    /// entries as they are.
    /// </summary>
    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
      if( !isDirty )
        return;

      foreach( var entries in m_xObjectCache.Values )
      {
        foreach( var entry in entries.Values )
        {
          entry.IsDirty = true;
        }
      }
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    /// <summary>
    /// Resets WrittenInCurrentSave on every entry, so the next full-rewrite save writes each cached
    /// XObject once again. Entry IsDirty values are left unchanged.
    /// </summary>
    internal void ClearDirtyFlag()
    {
      m_isDirty = false;

      foreach( var entries in m_xObjectCache.Values )
      {
        foreach( var entry in entries.Values )
        {
          entry.WrittenInCurrentSave = false;
        }
      }
    }

    /// <summary>
    /// Copies through the public setters, so their validation runs. Each item is cloned with
    /// CloneInto so that the copy is owned by the target definition.
    /// </summary>
    internal void CloneBaseProperties( HeaderFooterDefinition definition )
    {
      if( definition == null )
        throw new ArgumentNullException( "definition" );

      definition.Height = Height;
      definition.LeftMargin = LeftMargin;
      definition.RightMargin = RightMargin;
      foreach( HeaderFooterContent content in m_contents )
      {
        definition.m_contents.Add( content.CloneInto( definition ) );
      }
    }

    /// <summary>
    /// Builds one definition from several fragments placed on a page. Each item's resolved position
    /// is converted to a Left/Top offset relative to the top of the band, and then alignment and
    /// margins are inferred again against the full page width.
    /// </summary>
    internal static HeaderFooterDefinition MergeLoaded( Page page, IList<HeaderFooter> fragments, HeaderFooterDefinition definition )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( fragments == null || fragments.Count == 0 )
        throw new ArgumentException( "At least one header/footer fragment is required.", "fragments" );

      if( definition == null )
        throw new ArgumentNullException( "definition" );

      Rectangle bounds = Rectangle.Empty;
      foreach( HeaderFooter fragment in fragments )
      {
        bounds = bounds.Union( fragment.LoadedBounds );
      }

      // The height must be set before the next step, which uses it to locate the top of a footer
      // band.
      definition.Height = NormalizeLoadedValue( definition.GetLoadedHeight( page, bounds ) );

      double layoutWidth = page.Size.Width;
      // Top of the band in page coordinates: 0 for a header, and page height minus Height
      // otherwise. For example, with a page height of 792 and Height of 70 this gives 722, and a
      // fragment whose area top is 730 contributes 8 to each of its items' Y offsets.
      double header = ( definition is HeaderDefinition ) ? 0 : page.Size.Height - definition.Height;
      int pageIndex = page.Document.Pages.IndexOf( page );
      int pageCount = page.Document.Pages.Count;

      foreach( HeaderFooter fragment in fragments )
      {
        Rectangle areaBounds = fragment.Bounds;
        // The context is sized to the fragment's own area, so ResolveOffset reproduces the
        // position the item had when that fragment was written.
        var context = new HeaderFooterWriteContext(
          page,
          page.ObjectReference,
          areaBounds.Size,
          pageIndex,
          pageCount );

        foreach( HeaderFooterContent content in fragment.SourceCore.Contents )
        {
          PdfRectangle boundsAtOffsetZero = content.GetBoundsAtOffsetZero( page.Document );
          Point resolvedOffset = context.ResolveOffset( content, boundsAtOffsetZero );
          HeaderFooterContent loadedContent = content.CloneInto( definition );
          // Forcing Left/Top makes the offset an absolute position within the band. The bounds'
          // left is added and its top subtracted, the same correction TryCreate and
          // AddTextFragment apply to loaded text.
          loadedContent.HorizontalAlignment = HorizontalAlignment.Left;
          loadedContent.VerticalAlignment = VerticalAlignment.Top;
          loadedContent.Offset = new Point(
            areaBounds.Left + resolvedOffset.X + boundsAtOffsetZero.Left,
            areaBounds.Top - header + resolvedOffset.Y - boundsAtOffsetZero.Top );

          // Picks the nearest of left, centered or right over the whole page width and rebases the
          // offset onto that anchor.
          InferLoadedHorizontalAlignment( loadedContent, layoutWidth, page.Document );
          definition.m_contents.Add( loadedContent );
        }
      }

      // Margins are inferred only after every item has an alignment, because they come from the
      // minimum across items. Offsets are rounded afterwards to remove floating-point noise.
      InferLoadedHorizontalMargins( definition, layoutWidth, page.Document );
      foreach( HeaderFooterContent content in definition.m_contents )
      {
        content.Offset = NormalizeLoadedOffset( content.Offset );
      }

      // Clears the flag that the Height and margin setters raised above, so a freshly merged
      // definition is not reported as changed.
      definition.SetIsDirty( false );
      return definition;
    }

    /// <summary>
    /// Returns the objects written to the stream: the settings dictionary and the form XObject, or
    /// an empty list when a cached XObject is reused. The out xObject is set on every path.
    /// </summary>
    internal IList<ObjectToken> WriteXObject( Stream stream, Page page, Size layoutSize, SaveOptions saveOptions, out XObject xObject )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( saveOptions == null )
        throw new ArgumentNullException( "saveOptions" );

      bool hasDynamicContent = HasDynamicContent;
      // The entry is null for dynamic content, and the condition below relies on short-circuit
      // evaluation so that it is never dereferenced in that case.
      XObjectCacheEntry entry = hasDynamicContent ? null : GetXObjectCacheEntry( page.Document, layoutSize );
      List<ObjectToken> objectTokens = new List<ObjectToken>();
      // Rewrites when content is dynamic, the entry is dirty, nothing has been written yet, or a
      // full-rewrite save has not written this entry yet. Otherwise the cached object is reused.
      if( hasDynamicContent
        || entry.IsDirty
        || entry.XObject == null
        || ( saveOptions.FullRewrite() && !entry.WrittenInCurrentSave ) )
      {

        IndirectObjectReference objectReference;
        if( hasDynamicContent )
        {
          objectReference = page.Document.GetNewIndirectObjectReference();
        }
        else
        {
          // Keeps the object number from an earlier write, so the rewritten form replaces it under
          // the same reference; a new number is used only on the first write.
          objectReference = entry.XObject?.ObjectReference ?? page.Document.GetNewIndirectObjectReference();
        }

        FormXObjectWriteContent content = CreateWriteContent( page, objectReference, layoutSize );

        // The settings dictionary is written as its own indirect object and is referenced from
        // PieceInfo through DocSettings.
        ObjectToken serializationSettingsToken = WriterHelper.WriteObjectToken(
          stream,
          page.Document.GetNewIndirectObjectReference(),
          new DictionaryToken( content.Settings ),
          saveOptions.WriteContext );
        objectTokens.Add( serializationSettingsToken );

        DictionaryToken privateToken = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
          { NameToken.Private, ArtifactSubtype },
          { NameToken.DocSettings, new IndirectObjectReferenceToken( serializationSettingsToken.IndirectObjectReference ) },
        } );

        DictionaryToken compoundTypeDictionaryToken = new DictionaryToken( new Dictionary<NameToken, IToken>()
        {
          { NameToken.AdobeCompoundType, privateToken }
        } );

        var properties = new Dictionary<NameToken, IToken>()
        {
          { NameToken.Subtype, NameToken.Form },
          { NameToken.BBox, content.BBox },
          { NameToken.Resources, content.Resources },
          { NameToken.PieceInfo, compoundTypeDictionaryToken },
        };

        // Operators are serialized to memory first because WriteXObjectToken takes the content
        // stream as a byte array.
        using( var operatorContentStream = new MemoryStream() )
        {
          PageContentOperatorWriter.WriteAll( content.Operators, operatorContentStream, 1.7 );

          ObjectToken xObjectToken = WriterHelper.WriteXObjectToken(
            stream,
            objectReference,
            operatorContentStream.ToArray(),
            properties,
            saveOptions.WriteContext );
          objectTokens.Add( xObjectToken );

          var writtenXObject = new XObject( page.Document, xObjectToken.Data as StreamToken, xObjectToken.IndirectObjectReference );
          // A dynamic XObject is returned but never cached, so each page gets its own object. A
          // static one is stored in the entry, and the entry is marked clean and written in this
          // save.
          if( hasDynamicContent )
          {
            xObject = writtenXObject;
          }
          else
          {
            entry.XObject = writtenXObject;
            entry.IsDirty = false;
            entry.WrittenInCurrentSave = true;
            xObject = entry.XObject;
          }
        }
      }
      else
      {
        xObject = entry.XObject;
      }

      return objectTokens;
    }

    /// <summary>
    /// Rebuilds a definition from an XObject's operators. It returns false, with the out value
    /// null, when no text, image or straight line can be recovered.
    /// </summary>
    internal static bool TryCreate<TDefinition>( Page page, XObject xObject, IList<PageContentOperator> operators, out HeaderFooterDefinition headerFooterDefinition )
      where TDefinition : HeaderFooterDefinition, new()
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      if( operators == null )
        throw new ArgumentNullException( "operators" );

      headerFooterDefinition = null;
      var definition = new TDefinition();

      var operatorProcessor = new PageContentOperatorProcessor( page.Document.ResourceRepository, page.PageSpace, xObject.ObjectReference, null, page );
      operatorProcessor.ProcessAll( operators );
      foreach( var contentItem in operatorProcessor.ContentItems )
      {
        if( contentItem is TextObject textObject )
        {
          // The header/footer model has one text style per text object.
          // A text XObject can render several style runs, so preserve as
          // many independent header/footer text objects as the original
          // XObject rendering boundaries contain.
          var textSegments = FormXObjectContentExtractor.ReadTextSegments(
            page,
            xObject,
            new[] { textObject } );

          foreach( var textSegment in textSegments )
          {
            string text = TextExtractor.GetTextWithSpacings( textSegment, false );
            if( string.IsNullOrEmpty( text ) )
              continue;

            // Each segment takes the style of its first character, or the document default when
            // that style is null.
            var textStyle = textSegment[ 0 ].TextSegment.TextStyle ?? TextStyle.GetDefault( page.Document );
            HeaderFooterText HeaderFooterText = definition.AddTextCore( text, textStyle );
            Point textOffset = FormXObjectGeometry.GetTextOffsetFromBaseline(
              textSegment[ 0 ].PdfLocation,
              text,
              textStyle );

            PdfRectangle boundsAtZeroOffset = HeaderFooterText.GetBoundsAtOffsetZero( page.Document );
            // The baseline-derived offset is corrected by the bounds' left and top at zero offset,
            // giving the offset that places the text where it was loaded.
            HeaderFooterText.Offset = new Point(
              textOffset.X + boundsAtZeroOffset.Left,
              textOffset.Y - boundsAtZeroOffset.Top );
          }
        }
        else if( contentItem is Image image )
        {
          // The loaded size becomes the image size and its top-left becomes the offset. The clip
          // is translated by that top-left so that it is relative to the image.
          Rectangle bounds = FormXObjectGeometry.GetLoadedImageBounds( image, page.UserSpace, null );
          HeaderFooterImage HeaderFooterImage = definition.AddImageCore( image, bounds.Size );
          HeaderFooterImage.Offset = bounds.TopLeft;
          HeaderFooterImage.SetClippingPath(
            GetLoadedContentClip( image.ClippingPath, page.UserSpace, bounds.TopLeft ) );
        }
        else if( contentItem is PathObject pathObject )
        {
          // The HeaderFooterDefinition model supports one axis-aligned straight line per
          // line content. A complex vector XObject, such as a table border
          // made of strokes, fills and curves, is not guaranteed to decode
          // as a small number of those lines. Skip unsupported geometry
          // instead of rejecting other loaded HeaderFooterDefinition content.
          foreach( var subpath in pathObject.Subpaths )
          {
            foreach( var segment in subpath.Segments )
            {
              // Only straight line segments are turned into content; curves and other segment
              // types are skipped. Each segment becomes a separate line that uses the path
              // object's pen.
              if( segment is LineSegmentObject lineSegment )
              {
                Point from = ToHeaderFooterPoint( Point.Origin, lineSegment.From.ToUserSpace( page.UserSpace ) );
                Point to = ToHeaderFooterPoint( Point.Origin, lineSegment.To.ToUserSpace( page.UserSpace ) );
                HeaderFooterLine line = definition.AddLineCore( pathObject.Pen, from, to );
                PdfRectangle boundsAtZeroOffset = line.GetBoundsAtOffsetZero( page.Document );
                // A line's offset is its own bounds' left and negated top, because the endpoints
                // already hold its position.
                line.Offset = new Point( boundsAtZeroOffset.Left, -boundsAtZeroOffset.Top );
                line.SetClippingPath(
                  GetLoadedContentClip( pathObject.ClippingPath, page.UserSpace, Point.Origin ) );
              }
            }
          }
        }
      }

      // A definition with no recovered items is discarded.
      if( definition.m_contents.Count == 0 )
        return false;

      // Normalize loaded geometry into HeaderFooterDefinition's top-left layout
      // space.
      if( FormXObjectGeometry.TryGetBBox( xObject, out PdfRectangle bbox ) )
      {
        foreach( HeaderFooterContent content in definition.m_contents )
        {
          InferLoadedHorizontalAlignment( content, bbox.Width, page.Document );
          content.Offset = NormalizeLoadedOffset( content.Offset );
        }
      }

      definition.SetIsDirty( false );
      headerFooterDefinition = definition;
      return true;
    }

    /// <summary>
    /// Adds the offset and negates Y. For example, offset (0,0) and point (10,-20) give (10,20).
    /// </summary>
    internal static Point ToHeaderFooterPoint( Point offset, Point point )
    {
      return new Point( offset.X + point.X, -( offset.Y + point.Y ) );
    }

    /// <summary>
    /// Re-anchors items that were laid out across sourceLayoutWidth at placementOrigin onto the
    /// page width, and shifts Y by placementOrigin.Y minus targetTop. For example, a centered item
    /// 100 wide in a source 300 wide has an anchor of 100; with origin X 20 and offset 5 its
    /// absolute left is 125, the page anchor on a 612 page is 256, so its new offset is -131.
    /// </summary>
    internal void NormalizeLoadedLayout(
      Page page,
      Point placementOrigin,
      double sourceLayoutWidth,
      double targetTop )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      Size pageSize = page.Size;
      double pageWidth = pageSize.Width;
      double verticalOffset = placementOrigin.Y - targetTop;
      foreach( HeaderFooterContent content in m_contents )
      {
        PdfRectangle boundsAtZeroOffset = content.GetBoundsAtOffsetZero( page.Document );
        double sourceHorizontalOffset =
          GetHorizontalAnchor( content.HorizontalAlignment, sourceLayoutWidth, boundsAtZeroOffset.Width );
        double absoluteLeft =
          placementOrigin.X + sourceHorizontalOffset + content.Offset.X;
        double targetHorizontalOffset =
          GetHorizontalAnchor( content.HorizontalAlignment, pageWidth, boundsAtZeroOffset.Width );

        content.Offset = new Point(
          absoluteLeft - targetHorizontalOffset,
          content.Offset.Y + verticalOffset );
      }

      InferLoadedHorizontalMargins( this, pageWidth, page.Document );
      foreach( HeaderFooterContent content in m_contents )
      {
        content.Offset = NormalizeLoadedOffset( content.Offset );
      }

      SetIsDirty( false );
    }

    /// <summary>
    /// Swaps a loaded text item for a page number in the same list position, so drawing order is
    /// kept. Shared properties are copied from the text item, and the flag is cleared rather than
    /// set.
    /// </summary>
    internal bool TryReplaceLoadedTextWithPageNumber(
      HeaderFooterText headerFooterText,
      string format,
      int startNumber,
      PageNumberStyle pageNumberStyle,
      int startPageIndex,
      int? pageCountOverride )
    {
      if( headerFooterText == null )
        throw new ArgumentNullException( "headerFooterText" );

      // An empty format string also raises ArgumentNullException.
      if( string.IsNullOrEmpty( format ) )
        throw new ArgumentNullException( "format" );

      int index = m_contents.FindIndex( content => ( object )content == ( object )headerFooterText );
      if( index < 0 )
        return false;

      var pageNumber = new HeaderFooterPageNumber( this, format, headerFooterText.TextStyle )
      {
        StartNumber = startNumber,
        PageNumberStyle = pageNumberStyle,
        StartPageIndex = startPageIndex,
        PageCountOverride = pageCountOverride,
      };
      headerFooterText.CloneBaseProperties( pageNumber );

      m_contents[ index ] = pageNumber;
      SetIsDirty( false );
      return true;
    }

    /// <summary>
    /// Applies one page scope to every page-number item and sets the dirty flag only if at least
    /// one item actually changed.
    /// </summary>
    internal void SetPageNumberScope( int startPageIndex, int pageCount )
    {
      if( startPageIndex < 0 )
        throw new ArgumentOutOfRangeException( "startPageIndex" );

      if( pageCount < 1 )
        throw new ArgumentOutOfRangeException( "pageCount" );

      bool changed = false;
      foreach( HeaderFooterPageNumber pageNumber in m_contents.OfType<HeaderFooterPageNumber>() )
      {
        if( pageNumber.StartPageIndex == startPageIndex
          && pageNumber.PageCountOverride == pageCount )
        {
          continue;
        }

        pageNumber.StartPageIndex = startPageIndex;
        pageNumber.PageCountOverride = pageCount;
        changed = true;
      }

      if( changed )
        SetIsDirty( true );
    }

    /// <summary>
    /// Walks backwards because an item may be removed or replaced by several fragments at its
    /// index, and this leaves the indices still to be visited unchanged. Items whose type is not
    /// selected in options.ContentTypes are skipped.
    /// </summary>
    internal bool RemoveContent(
      Page page,
      Size layoutSize,
      Rectangle area,
      Rectangle pageBounds,
      ContentRemovalOptions options )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( options == null )
        throw new ArgumentNullException( "options" );

      var context = new HeaderFooterWriteContext(
        page,
        page.ObjectReference,
        layoutSize,
        page.Document.Pages.IndexOf( page ),
        page.Document.Pages.Count );

      bool changed = false;
      for( int index = m_contents.Count - 1; index >= 0; index-- )
      {
        HeaderFooterContent content = m_contents[ index ];
        if( ( content is HeaderFooterText || content is HeaderFooterPageNumber )
          && ( options.ContentTypes & PageContentTypes.Text ) == 0 )
        {
          continue;
        }

        if( content is HeaderFooterImage
          && ( options.ContentTypes & PageContentTypes.Images ) == 0 )
        {
          continue;
        }

        if( content is HeaderFooterLine
          && ( options.ContentTypes & PageContentTypes.Paths ) == 0 )
        {
          continue;
        }

        List<HeaderFooterContent> textReplacement;
        if( content is HeaderFooterText text )
        {
          textReplacement = GetRemainingTextFragments(
            context,
            content,
            text.Text,
            text.TextStyle,
            area,
            options.PartialElementHandling );
        }
        else if( content is HeaderFooterPageNumber pageNumber )
        {
          // A page number is cut using its text as rendered on this page, and any surviving runs
          // become plain text fragments.
          string rendered = pageNumber.GetText( page );
          if( string.IsNullOrEmpty( rendered ) )
            continue;

          textReplacement = GetRemainingTextFragments(
            context,
            content,
            rendered,
            pageNumber.TextStyle,
            area,
            options.PartialElementHandling );
        }
        else if( ClipGraphicContent(
          context,
          content,
          area,
          pageBounds,
          options.PartialElementHandling,
          out bool remove ) )
        {
          if( remove )
            m_contents.RemoveAt( index );

          changed = true;
          continue;
        }
        else
        {
          continue;
        }

        // Null means the text was not affected. A non-null list replaces the item, and an empty
        // list removes it entirely.
        if( textReplacement != null )
        {
          m_contents.RemoveAt( index );
          m_contents.InsertRange( index, textReplacement );
          changed = true;
        }
      }

      if( changed )
        SetIsDirty( true );

      return changed;
    }

    /// <summary>
    /// Two-level cache, first by document and then by layout size. A new entry starts dirty, so its
    /// first use always writes.
    /// </summary>
    private XObjectCacheEntry GetXObjectCacheEntry( PdfDocument document, Size layoutSize )
    {
      if( !m_xObjectCache.TryGetValue( document, out var entries ) )
      {
        entries = new Dictionary<Size, XObjectCacheEntry>();
        m_xObjectCache.Add( document, entries );
      }

      if( !entries.TryGetValue( layoutSize, out var entry ) )
      {
        entry = new XObjectCacheEntry();
        entries.Add( layoutSize, entry );
      }

      return entry;
    }

    private HeaderFooterText AddTextCore( string text, TextStyle textStyle )
    {
      var result = new HeaderFooterText( this, text, textStyle );
      m_contents.Add( result );

      return result;
    }

    private HeaderFooterImage AddImageCore( ImageSource image, Size? imageSize )
    {
      var result = new HeaderFooterImage( this, image, imageSize );
      m_contents.Add( result );

      return result;
    }

    /// <summary>
    /// Overload used for loaded images, which always carry an exact size.
    /// </summary>
    private HeaderFooterImage AddImageCore( Image image, Size imageSize )
    {
      var result = new HeaderFooterImage( this, image, imageSize );
      m_contents.Add( result );

      return result;
    }

    private HeaderFooterLine AddLineCore( Pen pen, Point from, Point to )
    {
      var result = new HeaderFooterLine( this, pen, from, to );
      m_contents.Add( result );

      return result;
    }

    /// <summary>
    /// Requires at least one item and a page that belongs to its document. The items' operators are
    /// wrapped in a save/restore pair so graphics state changes stay inside the form.
    /// </summary>
    private FormXObjectWriteContent CreateWriteContent( Page page, IndirectObjectReference objectReference, Size layoutSize )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( objectReference == null )
        throw new ArgumentNullException( "objectReference" );

      if( m_contents.Count == 0 )
        throw new InvalidOperationException( "Header or Footer must contain at least one content item." );

      int sourcePageIndex = page.Document.Pages.IndexOf( page );
      if( sourcePageIndex < 0 )
        throw new InvalidOperationException( "The page does not belong to its document." );

      var context = new HeaderFooterWriteContext(
        page,
        objectReference,
        layoutSize,
        sourcePageIndex,
        page.Document.Pages.Count );

      context.Operators.Add( SaveGraphicStateOperator.Instance );

      foreach( var content in m_contents )
      {
        content.AppendTo( context );
      }

      context.Operators.Add( RestoreGraphicStateOperator.Instance );

      // The BBox has its origin at the top-left, and content extends into negative Y. For example,
      // a 500x70 layout gives [0 -70 500 0].
      var bbox = new ArrayToken( new List<IToken>
      {
        new NumberToken( 0 ),
        new NumberToken( -layoutSize.Height ),
        new NumberToken( layoutSize.Width ),
        new NumberToken( 0 ),
      } );

      var properties = new Dictionary<NameToken, IToken>()
      {
        { NameToken.Subtype, ArtifactSubtype },
        { NameToken.BBox, bbox },
      };

      return new FormXObjectWriteContent( bbox, context.CreateResources(), properties, context.Operators );
    }

    /// <summary>
    /// Chooses the alignment whose anchor is closest to the loaded X offset and stores the offset
    /// relative to that anchor. Strict comparisons resolve ties to Left, then Centered. For
    /// example, with a layout 600 wide, an item 100 wide and X 480, the distances are 480, 230 and
    /// 20, so Right wins with offset -20.
    /// </summary>
    private static void InferLoadedHorizontalAlignment( HeaderFooterContent content, double layoutWidth, PdfDocument document )
    {
      if( content == null )
        throw new ArgumentNullException( "content" );

      PdfRectangle boundsAtZeroOffset = content.GetBoundsAtOffsetZero( document );
      double loadedOffsetX = content.Offset.X;

      HorizontalAlignment alignment = HorizontalAlignment.Left;
      double alignmentAnchor = 0;
      double closestAnchorDistance = Math.Abs( loadedOffsetX );

      double centeredAnchor = GetHorizontalAnchor(
        HorizontalAlignment.Centered,
        layoutWidth,
        boundsAtZeroOffset.Width );

      double centeredAnchorDistance = Math.Abs( loadedOffsetX - centeredAnchor );
      if( centeredAnchorDistance < closestAnchorDistance )
      {
        alignment = HorizontalAlignment.Centered;
        alignmentAnchor = centeredAnchor;
        closestAnchorDistance = centeredAnchorDistance;
      }

      double rightAnchor = GetHorizontalAnchor(
        HorizontalAlignment.Right,
        layoutWidth,
        boundsAtZeroOffset.Width );

      if( Math.Abs( loadedOffsetX - rightAnchor ) < closestAnchorDistance )
      {
        alignment = HorizontalAlignment.Right;
        alignmentAnchor = rightAnchor;
      }

      content.HorizontalAlignment = alignment;
      content.Offset = new Point( loadedOffsetX - alignmentAnchor, content.Offset.Y );
    }

    /// <summary>
    /// The left margin is the smallest non-negative left edge among left-aligned items, and the
    /// right margin is the smallest non-negative gap to the page edge among right-aligned items;
    /// centered items are ignored. For example, on a page 612 wide, left items at 36 and 50 give a
    /// left margin of 36, and the right margin falls back to 10.
    /// </summary>
    private static void InferLoadedHorizontalMargins(
      HeaderFooterDefinition definition,
      double pageWidth,
      PdfDocument document )
    {
      double? leftMargin = null;
      double? rightMargin = null;

      foreach( HeaderFooterContent content in definition.m_contents )
      {
        PdfRectangle boundsAtZeroOffset = content.GetBoundsAtOffsetZero( document );
        double absoluteLeft = NormalizeLoadedValue(
          GetHorizontalAnchor( content.HorizontalAlignment, pageWidth, boundsAtZeroOffset.Width )
          + content.Offset.X );
        double absoluteRight = absoluteLeft + boundsAtZeroOffset.Width;

        if( content.HorizontalAlignment == HorizontalAlignment.Left )
        {
          if( absoluteLeft >= 0
            && ( !leftMargin.HasValue || absoluteLeft < leftMargin.Value ) )
          {
            leftMargin = absoluteLeft;
          }
        }
        else if( content.HorizontalAlignment == HorizontalAlignment.Right )
        {
          double rightDistance = NormalizeLoadedValue( pageWidth - absoluteRight );
          if( rightDistance >= 0
            && ( !rightMargin.HasValue || rightDistance < rightMargin.Value ) )
          {
            rightMargin = rightDistance;
          }
        }
      }

      double impliedLeftMargin = NormalizeLoadedValue( leftMargin ?? DefaultLeftMargin );
      double impliedRightMargin = NormalizeLoadedValue( rightMargin ?? DefaultRightMargin );
      // If the implied margins leave no room for content, nothing is changed.
      if( impliedLeftMargin + impliedRightMargin >= pageWidth )
        return;

      // Offsets are rebased onto the narrower content width. In the example above, the item at 50
      // gets offset 50 - 36 - 0 = 14.
      double contentLayoutWidth = pageWidth - impliedLeftMargin - impliedRightMargin;
      foreach( HeaderFooterContent content in definition.m_contents )
      {
        PdfRectangle boundsAtZeroOffset = content.GetBoundsAtOffsetZero( document );
        double absoluteLeft =
          GetHorizontalAnchor( content.HorizontalAlignment, pageWidth, boundsAtZeroOffset.Width )
          + content.Offset.X;
        double layoutAnchor = GetHorizontalAnchor(
          content.HorizontalAlignment,
          contentLayoutWidth,
          boundsAtZeroOffset.Width );
        content.Offset = new Point(
          absoluteLeft - impliedLeftMargin - layoutAnchor,
          content.Offset.Y );
      }

      // These setters raise the dirty flag; the callers clear it afterwards.
      definition.LeftMargin = impliedLeftMargin;
      definition.RightMargin = impliedRightMargin;
    }

    /// <summary>
    /// Left edge of an item inside the layout for its alignment. For example, a layout 200 wide and
    /// content 50 wide give 75 when centered, 150 when right-aligned and 0 when left-aligned.
    /// </summary>
    private static double GetHorizontalAnchor(
      HorizontalAlignment alignment,
      double layoutWidth,
      double contentWidth )
    {
      switch( alignment )
      {
      case HorizontalAlignment.Centered:
        return ( layoutWidth - contentWidth ) / 2;
      case HorizontalAlignment.Right:
        return layoutWidth - contentWidth;
      default:
        return 0;
      }
    }

    private static double NormalizeLoadedValue( double value )
    {
      double normalized = Math.Round( value, LoadedGeometryPrecision, MidpointRounding.AwayFromZero );
      // Rounding a tiny negative value yields -0.0, which equals 0, so the literal 0 returned here
      // stores positive zero.
      return normalized == 0 ? 0 : normalized;
    }

    private static Point NormalizeLoadedOffset( Point offset )
    {
      return new Point(
        NormalizeLoadedValue( offset.X ),
        NormalizeLoadedValue( offset.Y ) );
    }

    /// <summary>
    /// Converts a loaded clip into the item's local coordinates by translating by the user-space
    /// origin, with Y negated, minus the item's offset. A null or empty clip yields
    /// ClippingPath.Empty.
    /// </summary>
    private static ClippingPath GetLoadedContentClip( ClippingPath clippingPath, IUserSpace userSpace, Point resolvedOffset )
    {
      if( clippingPath == null || clippingPath.IsEmpty )
        return ClippingPath.Empty;

      Point origin = Point.Origin.ToUserSpace( userSpace );

      return clippingPath.Translate(
        origin.X - resolvedOffset.X,
        -origin.Y - resolvedOffset.Y );
    }

    private List<HeaderFooterContent> GetRemainingTextFragments(
      HeaderFooterWriteContext context,
      HeaderFooterContent content,
      string text,
      TextStyle textStyle,
      Rectangle area,
      PartialElementHandling partialElementHandling )
    {
      // Lays out the characters where the item would be written, so they can be tested against the
      // area.
      List<PageCharacter> characters = HeaderFooterTextWriter.GetCharacters(
        context,
        content,
        text,
        textStyle );
      List<List<PageCharacter>> remainingRuns = FormXObjectContentExtractor.GetRemainingCharacterRuns(
        characters,
        area,
        partialElementHandling );
      // Null from the extractor means no character was affected, and the caller keeps the item
      // unchanged.
      if( remainingRuns == null )
        return null;

      var fragments = new List<HeaderFooterContent>();
      foreach( List<PageCharacter> run in remainingRuns )
      {
        AddTextFragment( context, fragments, run );
      }

      return fragments;
    }

    private void AddTextFragment(
      HeaderFooterWriteContext context,
      List<HeaderFooterContent> fragments,
      List<PageCharacter> run )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( fragments == null )
        throw new ArgumentNullException( "fragments" );

      if( run == null )
        throw new ArgumentNullException( "run" );

      // Throws if any surviving character has no text value.
      if( run.Any( c => string.IsNullOrEmpty( c.Value ) ) )
        throw new NotSupportedException( "The surviving glyphs cannot be represented as header/footer text." );

      string fragmentText = string.Concat( run.Select( c => c.Value ) );
      TextStyle textStyle = run[ 0 ].TextStyle;
      byte[] expectedCharacterCodes = TextStringObject.Create( textStyle.Font, fragmentText ).CharacterCodes.Data;
      byte[] originalCharacterCodes = run[ 0 ].TextString.CharacterCodes.Data;
      int originalStartIndex = run[ 0 ].TextStringStartIndex;
      int originalEndIndex = run[ run.Count - 1 ].TextStringEndIndex;
      // Re-encodes the fragment's text with the font and requires the same character codes as the
      // original span, so that a fragment written on its own shows the same glyphs. Otherwise it
      // throws.
      if( !expectedCharacterCodes.SequenceEqual(
        originalCharacterCodes.Skip( originalStartIndex ).Take( originalEndIndex - originalStartIndex ) ) )
      {
        throw new NotSupportedException(
          "The font cannot preserve this text as independent header/footer fragments." );
      }

      // Left/Top alignment makes the offset an absolute position in the layout, corrected by the
      // bounds' left and top in the same way as loaded text.
      var fragment = new HeaderFooterText( this, fragmentText, textStyle )
      {
        HorizontalAlignment = HorizontalAlignment.Left,
        VerticalAlignment = VerticalAlignment.Top,
      };

      Point textOffset = FormXObjectGeometry.GetTextOffsetFromBaseline(
        run[ 0 ].PdfLocation,
        fragmentText,
        textStyle );

      PdfRectangle boundsAtZeroOffset = fragment.GetBoundsAtOffsetZero( context.Page.Document );
      fragment.Offset = new Point(
        textOffset.X + boundsAtZeroOffset.Left,
        textOffset.Y - boundsAtZeroOffset.Top );
      fragments.Add( fragment );
    }

    /// <summary>
    /// Returns true when the item changed; remove tells the caller whether to delete it or keep it
    /// with its updated clipping path. Only images and lines reach this method, because text is
    /// handled by the caller.
    /// </summary>
    private bool ClipGraphicContent(
      HeaderFooterWriteContext context,
      HeaderFooterContent content,
      Rectangle area,
      Rectangle pageBounds,
      PartialElementHandling partialElementHandling,
      out bool remove )
    {
      if( context == null )
        throw new ArgumentNullException( "context" );

      if( content == null )
        throw new ArgumentNullException( "content" );

      remove = false;
      PdfRectangle boundsAtZeroOffset = content.GetBoundsAtOffsetZero( context.Page.Document );
      Point resolvedOffset = context.ResolveOffset( content, boundsAtZeroOffset );

      Rectangle contentBounds;
      if( content is HeaderFooterImage image )
      {
        contentBounds = new Rectangle( resolvedOffset, image.Size );
      }
      else if( content is HeaderFooterLine line )
      {
        contentBounds = new Rectangle(
          resolvedOffset.X + Math.Min( line.From.X, line.To.X ),
          resolvedOffset.Y + Math.Min( line.From.Y, line.To.Y ),
          Math.Abs( line.To.X - line.From.X ),
          Math.Abs( line.To.Y - line.From.Y ) );

        // A stroked line's bounds are inflated on every side by thickness times miter limit, then
        // limited to the page. For example, thickness 2 with miter limit 10 adds 20 on each side.
        if( line.Pen.Thickness > 0 )
        {
          double delta = line.Pen.Thickness * line.Pen.MiterLimit;
          contentBounds = contentBounds.Inflate( delta, delta, delta, delta )
            .Intersect( pageBounds );
        }
      }
      else
      {
        throw new NotSupportedException( "Unsupported header/footer content: " + content.GetType().Name );
      }

      ContentRemovalAction action = Page.GetContentRemovalAction(
        contentBounds,
        area,
        partialElementHandling,
        true );
      if( action == ContentRemovalAction.None )
        return false;

      if( action == ContentRemovalAction.Remove )
      {
        remove = true;
        return true;
      }

      // The area and the page bounds are moved into the item's local space by subtracting its
      // resolved offset.
      var clipArea = new Rectangle(
        area.Left - resolvedOffset.X,
        area.Top - resolvedOffset.Y,
        area.Width,
        area.Height );
      var originalClipArea = new Rectangle(
        pageBounds.Left - resolvedOffset.X,
        pageBounds.Top - resolvedOffset.Y,
        pageBounds.Width,
        pageBounds.Height );
      ClippingPath clippingPath = content.ClippingPath.WithoutArea(
        originalClipArea,
        clipArea,
        out _ );

      // If WithoutArea returns the same instance, the clip did not change, so the item is reported
      // as unchanged.
      if( ReferenceEquals( clippingPath, content.ClippingPath ) )
        return false;

      content.SetClippingPath( clippingPath );
      return true;
    }

    /// <summary>
    /// List order is drawing order, because CreateWriteContent appends items in this sequence.
    /// </summary>
    private readonly List<HeaderFooterContent> m_contents = new List<HeaderFooterContent>();
    private double m_height = DefaultHeight;
    private double m_leftMargin = DefaultLeftMargin;
    private double m_rightMargin = DefaultRightMargin;
    private readonly Dictionary<PdfDocument, Dictionary<Size, XObjectCacheEntry>> m_xObjectCache = new Dictionary<PdfDocument, Dictionary<Size, XObjectCacheEntry>>();

    /// <summary>
    /// Cache state for one document and layout size; an entry starts dirty so that its first use
    /// writes the object.
    /// </summary>
    private sealed class XObjectCacheEntry
    {
      internal XObject XObject;

      /// <summary>
      /// Set when the entry is written and cleared by ClearDirtyFlag, so a full-rewrite save writes
      /// a shared XObject only once even when many pages use it.
      /// </summary>
      internal bool WrittenInCurrentSave;

      internal bool IsDirty = true;
    }
  }
}
