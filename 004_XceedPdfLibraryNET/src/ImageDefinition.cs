/*
 * Wraps an image for placement on pages. It comes either from an ImageSource, imported into an
 * XObject on first use, or from an XObject already loaded from the file. Its opacity and rotation
 * setters validate or normalize the value and mark the definition dirty only on a real change.
 * Loading code restores those values through methods that skip validation and dirtiness. Equality
 * looks only at opacity, rotation and original pixel size, and Write writes the soft mask of a
 * newly imported XObject when one is found.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents the definition of an <see cref="ImageObject">image object</see>.
  /// </summary>
  public sealed class ImageDefinition : IEquatable<ImageDefinition>
  {
    ImageSource m_imageSource;
    XObject m_xObject;

    /// <summary>
    /// A new definition is fully opaque until Opacity is set.
    /// </summary>
    double m_opacity = 1.0;
    double m_rotationAngle;

    bool m_isDirty;

    #region Public methods

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ImageDefinition"/> class with the specified
    /// value for its image source.
    /// </summary>
    /// <param name="imageSource">The image source.</param>
    public ImageDefinition( ImageSource imageSource )
    {
      if( imageSource == null )
        throw new ArgumentNullException( "imageSource" );

      m_imageSource = imageSource;
      // The original size comes from the source's pixel width and height and never changes
      // afterwards.
      this.OriginalSize = new Size( imageSource.Width, imageSource.Height );
    }

    internal ImageDefinition( XObject xObject )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      m_xObject = xObject;
      // The size is read from the loaded image dictionary. IsLoaded marks definitions that came
      // from the file rather than from a new source.
      this.OriginalSize = GetOriginalSize( xObject );
      this.IsLoaded = true;
    }

    /// <summary>
    /// Gets or sets the ImageDefinition's opacity.
    /// </summary>
    /// <returns> The ImageDefinition's opacity.</returns>
    /// <seealso cref="ImageObject.Opacity"/>
    public double Opacity
    {
      get
      {
        return m_opacity;
      }
      set
      {
        // Out-of-range values throw before anything changes. Setting the current value does
        // nothing and leaves the dirty flag alone.
        GraphicsState.ValidateAlpha( value );

        if( m_opacity == value )
          return;

        m_opacity = value;
        SetIsDirty( true );
      }
    }

    /// <summary>
    /// Gets the size, width X height, of the original source image
    /// before any further manipulations.
    /// </summary>
    public Size OriginalSize
    {
      get;
    }

    /// <summary>
    /// Gets or sets the ImageDefinition's rotation angle.
    /// </summary>
    /// <returns> The ImageDefinition's rotation angle.</returns>
    /// <seealso cref="ImageObject.RotationAngle"/>
    public double RotationAngle
    {
      get
      {
        return m_rotationAngle;
      }
      set
      {
        // Normalizing first means an angle that normalizes to the stored value counts as unchanged
        // and does not mark the definition dirty.
        value = MathUtils.NormalizeRotationAngle( value );

        if( m_rotationAngle == value )
          return;

        m_rotationAngle = value;
        SetIsDirty( true );
      }
    }

    #region Operators

    /// <summary>
    /// Check whether the two image definitions are equal.
    /// </summary>
    /// <param name="imageDefinition1">Image definition one to compare.</param>
    /// <param name="imageDefinition2">Image definition two to compare.</param>
    /// <returns>Returns a true if the image definitions are equal, a false otherwise.</returns>
    public static bool operator ==( 
        ImageDefinition imageDefinition1, 
        ImageDefinition imageDefinition2 )
    {
      return Equals( imageDefinition1, imageDefinition2 );
    }

    /// <summary>
    /// Check whether the two image definitions are not equal.
    /// </summary>
    /// <param name="imageDefinition1">Image definition one to compare.</param>
    /// <param name="imageDefinition2">Image definition two to compare.</param>
    /// <returns>Returns a true if the image definitions are not equal, a false otherwise.</returns>
    public static bool operator !=( 
        ImageDefinition imageDefinition1, 
        ImageDefinition imageDefinition2 )
    {
      return !( imageDefinition1 == imageDefinition2 );
    }

    /// <summary>
    /// Check whether the two image definitions are equal.
    /// </summary>
    /// <param name="imageDefinition1">Image definition one to compare.</param>
    /// <param name="imageDefinition2">Image definition two to compare.</param>
    /// <returns>Returns a true if the image definitions are equal, a false otherwise.</returns>
    public static bool Equals( ImageDefinition imageDefinition1, ImageDefinition imageDefinition2 )
    {
      // The object casts force a reference check instead of calling the overloaded ==, which would
      // lead back here.
      if( (object)imageDefinition1 == (object)imageDefinition2 )
        return true;

      // If any are null, they are not equal
      if( (object)imageDefinition1 == null || (object)imageDefinition2 == null )
        return false;

      return imageDefinition1.Equals( imageDefinition2 );
    }

    /// <summary>
    /// Check whether the image definition is equal to the specified object.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns>Returns a true if the image definition is equal to the specified object, a false otherwise.</returns>
    public override bool Equals( object obj )
    {
      // A null or non-ImageDefinition object becomes null through the as cast, and the typed
      // Equals returns false for it.
      return this.Equals( obj as ImageDefinition );
    }
    #endregion

    /// <summary>
    /// Check whether the supplied image definition is equal to this object.
    /// </summary>
    /// <param name="other">Image definition to compare.</param>
    /// <returns>Returns a true if the image definitions are equal, a false otherwise.</returns>
    public bool Equals( ImageDefinition other )
    {
      if( (object)other == null )
        return false;

      // The image source and XObject are not compared. Two different 100 by 50 images, both at
      // opacity 1 and angle 0, are therefore equal.
      return ( Opacity == other.Opacity &&
        OriginalSize == other.OriginalSize &&
        RotationAngle == other.RotationAngle );
    }

    /// <summary>
    /// Retrieve the hashcode of the image definition.
    /// </summary>
    /// <returns>Returns the hashcode of the image definition.</returns>
    public override int GetHashCode()
    {
      // Hashes the same three values that Equals compares, so equal definitions share a hash.
      int hash = unchecked( 17 * 31 );
      hash = ( hash * 31 ) + Opacity.GetHashCode();
      hash = ( hash * 31 ) + RotationAngle.GetHashCode();
      hash = ( hash * 31 ) + OriginalSize.GetHashCode();

      return hash;
    }
    #endregion

    internal XObject XObject
    {
      get
      {
        return m_xObject;
      }
    }

    internal bool IsLoaded
    {
      get;
    }

    internal XObject GetXObject( PdfDocument document, IndirectObjectReference context )
    {
      // The import happens once. Later calls, even with another document or context, return the
      // cached XObject.
      if( m_xObject != null )
        return m_xObject;

      m_xObject = ImageImporter.Import( m_imageSource, document, context );

      return m_xObject;
    }

    internal bool IsDirty()
    {
      return m_isDirty;
    }

    internal void SetIsDirty(
      bool isDirty )
    {
      m_isDirty = isDirty;
    }

    internal void SetLoadedOpacity(
      double opacity )
    {
      // Loading code sets the stored opacity directly, skipping validation and leaving the
      // definition clean.
      m_opacity = opacity;
    }

    internal void SetLoadedRotationAngle(
      double rotationAngle )
    {
      // Normalized the same way as in the RotationAngle setter, so setting the same angle later is
      // recognized as unchanged.
      m_rotationAngle = MathUtils.NormalizeRotationAngle( rotationAngle );
    }

    internal IEnumerable<ObjectToken> Write( 
      Stream stream,
      Page page, 
      SaveOptions saveOptions )
    {
      var objectTokens = new List<ObjectToken>();

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( page == null )
        throw new ArgumentNullException( "page" );

      // Imports the image on its first save, using the page's document and reference as context.
      var xObject = GetXObject( page.Document, page.ObjectReference );

      // Only an XObject that is new to the document, in a save that is not a full rewrite, goes on
      // past these checks. In every other case nothing is written here and an empty list is
      // returned.
      if( !saveOptions.FullRewrite() && !page.Document.IsNewObject( xObject.ObjectReference ) )
        return objectTokens;

      if( saveOptions.FullRewrite() )
        return objectTokens;

      page.AddXObject();

      // If the stream dictionary parses as an image dictionary with an SMask reference, the
      // matching XObject is looked up by reference among this page's XObjects and written. A mask
      // not found there is skipped.
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out var imageDict ) )
      {
        var sMask = imageDict.SMask;
        var sMaskSObj = sMask != null ?
                         page.Document.ResourceRepository.GetXObjectsForPage( page.ObjectReference )
                                      .Where( item => item.ObjectReference == sMask )
                                      .FirstOrDefault() :
                         null;

        if( sMaskSObj != null )
          objectTokens.Add( WriterHelper.WriteObjectToken( stream, sMaskSObj.ObjectReference, sMaskSObj.StreamToken, saveOptions.WriteContext ) );
      }

      return objectTokens;
    }

    static private Size GetOriginalSize( XObject xObject )
    {
      if( xObject == null )
        throw new ArgumentNullException( "xObject" );

      // Missing Width or Height entries become 0, and a dictionary that does not parse as an image
      // dictionary yields Size.Empty.
      if( ImageObjectDictionary.TryCreate( xObject.StreamToken.StreamDictionary, out var imageDict ) )
        return new Size( imageDict.Width ?? 0, imageDict.Height ?? 0 );

      return Size.Empty;
    }
  }
}
