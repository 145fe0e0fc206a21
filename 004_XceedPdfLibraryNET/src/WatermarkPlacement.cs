/*
 * Describes where a watermark sits on a page: one of nine preset anchors, explicit bounds, or a
 * top-left point. It is an immutable value that pairs a private kind with a rectangle, which only
 * means something for the Bounds and At kinds; presets carry Rectangle.Empty. Resolve turns it
 * into page-space bounds from the page size and the definition's content size, with the origin at
 * the page's top-left corner. Equality compares the kind and the rectangle.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
  public readonly struct WatermarkPlacement : IEquatable<WatermarkPlacement>
  {
    private enum PlacementKind
    {
      Center,
      Left,
      Right,
      Top,
      Bottom,
      TopLeft,
      TopRight,
      BottomLeft,
      BottomRight,
      Bounds,
      At
    }

    private readonly PlacementKind m_kind;
    /// <summary>
    /// For At this holds the point with an empty size; for presets it is Rectangle.Empty.
    /// </summary>
    private readonly Rectangle m_bounds;

    private WatermarkPlacement( PlacementKind kind, Rectangle bounds )
    {
      m_kind = kind;
      m_bounds = bounds;
    }

    public static WatermarkPlacement Bottom => new WatermarkPlacement( PlacementKind.Bottom, Rectangle.Empty );
    public static WatermarkPlacement BottomLeft => new WatermarkPlacement( PlacementKind.BottomLeft, Rectangle.Empty );
    public static WatermarkPlacement BottomRight => new WatermarkPlacement( PlacementKind.BottomRight, Rectangle.Empty );
    public static WatermarkPlacement Center => new WatermarkPlacement( PlacementKind.Center, Rectangle.Empty );
    public static WatermarkPlacement Left => new WatermarkPlacement( PlacementKind.Left, Rectangle.Empty );
    public static WatermarkPlacement Right => new WatermarkPlacement( PlacementKind.Right, Rectangle.Empty );
    public static WatermarkPlacement Top => new WatermarkPlacement( PlacementKind.Top, Rectangle.Empty );
    public static WatermarkPlacement TopLeft => new WatermarkPlacement( PlacementKind.TopLeft, Rectangle.Empty );
    public static WatermarkPlacement TopRight => new WatermarkPlacement( PlacementKind.TopRight, Rectangle.Empty );

    public static WatermarkPlacement Bounds( Rectangle bounds )
    {
      return new WatermarkPlacement( PlacementKind.Bounds, bounds );
    }

    public static WatermarkPlacement At( Point location )
    {
      // The size is left empty here; Resolve replaces it with the content size.
      return new WatermarkPlacement( PlacementKind.At, new Rectangle( location, Size.Empty ) );
    }

    public static bool operator ==( WatermarkPlacement placement1, WatermarkPlacement placement2 )
    {
      // object.Equals boxes both values and ends up in Equals(WatermarkPlacement), so it compares
      // kind and rectangle.
      return object.Equals( placement1, placement2 );
    }

    public static bool operator !=( WatermarkPlacement placement1, WatermarkPlacement placement2 )
    {
      return !object.Equals( placement1, placement2 );
    }

    public bool Equals( WatermarkPlacement other )
    {
      return m_kind == other.m_kind && m_bounds == other.m_bounds;
    }

    public override bool Equals( object obj )
    {
      if( obj is WatermarkPlacement )
      {
        var other = (WatermarkPlacement)obj;
        return this.Equals( other );
      }

      return false;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        const int HashingBase = 17;
        const int HashingMultiplier = 31;
        int hash = HashingBase;
        hash = (hash * HashingMultiplier) + this.m_kind.GetHashCode();
        hash = (hash * HashingMultiplier) + this.m_bounds.GetHashCode();
        return hash;
      }
    }

    internal Rectangle Resolve( Page page, WatermarkDefinition watermarkDefinition )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      if( watermarkDefinition == null )
        throw new ArgumentNullException( "watermarkDefinition" );

      // Explicit bounds are returned as given, without measuring the content, so their size can
      // differ from the content's.
      if( m_kind == PlacementKind.Bounds )
        return m_bounds;

      // Content size is measured per document; in this frame y = 0 is the top edge, since TopLeft
      // resolves to the origin and Bottom to Height minus the content height.
      var size = watermarkDefinition.GetContentSize( page.Document );

      switch( m_kind )
      {
        case PlacementKind.Center:
          // Example: a 612x792 page with 200x100 content gives a rectangle at (206, 346).
          return new Rectangle( new Point( ( page.PageSettings.Width - size.Width ) / 2, ( page.PageSettings.Height - size.Height ) / 2 ), new Size( size.Width, size.Height ) );

        case PlacementKind.Left:
          return new Rectangle( new Point( 0, ( page.PageSettings.Height - size.Height ) / 2 ), size );

        case PlacementKind.Right:
          // Content wider than the page gives a negative x, because offsets are not clamped.
          return new Rectangle( new Point( page.PageSettings.Width - size.Width, ( page.PageSettings.Height - size.Height ) / 2 ), size );

        case PlacementKind.Top:
          return new Rectangle( new Point( ( page.PageSettings.Width - size.Width ) / 2, 0 ), size );

        case PlacementKind.Bottom:
          return new Rectangle( new Point( ( page.PageSettings.Width - size.Width ) / 2, page.PageSettings.Height - size.Height ), size );

        case PlacementKind.TopLeft:
          return new Rectangle( Point.Origin, size );

        case PlacementKind.TopRight:
          return new Rectangle( new Point( page.PageSettings.Width - size.Width, 0 ), size );

        case PlacementKind.BottomLeft:
          return new Rectangle( new Point( 0, page.PageSettings.Height - size.Height ), size );

        case PlacementKind.BottomRight:
          return new Rectangle( new Point( page.PageSettings.Width - size.Width, page.PageSettings.Height - size.Height ), size );

        case PlacementKind.Bounds:
          return m_bounds;

        case PlacementKind.At:
          // Keeps the stored point as the top-left corner and takes the size from the content.
          return new Rectangle( m_bounds.TopLeft, watermarkDefinition.GetContentSize( page.Document ) );

        default:
          throw new InvalidOperationException( "Unsupported watermark placement." );
      }
    }

    /// <summary>
    /// The nine anchor presets in enum order, leaving out Bounds and At.
    /// </summary>
    internal static IEnumerable<WatermarkPlacement> Presets
    {
      get
      {
        yield return Center;
        yield return Left;
        yield return Right;
        yield return Top;
        yield return Bottom;
        yield return TopLeft;
        yield return TopRight;
        yield return BottomLeft;
        yield return BottomRight;
      }
    }
  }
}
