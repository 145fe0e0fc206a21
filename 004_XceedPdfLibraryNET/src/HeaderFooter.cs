/*
 * Base for a header or footer placed on one page, combining page-specific margin and height
 * overrides with a shared definition and writing that definition's content as an XObject on save.
 * Each margin and height setter rejects non-finite or negative values, asks the subclass to check
 * the whole layout against the page, and marks the object dirty only when the value changes. Write
 * skips clean objects, takes the object off the page when its definition is empty, and otherwise
 * swaps in a newly written XObject. RemoveContent edits a clone of the definition and adopts it
 * only when something was removed.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public abstract class HeaderFooter : IGraphicsObject, IContentItem
  {
    internal readonly Page m_page;
    /// <summary>
    /// For each of these three fields, null means the value comes from SourceCore.
    /// </summary>
    internal double? m_height;
    private double? m_leftMargin;
    private double? m_rightMargin;

    public abstract Rectangle Bounds { get; }
    internal abstract void ValidateLayout( Page page, double leftMargin, double rightMargin, double height );
    internal abstract bool TrySetLoadedLayout ( Rectangle contentBounds, Point placementOrigin );

    /// <summary>
    /// Starts true so a newly created header or footer is written on the first save; the loading
    /// paths clear it.
    /// </summary>
    internal bool m_isDirty = true;

    internal ClippingPath ClippingPath
    {
      get;
      private set;
    } = Xceed.PdfLibrary.NET.ClippingPath.Empty;

    internal HeaderFooter ( Page page, HeaderFooterDefinition source )
    {
      m_page = page ?? throw new ArgumentNullException( "page" );
      this.SourceCore = source ?? throw new ArgumentNullException( "source" );
    }

    public double Height
    {
      get
      {
        double? height = m_height;
        return height != null ? height.GetValueOrDefault() : this.SourceCore.Height;
      }
      set
      {
        if (double.IsNaN(value) || double.IsInfinity(value))
          throw new ArgumentOutOfRangeException("HeaderFooter's Height must be finite.");
        if (value < 0)
          throw new ArgumentOutOfRangeException("HeaderFooter's Height must be greater than or equal to 0.");

        // The subclass override adds its top or bottom margin to the check. On a 792-high page, a
        // footer with bottom margin 36 rejects a height of 760, since 760 + 36 > 792.
        this.ValidateLayout( this.m_page, this.LeftMargin, this.RightMargin, value );

        if (m_height == value)
          return;

        m_height = value;
        m_isDirty = true;
      }
    }

    public double LeftMargin
    {
      get
      {
        double? leftMargin = m_leftMargin;
        return leftMargin != null ? leftMargin.GetValueOrDefault() : this.SourceCore.LeftMargin;
      }
      set
      {
        if (double.IsNaN( value ) || double.IsInfinity( value ))
          throw new ArgumentOutOfRangeException( "HeaderFooter's LeftMargin must be finite.");
        if (value < 0)
          throw new ArgumentOutOfRangeException( "HeaderFooter's LeftMargin must be greater than or equal to 0.");

        // Left plus right must stay below the page width. On a 612-wide page, left 300 with right
        // 312 throws because 612 is not less than 612.
        this.ValidateLayout( this.m_page, value, this.RightMargin, this.Height );

        if (m_leftMargin == value)
          return;

        m_leftMargin = value;
        m_isDirty = true;
      }
    }

    public double RightMargin
    {
      get
      {
        double? rightMargin = m_rightMargin;
        return rightMargin != null ? rightMargin.GetValueOrDefault() : this.SourceCore.RightMargin;
      }
      set
      {
        if (double.IsNaN( value ) || double.IsInfinity( value ))
          throw new ArgumentOutOfRangeException( "HeaderFooter's RightMargin must be finite.");
        if (value < 0)
          throw new ArgumentOutOfRangeException( "HeaderFooter's RightMargin must be greater than or equal to 0.");

        this.ValidateLayout( this.m_page, LeftMargin, value, Height );

        if (m_rightMargin == value)
          return;

        m_rightMargin = value;
        m_isDirty = true;
      }
    }

    internal HeaderFooterDefinition SourceCore
    {
      get;
      private set;
    }

    internal XObject XObject
    {
      get;
      private set;
    }

    internal Rectangle LoadedBounds
    {
      get;
      set;
    }

    internal Point LoadedOrigin
    {
      get;
      set;
    }

    /// <summary>
    /// Replaces the shared definition with a private clone, so later edits to it affect only this
    /// header or footer, and marks the object dirty so the change is written.
    /// </summary>
    protected HeaderFooterDefinition DetachSourceCore()
    {
      HeaderFooterDefinition clone = this.SourceCore.Clone();
      this.SourceCore = clone;
      m_isDirty = true;
      return clone;
    }

    internal void RebindLoadedSource( HeaderFooterDefinition source )
    {
      if (source == null)
        throw new ArgumentNullException( "source" );

      this.SourceCore = source;
    }

    /// <summary>
    /// The object is dirty when either its own settings or its definition have changed;
    /// ClearDirtyFlag clears only the former.
    /// </summary>
    internal bool IsDirty()
    {
      return m_isDirty || this.SourceCore.IsDirty();
    }

    internal void ClearDirtyFlag()
    {
      m_isDirty = false;
    }

    internal void SetLoadedXObject ( XObject xObject )
    {
      this.SetXObject( xObject );
      m_isDirty = false;
    }

    /// <summary>
    /// Returns the written objects; an unchanged object yields an empty list unless the save
    /// options request a full rewrite.
    /// </summary>
    internal IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      if (saveOptions == null)
        throw new ArgumentNullException( "saveOptions" );

      List<ObjectToken> objectTokens = new List<ObjectToken>();
      if (!this.IsDirty() && !saveOptions.FullRewrite())
        return objectTokens;

      // An empty definition takes the header or footer off the page instead of writing an empty
      // XObject.
      if (this.SourceCore.IsEmpty)
      {
        m_page.RemoveHeaderFooter( this );
        return objectTokens;
      }

      XObject oldXObject = this.XObject;
      XObject newXObject;
      // Bounds validates the layout, so this call can throw if the margins and height no longer
      // fit the page.
      objectTokens.AddRange( this.SourceCore.WriteXObject( stream, m_page, this.Bounds.Size, saveOptions, out newXObject ) );

      // The previous XObject is dropped from the page only when writing produced a different
      // object.
      if (oldXObject != null && !object.ReferenceEquals( oldXObject, newXObject ))
        m_page.RemoveXObject( oldXObject );

      this.SetXObject( newXObject );
      m_page.AddXObject();
      m_page.AddNewContentItemIfMissing( this );

      return objectTokens;
    }

    /// <summary>
    /// Returns true when content was removed or when the whole header or footer should go; the
    /// latter is reported to the caller through removeHeaderFooter.
    /// </summary>
    internal bool RemoveContent( Rectangle area, ContentRemovalOptions options, out bool removeHeaderFooter )
    {
      if (options == null)
        throw new ArgumentNullException( "options" );

      removeHeaderFooter = false;
      if (area.IsEmpty || area.Width <= 0 || area.Height <= 0 || this.SourceCore.IsEmpty)
        return false;

      Rectangle headerFooterBounds = this.Bounds;
      Rectangle intersection = headerFooterBounds.Intersect( area );
      if (intersection.IsEmpty)
        return false;

      PageContentTypes allContentTypes = PageContentTypes.Text | PageContentTypes.Images | PageContentTypes.Paths;
      // When the options cover text, images and paths and the area encloses the whole header or
      // footer, it is removed outright without editing the definition.
      if ((options.ContentTypes & allContentTypes) == allContentTypes
        && area.Contains( headerFooterBounds ))
      {
        removeHeaderFooter = true;
        return true;
      }

      // The area and the media box are shifted into coordinates relative to the header or footer's
      // top-left corner. Bounds at (36, 700) and an area at (100, 720) give an area portion at
      // (64, 20) of the same size.
      Rectangle areaPortion = new Rectangle( area.Left - headerFooterBounds.Left,
                                             area.Top - headerFooterBounds.Top,
                                             area.Width,
                                             area.Height );

      Rectangle mediaBox = m_page.MediaBox;
      Rectangle pageBounds = new Rectangle( mediaBox.Left - headerFooterBounds.Left,
                                            mediaBox.Top - headerFooterBounds.Top,
                                            mediaBox.Width,
                                            mediaBox.Height );

      // Working on a clone leaves the current definition, which may be shared, untouched when
      // nothing is removed.
      HeaderFooterDefinition modifiedDefinition = this.SourceCore.Clone();
      if (!modifiedDefinition.RemoveContent( m_page, headerFooterBounds.Size, areaPortion, pageBounds, options ))
        return false;

      if (modifiedDefinition.IsEmpty)
      {
        removeHeaderFooter = true;
        return true;
      }

      // Adopting the clone detaches this object from its previous definition.
      this.SourceCore = modifiedDefinition;
      m_isDirty = true;
      return true;
    }

    internal void SetLoadedClippingPath( ClippingPath clippingPath )
    {
      this.ClippingPath = clippingPath ?? Xceed.PdfLibrary.NET.ClippingPath.Empty;
    }

    /// <summary>
    /// The margins must leave a width greater than zero, while the height plus the top or bottom
    /// margin may equal the page height exactly.
    /// </summary>
    internal static void ValidateLayout( Page page, double leftMargin, double rightMargin, double height, double topBottomMargin )
    {
      if (page == null)
        throw new ArgumentNullException( "page" );

      if (leftMargin + rightMargin >= page.Size.Width)
        throw new ArgumentOutOfRangeException( "HeaderFooter's LeftMargin and RightMargin must leave a positive footer width." );

      if (height + topBottomMargin > page.Size.Height)
        throw new ArgumentOutOfRangeException( "HeaderFooter's Height and TopBottomMargin cannot exceed the page's height." );
    }

    private void SetXObject(XObject xObject)
    {
      this.XObject = xObject ?? throw new ArgumentNullException("xObject");
    }

    ClippingPath IGraphicsObject.ClippingPath
    {
      get
      {
        return this.ClippingPath;
      }
    }

    /// <summary>
    /// Headers and footers report no marked-content scope.
    /// </summary>
    MarkedContentScope IContentItem.MarkedContentScope
    {
      get
      {
        return null;
      }
    }
  }
}
