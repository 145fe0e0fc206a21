/*
 * Turns a form XObject identified as a header during page loading into a Header on the page. Build
 * combines the current transformation matrix with the XObject's BBox to get page-space bounds. It
 * parses the XObject's content into a HeaderDefinition once per XObject through the document's
 * HeaderFooterManager cache, clones that definition for this page, lays out the header and copies
 * its height, side margins and top margin back. Any failing step returns without adding anything,
 * and the finally block clears the XObject so Build acts at most once.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class HeaderBuilder : ExternalObjectBuilder
  {
    /// <summary>
    /// Non-null from construction until the first Build call finishes.
    /// </summary>
    private XObject m_xObject;

    private HeaderBuilder( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
      : base( xObject.Document, resourceProvider, pageSpace, xObject.ObjectReference, state, markedContentScope, page )
    {
      m_xObject = xObject ?? throw new ArgumentNullException( "xObject" );
    }

    internal override void Build()
    {
      XObject xObject = m_xObject;
      if( xObject is null )
        return;

      try
      {
        Matrix matrix = this.State.CurrentTransformationMatrix;
        // Applying the matrix to the origin gives the header's anchor point in page space.
        Point matrixOrigin = matrix.Multiply( Point.Origin ).ToPageSpace( this.PageSpace );

        PdfRectangle bbox;
        if( ! FormXObjectGeometry.TryGetBBox( xObject, out bbox ) )
          return;

        Rectangle bounds;
        if( ! FormXObjectGeometry.TryGetBounds( bbox, matrix, this.PageSpace, out bounds ) )
          return;

        HeaderDefinition cachedDefinition;
        // A cache hit skips extracting and parsing the XObject's content operators again.
        if( ! this.Page.Document.HeaderFooterManager.TryGetLoadedHeaderDefinition( xObject, out cachedDefinition ) )
        {
          if( ! HeaderFooterDefinition.TryCreate<HeaderDefinition>( this.Page, xObject,
            Page.ExtractPageContentOperators( this.Page.Document, xObject.StreamToken ), out HeaderFooterDefinition parsedDefinition ) )
          {
            return;
          }

          cachedDefinition = ( HeaderDefinition )parsedDefinition;
          this.Page.Document.HeaderFooterManager.AddLoadedHeaderDefinition( xObject, cachedDefinition );
        }

        // Cloning keeps per-page changes out of the cached definition that other pages sharing
        // this XObject start from.
        HeaderDefinition clonedDefinition = ( HeaderDefinition )cachedDefinition.Clone();
        Header header = Header.CreateLoaded( this.Page, clonedDefinition );
        header.SetLoadedXObject( xObject );
        header.SetLoadedClippingPath( this.State.CurrentClippingPath );
        // When layout fails, the header has been created but is never added.
        if( ! header.TrySetLoadedLayout( bounds, matrixOrigin ) )
          return;

        // The clone receives the laid-out height and margins and is marked clean, so loading alone
        // does not count as a change.
        clonedDefinition.NormalizeLoadedLayout( this.Page, matrixOrigin, bbox.Width, header.Bounds.Top );
        clonedDefinition.Height = header.Height;
        clonedDefinition.LeftMargin = header.LeftMargin;
        clonedDefinition.RightMargin = header.RightMargin;
        clonedDefinition.TopMargin = header.TopMargin;
        clonedDefinition.SetIsDirty( false );
        this.AddHeader( header );
      }
      finally
      {
        m_xObject = null;
      }
    }

    internal static HeaderBuilder Create( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
    {
      return new HeaderBuilder( resourceProvider, pageSpace, state, markedContentScope, xObject, page );
    }

    internal static bool IsHeaderObject( XObject xObject )
    {
      if( xObject is null )
        throw new ArgumentNullException( "xObject" );

      return xObject.IsHeader();
    }
  }
}
