/*
 * Base for one piece of content inside a header or footer definition, holding its horizontal and
 * vertical alignment, offset and clipping path. Every change to these marks the owning definition
 * dirty, which is how edits reach HeaderFooter.IsDirty and get written on the next save.
 * Subclasses supply cloning into another definition, writing, and measuring bounds.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public abstract class HeaderFooterContent : IEquatable<HeaderFooterContent>
  {
    /// <summary>
    /// Fixed at construction, so a content item stays with one definition; CloneInto takes the
    /// target owner when content must go into another.
    /// </summary>
    private readonly HeaderFooterDefinition m_owner;
    private HorizontalAlignment m_horizontalAlignment;
    private VerticalAlignment m_verticalAlignment;
    private Point m_offset;

    internal abstract HeaderFooterContent CloneInto( HeaderFooterDefinition owner );
    internal abstract PdfRectangle AppendTo( HeaderFooterWriteContext context );
    internal abstract PdfRectangle GetBoundsAtOffsetZero ( PdfDocument document );

    internal ClippingPath ClippingPath
    {
      get;
      private set;
    } = Xceed.PdfLibrary.NET.ClippingPath.Empty;

    internal HeaderFooterContent ( HeaderFooterDefinition owner )
    {
      m_owner = owner ?? throw new ArgumentNullException( "owner" );
    }

    public HorizontalAlignment HorizontalAlignment
    {
      get
      {
        return m_horizontalAlignment;
      }
      set
      {
        if (m_horizontalAlignment == value)
          return;

        m_horizontalAlignment = value;
        m_owner.SetIsDirty( true );
      }
    }

    public Point Offset
    {
      get
      {
        return m_offset;
      }
      set
      {
        // The point is validated before it is compared or stored.
        Point.ValidatePoint( value, "value" );
        if (m_offset == value)
          return;

        m_offset = value;
        m_owner.SetIsDirty( true );
      }
    }

    public VerticalAlignment VerticalAlignment
    {
      get
      {
        return m_verticalAlignment;
      }
      set
      {
        if (m_verticalAlignment == value)
          return;

        m_verticalAlignment = value;
        m_owner.SetIsDirty( true );
      }
    }

    internal HeaderFooterDefinition Owner
    {
      get
      {
        return m_owner;
      }
    }

    /// <summary>
    /// object.Equals treats two nulls as equal and a single null as unequal, and otherwise calls
    /// the virtual Equals.
    /// </summary>
    public static bool operator == ( HeaderFooterContent content1, HeaderFooterContent content2 )
    {
      return object.Equals( content1, content2 );
    }

    public static bool operator != ( HeaderFooterContent content1, HeaderFooterContent content2 )
    {
      return !object.Equals( content1, content2 );
    }

    public override bool Equals ( object obj )
    {
      return this.Equals( obj as HeaderFooterContent );
    }

    /// <summary>
    /// Subclasses override this to add their own fields, and the runtime type check keeps different
    /// kinds of content from comparing equal. The clipping path must be the same instance, not just
    /// an equal path.
    /// </summary>
    public virtual bool Equals ( HeaderFooterContent other )
    {
      if (other == null)
        return false;

      return (this.GetType() == other.GetType())
          && this.HorizontalAlignment == other.HorizontalAlignment
          && this.Offset == other.Offset
          && this.VerticalAlignment == other.VerticalAlignment
          && object.ReferenceEquals( this.ClippingPath, other.ClippingPath );
    }

    public override int GetHashCode ()
    {
      // Combines the fields this Equals compares, so contents it finds equal get the same hash.
      int hash = (17 * 31) + this.HorizontalAlignment.GetHashCode();
      hash = (hash * 31) + this.Offset.GetHashCode();
      hash = (hash * 31) + this.VerticalAlignment.GetHashCode();
      return (hash * 31) + this.ClippingPath.GetHashCode();
    }

    /// <summary>
    /// Offset and alignments go through their setters, which mark the target's owner dirty when the
    /// values differ. The clipping path instance is shared, which keeps reference equality between
    /// the original and the copy.
    /// </summary>
    internal void CloneBaseProperties( HeaderFooterContent content)
    {
      if (content == null)
        throw new ArgumentNullException( "content" );

      content.Offset = this.Offset;
      content.HorizontalAlignment = this.HorizontalAlignment;
      content.VerticalAlignment = this.VerticalAlignment;
      content.ClippingPath = this.ClippingPath;
    }

    /// <summary>
    /// Null becomes the empty path, and the owner is marked dirty even when the same path is set
    /// again.
    /// </summary>
    internal void SetClippingPath( ClippingPath clippingPath )
    {
      this.ClippingPath = clippingPath ?? Xceed.PdfLibrary.NET.ClippingPath.Empty;
      this.Owner.SetIsDirty( true );
    }
  }
}
