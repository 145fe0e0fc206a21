/*
 * Holds an image whose dictionary and raw bytes sit directly in a page's content stream, along
 * with its placement transform, clipping path, marked-content scope and alternate text. It also
 * lets a rectangular area be cut from that image. The constructor rejects a null transform,
 * dictionary or data and turns a null clipping path into ClippingPath.Empty. RemoveContent maps
 * the image onto the page through GetPlacementMatrix and then either asks the caller to drop the
 * image or narrows its clipping path.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class InlineImage : IGraphicsObject, IContentItem
  {
    internal InlineImage( Rectangle bounds, Matrix pageTransform, Dictionary<NameToken, IToken> dictionary, byte[] data, MarkedContentScope markedContentScope, ClippingPath clippingPath = null, double opacity = 1, string alternateDescription = null )
    {
      Bounds = bounds;

      PageTransform = pageTransform ?? throw new ArgumentNullException( "pageTransform" );
      // Substituting ClippingPath.Empty keeps ClippingPath non-null, so RemoveContent can call
      // WithoutArea on it without a check.
      ClippingPath = clippingPath ?? ClippingPath.Empty;
      Dictionary = dictionary ?? throw new ArgumentNullException( "dictionary" );
      Data = data ?? throw new ArgumentNullException( "data" );
      MarkedContentScope = markedContentScope;

      if( opacity != 1 )
        Opacity = Image.NormalizeAlpha( opacity, 1 ).Value;
      else
        Opacity = 1;

      AlternateDescription = alternateDescription;
    }

    internal string AlternateDescription
    {
      get;
    }

    internal Rectangle Bounds
    {
      get;
    }

    internal Matrix PageTransform
    {
      get;
    }

    internal ClippingPath ClippingPath
    {
      get;
      private set;
    }

    internal Dictionary<NameToken, IToken> Dictionary
    {
      get;
    }

    internal byte[] Data
    {
      get;
    }

    internal MarkedContentScope MarkedContentScope
    {
      get;
    }

    internal double Opacity
    {
      get;
    }

    internal Matrix GetPlacementMatrix( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      return PageTransform.ToUserSpace( page.UserSpace );
    }

    internal bool RemoveContent( Rectangle area, Page page, PartialElementHandling partialElementHandling, out bool removeImage )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      removeImage = false;

      if( area.IsEmpty || ( area.Width <= 0 ) || ( area.Height <= 0 ) )
        return false;

      // The image occupies the unit square (0,0)-(1,1) in its own space. Mapping that square
      // through the placement matrix gives its area in page space; if no bounds come out, nothing
      // is changed.
      if( !FormXObjectGeometry.TryGetBounds( new PdfRectangle( 0, 0, 1, 1 ), GetPlacementMatrix( page ), page.PageSpace, out var bounds ) )
        return false;

      var action = Page.GetContentRemovalAction( bounds, area, partialElementHandling, true );

      if( action == ContentRemovalAction.None )
        return false;

      if( action == ContentRemovalAction.Remove )
      {
        // The image cannot be kept, so the caller is told to drop it whole, and the call reports a
        // change.
        removeImage = true;
        return true;
      }

      // Only a partial overlap reaches this point: the area is subtracted from the current clip
      // within the page's media box.
      var clippingPath = ClippingPath.WithoutArea( page.MediaBox, area, out _ );
      // WithoutArea hands back the same instance when the area changes nothing, so reference
      // equality means there was no modification.
      if( object.ReferenceEquals( clippingPath, ClippingPath ) )
        return false;

      ClippingPath = clippingPath;
      return true;
    }

    /// <summary>Gets the clipping path that will be used to clip the content of the graphics object.</summary>
    /// <returns>The clipping path.</returns>
    ClippingPath IGraphicsObject.ClippingPath => ClippingPath;
    MarkedContentScope IContentItem.MarkedContentScope => MarkedContentScope;
  }
}
