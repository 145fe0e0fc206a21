/*
 * Places a watermark definition on a page within a rectangle, with rotation and opacity, and marks
 * itself dirty when a public setter changes a value or the source is swapped. GetPlacementMatrix
 * reuses a matrix recorded at load time while the source's transformed bounds still match those
 * recorded with it; changing Bounds or RotationAngle discards that matrix. RemoveContent uses the
 * placement to locate the watermark on the page, then either asks for the whole watermark to be
 * dropped or swaps in a trimmed copy of the source. The SetLoaded methods set values without
 * marking anything dirty.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Watermark : IGraphicsObject, IContentItem {
    private Rectangle m_bounds;
    private Double m_rotationAngle;
    private Matrix m_loadedPlacementMatrix;
    private PdfRectangle? m_loadedPlacementBounds;
    /// <summary>
    /// Starts true, so a new watermark counts as unsaved until ClearDirtyFlag is called.
    /// </summary>
    private Boolean m_isDirty = true;
    private Double m_opacity = 1.0;

    internal Watermark( WatermarkDefinition source, Rectangle bounds ) {
      if ( source == null )
        throw new ArgumentNullException( "source" );

      this.Source = source;
      this.Bounds = bounds;
    }

    public Rectangle Bounds {
      get { return m_bounds; }
      set {
        if ( value.IsEmpty )
          throw new ArgumentException( "The bounds cannot be empty.", "value" );

        if ( m_bounds == value )
          return;

        m_bounds = value;
        // Dropping the loaded matrix makes GetPlacementMatrix rebuild it from the new bounds.
        m_loadedPlacementMatrix = null;
        m_isDirty = true;
      }
    }

    public Double Opacity {
      get { return m_opacity; }
      set {
        GraphicsState.ValidateAlpha( value );

        if ( m_opacity == value )
          return;

        m_opacity = value;
        m_isDirty = true;
      }
    }

    public Double RotationAngle {
      get { return m_rotationAngle; }
      set {
        value = MathUtils.NormalizeRotationAngle( value );

        if ( m_rotationAngle == value )
          return;

        m_rotationAngle = value;
        m_loadedPlacementMatrix = null;
        m_isDirty = true;
      }
    }

    public WatermarkDefinition Source {
      get;
      private set;
    }

    public WatermarkDefinition DetachSource() {
      // Swaps a clone in for the current definition and returns it; the flag is set because the
      // source reference changed.
      WatermarkDefinition definition = this.Source.Clone();
      this.Source = definition;
      m_isDirty = true;

      return definition;
    }

    internal Boolean IsDirty() {
      // True if either this object or its definition has changes; ClearDirtyFlag resets only this
      // object's own flag.
      return ( m_isDirty || this.Source.IsDirty() );
    }

    internal void ClearDirtyFlag() {
      m_isDirty = false;
    }

    internal void SetLoadedOpacity( Double opacity ) {
      GraphicsState.ValidateAlpha( opacity );
      m_opacity = opacity;
    }

    internal void SetLoadedRotationAngle( Double rotationAngle ) {
      m_rotationAngle = MathUtils.NormalizeRotationAngle( rotationAngle );
    }

    internal Matrix GetPlacementMatrix( Page page ) {
      if ( page == null )
        throw new ArgumentNullException( "page" );

      PdfRectangle sourceBounds = this.Source.CalculateTransformedBounds( page.Document );
      // The loaded matrix is reused only while the source's transformed bounds equal the ones
      // recorded with it.
      if ( m_loadedPlacementMatrix != null && m_loadedPlacementBounds.HasValue && m_loadedPlacementBounds.Value == sourceBounds )
        return m_loadedPlacementMatrix;

      PdfRectangle userBounds = ( this.Bounds.ToUserSpace( page.UserSpace ) );
      return WatermarkDefinition.CreatePlacementMatrix( sourceBounds, userBounds, this.RotationAngle );
    }

    internal Boolean RemoveContent( Page page, Rectangle area, ContentRemovalOptions options, out Boolean removeWatermark ) {
      if ( page == null )
        throw new ArgumentNullException( "page" );
      if ( options == null )
        throw new ArgumentNullException( "options" );

      removeWatermark = false;
      // An empty or non-positive area, or an empty source, leaves nothing to remove.
      if ( area.IsEmpty || area.Width <= 0.0 || area.Height <= 0.0 || this.Source.IsEmpty )
        return false;

      Matrix placementMatrix = this.GetPlacementMatrix( page );

      Rectangle deviceBounds;
      if ( !FormXObjectGeometry.TryGetBounds(
          this.Source.CalculateTransformedBounds( page.Document ),
          placementMatrix,
          page.PageSpace,
          out deviceBounds ) )
        return false;

      if ( deviceBounds.Intersect( area ).IsEmpty )
        return false;

      // The whole watermark goes only when both text and images are selected and the area covers
      // its full device bounds.
      if ( ( options.ContentTypes & ( PageContentTypes.Text | PageContentTypes.Images ) ) == ( PageContentTypes.Text | PageContentTypes.Images ) &&
          area.Contains( deviceBounds ) ) {
        removeWatermark = true;
        return true;
      }

      Matrix wrapperMatrix = this.Source.GetContentMatrix( page.Document );
      // The content matrix is applied first, then the placement, so the clone's content is matched
      // against the area in page space.
      Matrix matrix = ( wrapperMatrix.Multiply( placementMatrix ) );
      // Trimming happens on a clone, so the current source is kept when nothing is removed.
      WatermarkDefinition source = this.Source.Clone();
      if ( !source.RemoveContent( page, area, matrix, options ) )
        return false;

      if ( source.IsEmpty ) {
        removeWatermark = true;
        return true;
      }

      // The old XObject is saved before the swap so it can be taken off the page afterwards.
      XObject sourceXObject = this.Source.XObject;
      this.Source = source;
      m_isDirty = true;

      if ( sourceXObject != null )
        page.RemoveXObject( sourceXObject );

      return true;
    }

    internal void SetLoadedPlacementMatrix( Matrix matrix, Page page ) {
      if ( page == null )
        throw new ArgumentNullException( "page" );

      m_loadedPlacementMatrix = ( matrix ?? throw new ArgumentNullException( "matrix" ) );
      // Records the bounds this matrix belongs to, for the comparison in GetPlacementMatrix.
      m_loadedPlacementBounds = this.Source.CalculateTransformedBounds( page.Document );
    }

    ClippingPath IGraphicsObject.ClippingPath {
      get { return ClippingPath.Empty; }
    }

    MarkedContentScope IContentItem.MarkedContentScope {
      get { return null; }
    }
  }
}
