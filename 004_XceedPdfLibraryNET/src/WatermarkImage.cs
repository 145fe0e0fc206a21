/*
 * Describes the image of a watermark definition: its source, display bounds, original size,
 * opacity, rotation and clipping path. The image comes either from a new ImageSource or from an
 * Image read from an existing document, and GetImageXObject turns whichever one is present into an
 * XObject, trying the ImageSource first. Public setters, ReplaceImage and SetClippingPath mark the
 * owning definition dirty, while SetLoadedBounds changes bounds silently during loading. Equality
 * compares size, bounds, opacity, rotation and clipping path, not the image content.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  public sealed class WatermarkImage : IEquatable<WatermarkImage>
  {
    private readonly WatermarkDefinition m_owner;
    /// <summary>
    /// After construction exactly one of these two holds the image: the ImageSource constructor and
    /// ReplaceImage clear m_loadedImage, and the loading constructor leaves m_imageSource null.
    /// </summary>
    private ImageSource m_imageSource;
    private Image m_loadedImage;
    /// <summary>
    /// Images built from an ImageSource start fully opaque.
    /// </summary>
    private double m_opacity = 1.0;
    private double m_rotationAngle;
    private Rectangle m_bounds;
    private Size m_originalSize;

    /// <summary>
    /// Starts empty; SetClippingPath maps null back to Empty.
    /// </summary>
    internal ClippingPath ClippingPath { get; private set; } = ClippingPath.Empty;

    internal WatermarkImage( WatermarkDefinition owner, ImageSource imageSource )
    {
      // The owner receives the dirty notifications from every setter.
      m_owner = owner ?? throw new ArgumentNullException( nameof(owner) );
      this.SetImage( imageSource );
    }

    internal WatermarkImage( WatermarkDefinition owner, Image image, double opacity, double rotationAngle )
    {
      if( image == null )
        throw new ArgumentNullException( "image" );

      m_owner = owner ?? throw new ArgumentNullException( nameof(owner) );
      m_loadedImage = image;
      m_opacity = opacity;
      m_rotationAngle = MathUtils.NormalizeRotationAngle( rotationAngle );
      m_originalSize = image.Source.OriginalSize;

      // When the source reports no size, the dimensions of the loaded image's bounds are used
      // instead.
      if( m_originalSize == Size.Empty )
      {
        m_originalSize = new Size( image.Bounds.Width, image.Bounds.Height );
      }

      // Bounds start at the origin, sized from the image's page transform rather than from
      // OriginalSize.
      m_bounds = new Rectangle( Point.Origin, GetDisplaySize( image ) );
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

        // Assigning identical bounds leaves the owner clean.
        if( m_bounds == value )
          return;

        m_bounds = value;
        m_owner.SetIsDirty( true );
      }
    }

    public Size OriginalSize
    {
      get { return m_originalSize; }
    }

    public double Opacity
    {
      get
      {
        return m_opacity;
      }

      set
      {
        // Checked before the comparison below, so an invalid value is rejected even when it equals
        // the current one.
        GraphicsState.ValidateAlpha( value );

        if( m_opacity == value )
          return;

        m_opacity = value;
        m_owner.SetIsDirty( true );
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
        // Normalized before comparing, so an angle equal to the current one after normalization
        // does not dirty the owner.
        value = MathUtils.NormalizeRotationAngle( value );

        if( m_rotationAngle == value )
          return;

        m_rotationAngle = value;
        m_owner.SetIsDirty( true );
      }
    }

    public static bool operator ==( WatermarkImage watermark1, WatermarkImage watermark2 )
    {
      // object.Equals treats two nulls as equal and one null as unequal; otherwise it falls
      // through to Equals(WatermarkImage).
      return object.Equals( watermark1, watermark2 );
    }

    public static bool operator !=( WatermarkImage watermark1, WatermarkImage watermark2 )
    {
      return !object.Equals( watermark1, watermark2 );
    }

    public override bool Equals( object obj )
    {
      return this.Equals( obj as WatermarkImage );
    }

    public bool Equals( WatermarkImage other )
    {
      if( other == null )
        return false;

      return this.OriginalSize == other.OriginalSize &&
             this.Bounds == other.Bounds &&
             this.Opacity == other.Opacity &&
             this.RotationAngle == other.RotationAngle &&
             this.ClippingPath == other.ClippingPath;
    }

    public override int GetHashCode()
    {
      // unchecked lets the multiplications wrap instead of throwing; the same five members as
      // Equals are hashed, so equal images hash alike.
      unchecked
      {
        const int HashingBase = 17;
        const int HashingMultiplier = 31;
        int hash = HashingBase;
        hash = (hash * HashingMultiplier) + this.OriginalSize.GetHashCode();
        hash = (hash * HashingMultiplier) + this.Bounds.GetHashCode();
        hash = (hash * HashingMultiplier) + this.Opacity.GetHashCode();
        hash = (hash * HashingMultiplier) + this.RotationAngle.GetHashCode();
        hash = (hash * HashingMultiplier) + this.ClippingPath.GetHashCode();
        return hash;
      }
    }

    public void ReplaceImage( ImageSource imageSource )
    {
      // SetImage resets the bounds to the origin at the new image's size, dropping earlier bounds,
      // while opacity, rotation and clipping are kept.
      this.SetImage( imageSource );
      m_owner.SetIsDirty( true );
    }

    internal static Size GetDisplaySize( Image image )
    {
      var transform = image.PageTransform;
      // Each side is the length of a transformed unit vector; for example ScaleX 0, SkewY 100,
      // SkewX -50 and ScaleY 0 give a 100 by 50 size.
      var width = System.Math.Sqrt((transform.ScaleX * transform.ScaleX) + (transform.SkewY * transform.SkewY));
      var height = System.Math.Sqrt((transform.SkewX * transform.SkewX) + (transform.ScaleY * transform.ScaleY));
      return new Size(width, height);
    }

    internal XObject GetImageXObject( PdfDocument document, IndirectObjectReference objectReference )
    {
      if( m_imageSource != null )
      {
        return ImageImporter.Import( m_imageSource, document, objectReference );
      }

      if( m_loadedImage != null )
      {
        return m_loadedImage.Source.GetXObject( document, objectReference );
      }

      throw new InvalidOperationException( "WatermarkImage does not contain an image." );
    }

    internal void SetLoadedBounds( Rectangle bounds )
    {
      m_bounds = bounds;
    }

    internal WatermarkImage CloneInto( WatermarkDefinition owner )
    {
      WatermarkImage clonedWatermarkImage;
      // The clone reuses the same ImageSource or Image reference, and then has its state
      // overwritten with this instance's values so it does not keep the constructor defaults.
      if( m_imageSource != null )
      {
        clonedWatermarkImage = new WatermarkImage( owner, m_imageSource );
      }
      else if( m_loadedImage != null )
      {
        clonedWatermarkImage = new WatermarkImage( owner, m_loadedImage, m_opacity, m_rotationAngle );
      }
      else
      {
        throw new InvalidOperationException( "WatermarkImage does not contain an image." );
      }

      clonedWatermarkImage.m_bounds = m_bounds;
      clonedWatermarkImage.m_originalSize = m_originalSize;
      clonedWatermarkImage.m_opacity = m_opacity;
      clonedWatermarkImage.m_rotationAngle = m_rotationAngle;
      clonedWatermarkImage.ClippingPath = ClippingPath;

      return clonedWatermarkImage;
    }

    internal void SetClippingPath( ClippingPath clippingPath )
    {
      ClippingPath = clippingPath ?? ClippingPath.Empty;
      m_owner.SetIsDirty( true );
    }

    private void SetImage( ImageSource imageSource )
    {
      // A null source throws before any field changes.
      m_imageSource = imageSource ?? throw new ArgumentNullException( "Watermark ImageSource property must contain an image." );
      m_loadedImage = null;
      m_originalSize = new Size( imageSource.Width, imageSource.Height );
      m_bounds = new Rectangle( Point.Origin, m_originalSize );
    }
  }
}
