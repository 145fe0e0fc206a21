/*
 * Places a footer on a page, with its bounds sitting BottomMargin above the page's bottom edge and
 * its left and right margins and height taken from HeaderFooter. Margins, height and content come
 * from a shared FooterDefinition until set locally, and each setter checks that the layout still
 * fits the page before storing the value. Footers read from an existing file skip that check and
 * take their layout from the content bounds found there.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Footer : HeaderFooter
  {
    /// <summary>
    /// Null until BottomMargin is set; while null, the getter falls back to the definition's value.
    /// </summary>
    private double? m_bottomMargin;

    internal Footer ( Page page, FooterDefinition source ) : this( page, source, true )
    {
    }

    /// <summary>
    /// CreateLoaded and MergeLoaded pass false, so a loaded footer is kept even if its definition's
    /// layout would not fit.
    /// </summary>
    private Footer( Page page, HeaderFooterDefinition source, bool validateLayout ) : base( page, source )
    {
      if (validateLayout)
        ValidateLayout( page, source as FooterDefinition );
    }

    public override Rectangle Bounds
    {
      get
      {
        this.ValidateLayout();
        // Y is measured down from the page top. On a 792-high page with bottom margin 36 and
        // height 50, the footer starts at 792 - 36 - 50 = 706.
        return new Rectangle( LeftMargin, m_page.Size.Height - BottomMargin - this.Height, m_page.Size.Width - LeftMargin - RightMargin, this.Height );
      }
    }

    public double BottomMargin
    {
      get
      {
        double? bottomMargin = m_bottomMargin;

        return bottomMargin != null ? bottomMargin.GetValueOrDefault() : this.Source.BottomMargin;
      }
      set
      {

        if (double.IsNaN( value ) || double.IsInfinity( value ))
          throw new ArgumentOutOfRangeException( "Footer's BottomMargin must be finite." );
        if (value < 0)
          throw new ArgumentOutOfRangeException( "Footer's BottomMargin must be greater than or equal to 0." );

        // The layout check runs before the unchanged-value test, so assigning the current value
        // can still throw when the layout no longer fits.
        HeaderFooter.ValidateLayout( m_page, LeftMargin, RightMargin, this.Height, value );

        if (m_bottomMargin == value)
          return;

        m_bottomMargin = value;
        m_isDirty = true;
      }
    }

    public FooterDefinition Source
    {
      get
      {
        return (FooterDefinition)this.SourceCore;
      }
    }

    public FooterDefinition DetachSource()
    {
      return (FooterDefinition)this.DetachSourceCore();
    }

    internal static Footer CreateLoaded( Page page, FooterDefinition source )
    {
      return new Footer( page, source, false );
    }

    internal static Footer MergeLoaded( Page page, IList<HeaderFooter> fragments )
    {
      // A merge result that is not a FooterDefinition becomes null, which the base constructor
      // rejects.
      return new Footer( page, FooterDefinition.MergeLoaded( page, fragments ) as FooterDefinition, false );
    }

    internal static void ValidateLayout( Page page, FooterDefinition definition )
    {
      if (definition == null)
        throw new ArgumentNullException( "definition" );

      HeaderFooter.ValidateLayout( page, definition.LeftMargin, definition.RightMargin, definition.Height, definition.BottomMargin );
    }

    internal override void ValidateLayout( Page page, double leftMargin, double rightMargin, double height )
    {
      HeaderFooter.ValidateLayout( page, leftMargin, rightMargin, height, this.BottomMargin );
    }

    /// <summary>
    /// The footer is taken to span from the content's top edge to the page bottom, with a zero
    /// bottom margin. Content with Top 700 on a 792-high page gives height 92 and bounds starting
    /// at 700. Clearing the dirty flag keeps an untouched loaded footer from being rewritten.
    /// </summary>
    internal override bool TrySetLoadedLayout( Rectangle contentBounds, Point placementOrigin )
    {
      if (contentBounds.IsEmpty)
        return false;

      double bottomMargin = m_page.Size.Height - contentBounds.Top;
      if (bottomMargin <= 0 || bottomMargin > m_page.Size.Height)
        return false;

      this.LoadedBounds = contentBounds;
      this.LoadedOrigin = placementOrigin;
      m_bottomMargin = 0.0;
      m_height = bottomMargin;
      m_isDirty = false;
      return true;
    }

    private void ValidateLayout()
    {
      HeaderFooter.ValidateLayout( m_page, LeftMargin, RightMargin, this.Height, this.BottomMargin );
    }
  }
}
