/*
 * Turns an ImageSource into a new image XObject of a PDF document and registers it as a resource
 * of the given context object. Import creates a one-use visitor, and the source's Accept calls
 * back into the matching Visit method, which sets ImageObject. JPEG and JPEG 2000 bytes are
 * embedded unchanged with DCTDecode or JPXDecode filters. PNG pixels are split into an RGB stream
 * plus, when alpha is used, a separate grayscale soft mask, both Flate encoded. Each object gets a
 * new indirect reference and a mapping name from the document's ResourceRepository before being
 * added as a resource.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class ImageImporter : IImageSourceVisitor
  {
    private ImageImporter( PdfDocument document, IndirectObjectReference context )
    {
      Document = document;
      Context = context;
    }

    private PdfDocument Document
    {
      get;
    }

    private IndirectObjectReference Context
    {
      get;
    }

    /// <summary>
    /// Set once by the Visit method the source dispatches to, and read by Import after Accept
    /// returns.
    /// </summary>
    private XObject ImageObject
    {
      get;
      set;
    }

    internal static XObject Import( ImageSource imageSource, PdfDocument document, IndirectObjectReference context )
    {
      if( imageSource == null )
        throw new ArgumentNullException( "imageSource" );

      if( document == null )
        throw new ArgumentNullException( "document" );

      if( context == null )
        throw new ArgumentNullException( "context" );

      var importer = new ImageImporter( document, context );
      imageSource.Accept( importer );

      // A null here means the source never called any Visit method, so no object was built.
      return importer.ImageObject ?? throw new InvalidOperationException();
    }

    /// <summary>
    /// Maps each JPEG color type to a device color space; any other value throws
    /// NotSupportedException.
    /// </summary>
    private static NameToken GetColorSpace( JpegColorType colorType )
    {
      switch( colorType )
      {
        case JpegColorType.CMYK:
          return NameToken.DeviceCMYK;
        case JpegColorType.Gray:
          return NameToken.DeviceGray;
        case JpegColorType.RGB:
          return NameToken.DeviceRGB;
      }
      throw new NotSupportedException();
    }

    /// <summary>
    /// YCbCr is declared as DeviceRGB. Unknown returns null so that the caller leaves /ColorSpace
    /// out, and any other value throws.
    /// </summary>
    private static NameToken GetColorSpace( Jpeg2000ColorType colorType )
    {
      switch( colorType )
      {
        case Jpeg2000ColorType.CMYK:
          return NameToken.DeviceCMYK;
        case Jpeg2000ColorType.Gray:
          return NameToken.DeviceGray;
        case Jpeg2000ColorType.RGB:
          return NameToken.DeviceRGB;
        case Jpeg2000ColorType.YCbCr:
          return NameToken.DeviceRGB;
        case Jpeg2000ColorType.Unknown:
          return null;
      }
      throw new NotSupportedException();
    }

    private void ImportJpegImage( JpegImageSource imageSource )
    {
      var header = imageSource.Descriptor.Header;
      var data = imageSource.Descriptor.Data;

      var colorSpace = GetColorSpace( header.ColorType );
      // The compressed JPEG bytes are stored as they are, so Length is simply their byte count and
      // DCTDecode tells readers how to decode them.
      var dictionary = ImageObjectDictionary.Create()
        .SetWidth( header.Width )
        .SetHeight( header.Height )
        .SetBitsPerComponent( header.BitDepth )
        .SetColorSpace( colorSpace.Data )
        .SetFilter( NameToken.DCTDecode.Data )
        .SetLength( data.Length );

      PdfDocument document = Document;
      ResourceRepository resourceRepository = document.ResourceRepository;
      var streamToken = new StreamToken( dictionary.Entries, data );
      var objRef = document.GetNewIndirectObjectReference();
      var xObject = new XObject( document, streamToken, objRef );
      // The mapping name must be obtained first, because AddXObjectResource registers the object
      // under that name in the context's resources.
      resourceRepository.GetXObjectPdfMappingName( Context, xObject, out string mappingName );
      resourceRepository.AddXObjectResource( mappingName, Context, xObject, document );
      ImageObject = xObject;
    }

    private void ImportJpeg2000Image( Jpeg2000ImageSource imageSource )
    {
      var header = imageSource.Descriptor.Header;
      var data = imageSource.Descriptor.Data;

      var colorSpace = GetColorSpace( header.ColorType );
      var dictionary = ImageObjectDictionary.Create()
        .SetWidth( header.Width )
        .SetHeight( header.Height )
        .SetFilter( NameToken.JPXDecode.Data )
        .SetLength( data.Length );

      // A bit depth of 0 or a null color space leaves the entry out of the dictionary instead of
      // writing an invalid value.
      if( header.BitDepth > 0 )
        dictionary.SetBitsPerComponent( header.BitDepth );

      if( colorSpace != null )
        dictionary.SetColorSpace( colorSpace.Data );

      PdfDocument document = Document;
      ResourceRepository resourceRepository = document.ResourceRepository;
      var streamToken = new StreamToken( dictionary.Entries, data );
      var objRef = document.GetNewIndirectObjectReference();
      var xObject = new XObject( document, streamToken, objRef );
      resourceRepository.GetXObjectPdfMappingName( Context, xObject, out string mappingName );
      resourceRepository.AddXObjectResource( mappingName, Context, xObject, document );
      ImageObject = xObject;
    }

    private void ImportPngImage( PngImageSource imageSource )
    {
      var descriptor = imageSource.Descriptor;

      var imageWidth = descriptor.Header.Width;
      var imageHeight = descriptor.Header.Height;
      // Worked example: a 4×3 image has 12 pixels, which gives 36 RGB bytes and, with alpha, 12
      // mask bytes.
      var pixelCount = imageWidth * imageHeight;

      var imageData = new byte[ pixelCount * 3 ];
      var alphaData = descriptor.IsUsingAlphaChannel ? new byte[ pixelCount ] : null;

      int imageDataSequence = 0, alphaSequence = 0;
      var data = descriptor.Data;

      // The pixel list must hold at least width × height colors, or the import fails before
      // anything is copied.
      if( pixelCount > data.Count )
        throw new InvalidOperationException();

      for( int y = 0; y < imageHeight; y++ )
      {
        // Pixels are read row by row. For example, with width 4, pixel (x 1, y 2) is at index
        // 2×4+1 = 9.
        int row = y * imageWidth;

        for( int x = 0; x < imageWidth; x++ )
        {
          var color = data[ row + x ];

          // Alpha is left out of the colour stream, which holds interleaved R, G, B bytes; alpha
          // goes to its own array.
          imageData[ imageDataSequence++ ] = color.R;
          imageData[ imageDataSequence++ ] = color.G;
          imageData[ imageDataSequence++ ] = color.B;

          if( alphaData != null )
            alphaData[ alphaSequence++ ] = color.A;
        }
      }

      PdfDocument document = Document;
      ResourceRepository resourceRepository = document.ResourceRepository;
      XObject alphaChannelObject = null;

      // The mask is built first because the RGB dictionary needs the mask's object reference for
      // its SMask entry.
      if( alphaData != null )
      {
        var dictionary = ImageObjectDictionary.Create()
          .SetWidth( imageWidth )
          .SetHeight( imageHeight )
          .SetBitsPerComponent( 8 )
          .SetColorSpace( NameToken.DeviceGray.Data )
          .SetDecode( new double[] { 0, 1 } )
          .SetFilter( NameToken.FlateDecode.Data );

        // Unlike the JPEG paths, which hand already compressed bytes to the StreamToken
        // constructor, raw pixel bytes go through StreamToken.Encode.
        var streamToken = StreamToken.Encode( dictionary.Entries, alphaData );
        var objRef = document.GetNewIndirectObjectReference();
        alphaChannelObject = new XObject( document, streamToken, objRef );
        resourceRepository.GetXObjectPdfMappingName( Context, alphaChannelObject, out string mappingName );
        resourceRepository.AddXObjectResource( mappingName, Context, alphaChannelObject, document );
      }

      {
        var dictionary = ImageObjectDictionary.Create()
          .SetWidth( imageWidth )
          .SetHeight( imageHeight )
          .SetBitsPerComponent( 8 )
          .SetColorSpace( NameToken.DeviceRGB.Data )
          .SetFilter( NameToken.FlateDecode.Data )
          .SetSMask( alphaChannelObject?.ObjectReference );

        var streamToken = StreamToken.Encode( dictionary.Entries, imageData );
        var objRef = document.GetNewIndirectObjectReference();
        var xObject = new XObject( document, streamToken, objRef );
        resourceRepository.GetXObjectPdfMappingName( Context, xObject, out string mappingName );
        resourceRepository.AddXObjectResource( mappingName, Context, xObject, document );
        ImageObject = xObject;
      }
    }

    /// <summary>
    /// Each Visit entry point checks for null and then runs the matching import for that format.
    /// </summary>
    void IImageSourceVisitor.VisitJpegImageSource( JpegImageSource imageSource )
    {
      if( imageSource == null )
        throw new ArgumentNullException( "imageSource" );

      ImportJpegImage( imageSource );
    }

    void IImageSourceVisitor.VisitJpeg2000ImageSource( Jpeg2000ImageSource imageSource )
    {
      if( imageSource == null )
        throw new ArgumentNullException( "imageSource" );

      ImportJpeg2000Image( imageSource );
    }

    void IImageSourceVisitor.VisitPngImageSource( PngImageSource imageSource )
    {
      if( imageSource == null )
        throw new ArgumentNullException( "imageSource" );

      ImportPngImage( imageSource );
    }
  }
}
