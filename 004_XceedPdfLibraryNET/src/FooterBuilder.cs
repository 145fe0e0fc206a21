/*
 * Turns a form XObject identified as a footer during page loading into a Footer on the page. Build
 * derives page-space bounds from the XObject's BBox and the current transformation matrix. It
 * parses the XObject's content into a FooterDefinition once per XObject through the document's
 * HeaderFooterManager cache, clones that definition for this page, lays out the footer and copies
 * the resulting height and margins back. A failed step returns without adding a footer, and the
 * finally block always clears the XObject, so a second Build call does nothing.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class FooterBuilder : ExternalObjectBuilder
  {
    /// <summary>
    /// Set by the constructor and cleared when Build finishes.
    /// </summary>
    private XObject m_xObject;

    private FooterBuilder( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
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
        // Where the XObject's origin lands under the current transformation, in page-space
        // coordinates; the footer's layout is positioned from it.
        Point matrixOrigin = matrix.Multiply( Point.Origin ).ToPageSpace( this.PageSpace );

        PdfRectangle bbox;
        if( ! FormXObjectGeometry.TryGetBBox( xObject, out bbox ) )
          return;

        Rectangle bounds;
        if( ! FormXObjectGeometry.TryGetBounds( bbox, matrix, this.PageSpace, out bounds ) )
          return;

        FooterDefinition cachedDefinition;
        // The parsed definition is cached per XObject, so an XObject reused on many pages is
        // parsed only once.
        if( ! this.Page.Document.HeaderFooterManager.TryGetLoadedFooterDefinition( xObject, out cachedDefinition ) )
        {
          if( ! HeaderFooterDefinition.TryCreate<FooterDefinition>( this.Page, xObject,
            Page.ExtractPageContentOperators( this.Page.Document, xObject.StreamToken ), out HeaderFooterDefinition parsedDefinition ) )
          {
            return;
          }

          cachedDefinition = ( FooterDefinition )parsedDefinition;
          this.Page.Document.HeaderFooterManager.AddLoadedFooterDefinition( xObject, cachedDefinition );
        }

        // Each page works on its own clone, so later changes to this footer do not alter the
        // cached definition shared by other pages.
        FooterDefinition definition = ( FooterDefinition )cachedDefinition.Clone();
        Footer footer = Footer.CreateLoaded( this.Page, definition );
        footer.SetLoadedXObject( xObject );
        footer.SetLoadedClippingPath( this.State.CurrentClippingPath );
        if( ! footer.TrySetLoadedLayout( bounds, matrixOrigin ) )
          return;

        // Writes the computed layout back into the clone and marks it unchanged, so a freshly
        // loaded footer is not seen as edited.
        definition.NormalizeLoadedLayout( this.Page, matrixOrigin, bbox.Width, footer.Bounds.Top );
        definition.Height = footer.Height;
        definition.LeftMargin = footer.LeftMargin;
        definition.RightMargin = footer.RightMargin;
        definition.BottomMargin = footer.BottomMargin;
        definition.SetIsDirty( false );
        this.AddFooter( footer );
      }
      finally
      {
        m_xObject = null;
      }
    }

    internal static FooterBuilder Create( IResourceProvider resourceProvider, IPageSpace pageSpace, IGraphicsState state, MarkedContentScope markedContentScope, XObject xObject, Page page )
    {
      return new FooterBuilder( resourceProvider, pageSpace, state, markedContentScope, xObject, page );
    }

    internal static bool IsFooterObject( XObject xObject )
    {
      if( xObject is null )
        throw new ArgumentNullException( "xObject" );

      return xObject.IsFooter();
    }
  }
}
