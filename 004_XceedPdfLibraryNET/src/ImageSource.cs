/*
 * Turns image bytes from a file or stream into an ImageSource by trying the PNG, JPEG and JPEG
 * 2000 extractors in that order. Detection needs to rewind, so a stream that cannot seek is first
 * copied into memory. Each attempt restores the stream position it started from. Subclasses expose
 * the format, the pixel size and a visitor entry point.
 */
using System;
using System.IO;

namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents the mutable source of an <see cref="ImageDefinition"/>.
  /// </summary>
  public abstract class ImageSource
  {
    /// <summary>
    /// Gets the constant string representing the native format type of an
    /// image source.
    /// </summary>
    /// <value>The constant string representing the image format.</value>
    public abstract string Format { get; }

    /// <summary>
    /// Gets the height of the image source.
    /// </summary>
    /// <value>The height of the image source in pixels.</value>
    public abstract int Height { get; }

    /// <summary>
    /// Gets the width of the image source.
    /// </summary>
    /// <value>The width of the image source in pixels.</value>
    public abstract int Width { get; }

    internal abstract void Accept(IImageSourceVisitor visitor);

    /// <summary>
    /// Private protected limits subclassing to derived classes inside this assembly.
    /// </summary>
    private
    protected ImageSource()
    {
    }

    /// <summary>
    /// Creates from the specified file an image source that can the built
    /// <see cref="ImageDefinition">image definition</see> which can be drawn
    /// to a <see cref="PdfDocument"/> as an <see cref="ImageObject"/>.
    /// </summary>
    /// <param name="path">
    /// The path string of the image file to read on disk.
    /// </param>
    /// <returns>
    /// The image source with which to create an <see cref="ImageDefinition"/>.
    /// </returns>
    public static ImageSource FromPath(string path)
    {
      // The file is opened read-only and closed as soon as FromStream returns.
      using (var fileStream = System.IO.File.OpenRead(path))
        return FromStream(fileStream);
    }

    /// <summary>
    /// Creates from the specified read-only stream an
    /// <see cref="ImageSource"> image source</see> with which to create an
    /// <see cref="ImageDefinition"/>. The contained stream data will be
    /// read into memory.
    /// </summary>
    /// <param name="stream">Stream.</param>
    /// <returns>
    /// The image source with which to create an
    /// <see cref="ImageDefinition"/>.
    /// </returns>
    public static ImageSource FromStream(Stream stream)
    {
      if (stream == null)
        throw new ArgumentNullException("stream");

      if (!stream.CanRead)
        throw new ArgumentException("The stream is not readable.", "stream");

      // A non-seekable stream is copied into a MemoryStream, which is disposed after detection. A
      // seekable stream is used as is and left open for the caller.
      using (var cachingStreamIfNotSeekable = stream.CanSeek ? null : CopyStream(stream))
        return FromSeekableStream(cachingStreamIfNotSeekable ?? stream);
    }

    static private ImageSource FromSeekableStream(Stream stream)
    {
      ImageSource imageSource;

      // Order matters because the first extractor that accepts the data wins: PNG is tried before
      // JPEG, and JPEG before JPEG 2000.
      if (TryCreateImageSource(CreatePngImage, stream, out imageSource))
        return imageSource;

      if (TryCreateImageSource(CreateJpegImage, stream, out imageSource))
        return imageSource;

      if (TryCreateImageSource(CreateJpeg2000Image, stream, out imageSource))
        return imageSource;

      // Reached when none of the three extractors recognizes the data.
      throw new NotSupportedException("Unhandle image file format.");
    }

    static private MemoryStream CopyStream(Stream stream)
    {
      if (!stream.CanRead)
        throw new ArgumentException("The stream is not readable.", "stream");

      // Obs.: The use of a MemoryStream implies that all the data of the
      // underlying stream is read into memory, so do not use it with streams that
      // cannot fit in memory.
      var memoryStream = new MemoryStream();
      // Reads from the stream's current position to its end, then rewinds the copy to 0 so
      // detection starts at its first byte.
      stream.CopyTo(memoryStream);
      memoryStream.Position = 0;
      return memoryStream;
    }

    static private bool TryCreateImageSource(
      Func<Stream, ImageSource> imageCreator,
      Stream stream,
      out ImageSource image)
    {
      // The position is restored even on success, so the next attempt, or the caller, sees the
      // stream where it started.
      var originalPosition = stream.Position;
      image = imageCreator(stream);
      stream.Seek(originalPosition, SeekOrigin.Begin);
      return (image != null);
    }

    static
    private ImageSource CreatePngImage(Stream stream)
    {
      PngImageSource imageSource;
      // A false result from TryExtract becomes null, which TryCreateImageSource reads as "not this
      // format".
      if (PngExtractor.TryExtract(stream, out imageSource))
        return imageSource;

      return null;
    }

    static
    private ImageSource CreateJpegImage(Stream stream)
    {
      JpegImageSource imageSource;
      if (JpegExtractor.TryExtract(stream, out imageSource))
        return imageSource;

      return null;
    }

    static
    private ImageSource CreateJpeg2000Image(Stream stream)
    {
      Jpeg2000ImageSource imageSource;
      if (Jpeg2000Extractor.TryExtract(stream, out imageSource))
        return imageSource;

      return null;
    }
  }
}
