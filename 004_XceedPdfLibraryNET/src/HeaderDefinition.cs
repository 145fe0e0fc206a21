/*
 * Holds the settings a header is built from, adding a top margin to what HeaderFooterDefinition
 * provides. It supplies the header-specific parts of cloning, merging loaded fragments and
 * checking equivalence.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public sealed class HeaderDefinition : HeaderFooterDefinition
  {
    /// <summary>
    /// Starts at 0; the setter accepts only finite, non-negative values, and a change marks the
    /// definition dirty.
    /// </summary>
    private double m_topMargin;

    public HeaderDefinition()
    {
    }

    public double TopMargin
    {
      get
      {
        return m_topMargin;
      }
      set
      {
        if (Double.IsNaN( value ) || Double.IsInfinity( value ))
          throw new ArgumentOutOfRangeException( "HeaderDefinition's TopMargin must be finite." );
        if (value < 0)
          throw new ArgumentOutOfRangeException( "HeaderDefinition's TopMargin must be greater than or equal to 0." );

        if (m_topMargin == value)
          return;

        m_topMargin = value;
        m_isDirty = true;
      }
    }

    internal override NameToken ArtifactSubtype
    {
      get
      {
        return NameToken.Header;
      }
    }

    internal override HeaderFooterDefinition Clone()
    {
      HeaderDefinition clone = new HeaderDefinition {
        TopMargin = this.TopMargin
      };

      CloneBaseProperties( clone );

      return clone;
    }

    /// <summary>
    /// The height of a loaded header is the content's bottom edge, matching
    /// Header.TrySetLoadedLayout.
    /// </summary>
    internal override double GetLoadedHeight( Page page, Rectangle bounds )
    {
      return bounds.Bottom;
    }

    internal static HeaderFooterDefinition MergeLoaded( Page page, IList<HeaderFooter> fragments )
    {
      return HeaderFooterDefinition.MergeLoaded( page, fragments, new HeaderDefinition() );
    }

    /// <summary>
    /// Two definitions are equivalent when the base settings match and the top margins are exactly
    /// equal; a null or non-header definition is never equivalent.
    /// </summary>
    internal override bool IsEquivalentTo( HeaderFooterDefinition other )
    {
      if (object.ReferenceEquals( this, other ))
        return true;

      HeaderDefinition otherDefinition = other as HeaderDefinition;
      if (otherDefinition == null)
        return false;

      return base.IsEquivalentTo( otherDefinition ) && this.TopMargin == otherDefinition.TopMargin;
    }
  }
}
