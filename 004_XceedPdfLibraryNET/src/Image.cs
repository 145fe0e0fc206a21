/*
 * A public image placed on a page. It refers to an ImageDefinition source and keeps its own
 * bounds, placement transform, clipping path, opacity, rotation and alternate text, setting a
 * dirty flag when any of these change. Setting Bounds rebuilds PageTransform from the new size and
 * position while keeping the existing rotation and trailing transform. GetPlacementMatrix maps
 * that transform into the page's user space and adds any missing rotation about the image centre.
 * Export writes the source's PDF image object through ImageExporter, and RemoveContent cuts an
 * area away, dropping the image or narrowing its clip.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  public sealed class Image : IGraphicsObject, IContentItem
  {
    private Rectangle m_bounds;
    private double m_rotationAngle;
		private double m_opacity = 1;
		private string m_alternateDescription;
		/// <summary>
		/// Tracks this image's own edits; IsDirty also reports changes to the source definition.
		/// </summary>
		private bool m_isDirty;

    internal Image( ImageDefinition source, Rectangle bounds, Matrix pageTransform, MarkedContentScope markedContentScope, ClippingPath clippingPath = null, double opacity = 1, double rotationAngle = 0, string alternateDescription = null )
    {
      Source = source ?? throw new ArgumentNullException( "source" );

      m_bounds = bounds;

      PageTransform = pageTransform ?? throw new ArgumentNullException( "pageTransform" );
      MarkedContentScope = markedContentScope;
      ClippingPath = clippingPath ?? ClippingPath.Empty;

      // NormalizeAlpha returns null for the default 1, and GetValueOrDefault then restores 1;
      // other values are kept after ClampAlpha.
      m_opacity = NormalizeAlpha( opacity, 1 ).GetValueOrDefault( 1 );
      m_rotationAngle = MathUtils.NormalizeRotationAngle( rotationAngle );
      m_alternateDescription = alternateDescription;
    }

    public string AlternateDescription
    {
      get
      {
        return m_alternateDescription;
      }
      set
      {
        // Assigning the same text again leaves the dirty flag untouched.
        if( m_alternateDescription == value )
          return;

        m_alternateDescription = value;
        SetIsDirty( true );
      }
    }

    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
      set
      {
        if( value.IsEmpty )
          throw new ArgumentException( "The bounds cannot be empty.", "value" );

        if( value.Width <= 0 )
          throw new ArgumentOutOfRangeException( "value", "The width must be greater than zero." );

        if( value.Height <= 0 )
          throw new ArgumentOutOfRangeException( "value", "The height must be greater than zero." );

        if( m_bounds == value )
          return;

        m_bounds = value;
        // Decompose splits the transform. Only the signs of the leading scale, the rotation and
        // the trailing part survive, and the old size and translation are replaced by the new
        // bounds.
        PageTransform.Decompose( out Matrix pre, out Matrix rotate, out _, out Matrix post );

        // Keeping the sign preserves a mirror flip. For example, a leading ScaleX of -2 and a
        // bounds width of 100 give a scale of -100.
        var scaleX = ( pre.ScaleX < 0 ) ? -1 : 1;
        var scaleY = ( pre.ScaleY < 0 ) ? -1 : 1;

        var width = ( scaleX * m_bounds.Width );
        var height = ( scaleY * m_bounds.Height );

        // Scaling, rotating, moving to the bottom-left corner and then applying post, in that
        // order, maps the unit square onto the new bounds.
        PageTransform = Matrix.Combine
        (
          Matrix.Identity.SetScale( width, height ),
          rotate,
          Matrix.Identity.SetTranslate( m_bounds.BottomLeft.X, m_bounds.BottomLeft.Y ),
          post
        );

        SetIsDirty( true );
      }
    }

    public double Opacity
    {
      get
      {
        return m_opacity;
      }
      set
      {
				// Unlike the constructor, which clamps, the setter passes the value to
				// GraphicsState.ValidateAlpha before comparing and storing it.
				GraphicsState.ValidateAlpha( value );

				if( m_opacity == value )
					return;

				m_opacity = value;
        SetIsDirty( true );
      }
    }

    public double RotationAngle
    {
      get
      {
        return m_rotationAngle;
      }
      set
      {
        // The value is normalised before the comparison, so two angles that normalise alike count
        // as no change.
        value = MathUtils.NormalizeRotationAngle( value );

        if( m_rotationAngle == value )
          return;

        m_rotationAngle = value;
        SetIsDirty( true );
      }
    }

    public ImageDefinition Source
    {
      get;
    }

    internal MarkedContentScope MarkedContentScope
    {
      get;
    }

    internal Matrix PageTransform
    {
      get;
      private set;
    }

    internal ClippingPath ClippingPath
    {
      get;
      set;
    }

    /// <summary>
    /// Returns the path actually written. An extension is added only when the path has none, and an
    /// existing extension is kept and passed on to GetExportExtension.
    /// </summary>
    public string Export( string path )
    {
      if( string.IsNullOrEmpty( path ) )
        throw new ArgumentNullException( "path" );

      GetExportData( out XObject xObject, out ImageObjectDictionary imageDictionary );

      var currentExtension = System.IO.Path.GetExtension( path );
      var expectedExtension = ImageExporter.GetExportExtension( xObject, imageDictionary, currentExtension );

      if( string.IsNullOrEmpty( currentExtension ) )
        path = System.IO.Path.ChangeExtension( path, expectedExtension );

      // File.Create overwrites any existing file at that path.
      using( FileStream file = File.Create( path ) )
        ImageExporter.WriteValidatedExport( file, xObject, imageDictionary, expectedExtension );

      return path;
    }

    public void Export( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( !stream.CanWrite )
        throw new ArgumentException( "The stream is not writable.", "stream" );

      GetExportData( out XObject xObject, out ImageObjectDictionary imageDictionary );
      var expectedExtension = ImageExporter.GetExportExtension( xObject, imageDictionary, null );
      ImageExporter.WriteValidatedExport( stream, xObject, imageDictionary, expectedExtension );
    }

    /// <summary>
    /// A null input yields null. Otherwise the clamped value is returned unless it equals the
    /// default, which also yields null to mean not set. For example, with a default of 1, an input
    /// of 0.5 gives 0.5 and an input of 1 gives null.
    /// </summary>
    internal static double? NormalizeAlpha( double? value, double defaultValue )
    {
      if( value == null )
        return null;

      var newValue = ExternalGraphicsState.ClampAlpha( value.Value );
      return ( newValue != defaultValue ) ? ( double? )newValue : null;
    }

    /// <summary>
    /// The image counts as changed if its own flag is set or its shared source reports a change.
    /// </summary>
    internal bool IsDirty()
    {
      return ( m_isDirty || Source.IsDirty() );
    }

    internal void SetIsDirty( bool isDirty )
    {
      m_isDirty = isDirty;
		}

		internal bool RemoveContent( Rectangle area, Page page, PartialElementHandling partialElementHandling, out bool removeImage )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      removeImage = false;

      if( area.IsEmpty || ( area.Width <= 0 ) || ( area.Height <= 0 ) )
        return false;

      // The unit square is mapped through the placement matrix, including any extra rotation, to
      // find the image's area in page space.
      if( !FormXObjectGeometry.TryGetBounds( new PdfRectangle( 0, 0, 1, 1 ), GetPlacementMatrix( page ), page.PageSpace, out var bounds ) )
        return false;

      var action = Page.GetContentRemovalAction( bounds, area, partialElementHandling, true );
      if( action == ContentRemovalAction.None )
        return false;

      if( action == ContentRemovalAction.Remove )
      {
        removeImage = true;
        return true;
      }

      var clippingPath = ClippingPath.WithoutArea( page.MediaBox, area, out _ );
      if( ReferenceEquals( clippingPath, ClippingPath ) )
        return false;

      ClippingPath = clippingPath;
      // Unlike the inline-image version, a narrowed clip also marks the image as changed.
      SetIsDirty(true);
      return true;
    }

    internal Matrix GetPlacementMatrix( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      var matrix = PageTransform.ToUserSpace( page.UserSpace );
      // The required turn is the source angle plus this image's angle, minus what the matrix
      // already holds. For example, a source angle of 0 and RotationAngle 90 on a matrix already
      // turned 90 gives 0, so the matrix is returned unchanged.
      double existingAngle = MathUtils.GetRotationAngle( matrix );
      double angle = MathUtils.NormalizeRotationAngle( Source.RotationAngle + RotationAngle - existingAngle );

      if( MathUtils.AreClose( angle, 0 ) || MathUtils.AreClose( angle, 360 ) )
        return matrix;

      // The centre of the unit square is mapped to user space; translating it to the origin,
      // rotating and translating back turns the image in place.
      var center = matrix.Multiply( new Point( 0.5, 0.5 ) );

      return matrix.Multiply( Matrix.Translate( -center.X, -center.Y ) )
                   .Multiply( Matrix.Rotate( angle ) )
                   .Multiply( Matrix.Translate( center.X, center.Y ) );
    }

    /// <summary>
    /// Only images backed by a PDF XObject can be exported, and that object's stream dictionary
    /// must read as an image dictionary.
    /// </summary>
    private void GetExportData( out XObject xObject, out ImageObjectDictionary imageDictionary )
    {
      xObject = Source?.XObject;
      if( xObject == null )
        throw new InvalidOperationException( "Only images loaded from a PDF can be exported." );

      if( !ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out imageDictionary ) )
        throw new NotSupportedException( "The object is not a PDF image." );
    }

    /// <summary>Gets the clipping path that will be used to clip the content of the graphics object.</summary>
    /// <returns>The clipping path.</returns>
    ClippingPath IGraphicsObject.ClippingPath => ClippingPath;
    MarkedContentScope IContentItem.MarkedContentScope => MarkedContentScope;
  }
}
