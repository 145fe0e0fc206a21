/*
 * Places a header on a page, with its bounds starting TopMargin below the page's top edge and its
 * left and right margins and height taken from HeaderFooter. Values fall back to a shared
 * HeaderDefinition until set locally, and setters check that the layout fits the page. Headers
 * loaded from a file take their layout from the content found there, without that check.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Header : HeaderFooter
  {
    /// <summary>
    /// Null means the TopMargin getter uses the definition's value.
    /// </summary>
    private double? m_topMargin;

    internal Header ( Page page, HeaderDefinition source ) : this( page, source, true )
    {
    }

    /// <summary>
    /// Validation is skipped only on the CreateLoaded and MergeLoaded paths.
    /// </summary>
    private Header( Page page, HeaderFooterDefinition source, bool validateLayout ) : base( page, source )
    {
      if (validateLayout)
        ValidateLayout( page, source as HeaderDefinition );
    }

    public override Rectangle Bounds
    {
      get
      {
        this.ValidateLayout();
        return new Rectangle( LeftMargin, this.TopMargin, m_page.Size.Width - LeftMargin - RightMargin, this.Height );
      }
    }

    public HeaderDefinition Source
    {
      get
      {
        return (HeaderDefinition)this.SourceCore;
      }
    }

    public double TopMargin
    {
      get
      {
        double? topMargin = m_topMargin;

        return topMargin != null ? topMargin.GetValueOrDefault() : this.Source.TopMargin;
      }
      set
      {

        if (double.IsNaN( value ) || double.IsInfinity( value ))
          throw new ArgumentOutOfRangeException( "Header's TopMargin must be finite." );
        if (value < 0)
          throw new ArgumentOutOfRangeException( "Header's TopMargin must be greater than or equal to 0." );

        // As with the footer, the fit check comes before the unchanged-value test, so reassigning
        // the current value can throw.
        HeaderFooter.ValidateLayout( m_page, LeftMargin, RightMargin, this.Height, value );

        if (m_topMargin == value)
          return;

        m_topMargin = value;
        m_isDirty = true;
      }
    }

    public HeaderDefinition DetachSource()
    {
      return (HeaderDefinition)this.DetachSourceCore();
    }

    internal static Header CreateLoaded( Page page, HeaderDefinition source )
    {
      return new Header( page, source, false );
    }

    internal static Header MergeLoaded( Page page, IList<HeaderFooter> fragments )
    {
      // A merged definition that is not a HeaderDefinition becomes null, and the base constructor
      // throws.
      return new Header( page, HeaderDefinition.MergeLoaded( page, fragments ) as HeaderDefinition, false );
    }

    internal static void ValidateLayout( Page page, HeaderDefinition definition )
    {
      if (definition == null)
        throw new ArgumentNullException( "definition" );

      HeaderFooter.ValidateLayout( page, definition.LeftMargin, definition.RightMargin, definition.Height, definition.TopMargin );
    }

    internal override void ValidateLayout( Page page, double leftMargin, double rightMargin, double height )
    {
      HeaderFooter.ValidateLayout( page, leftMargin, rightMargin, height, this.TopMargin );
    }

    /// <summary>
    /// The header is taken to run from the page top down to the content's bottom edge, with a zero
    /// top margin, so content with Bottom 60 gives height 60. HeaderDefinition.GetLoadedHeight uses
    /// the same rule. A zero or negative bottom, or one past the page height, rejects the layout.
    /// </summary>
    internal override bool TrySetLoadedLayout( Rectangle contentBounds, Point placementOrigin )
    {
      if (contentBounds.IsEmpty)
        return false;

      double height = contentBounds.Bottom;
      if (height <= 0 || height > m_page.Size.Height)
        return false;

      this.LoadedBounds = contentBounds;
      this.LoadedOrigin = placementOrigin;
      m_topMargin = 0.0;
      m_height = height;
      m_isDirty = false;
      return true;
    }

    private void ValidateLayout()
    {
      HeaderFooter.ValidateLayout( m_page, LeftMargin, RightMargin, this.Height, this.TopMargin );
    }
  }
}
