/*
 * Wraps a JPEG descriptor as a Bitmap whose size comes from its header and whose format is
 * reported as "jpeg". Accept routes visitors to VisitJpegImageSource, so an importer can choose
 * the JPEG path without type checks.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class JpegImageSource : Bitmap
  {
    internal JpegImageSource( JpegImageDescriptor descriptor )
    {
      if( descriptor == null )
        throw new ArgumentNullException( "descriptor" );

      Descriptor = descriptor;
    }

    public override string Format => "jpeg";

    public override int Height => Descriptor.Header.Height;

    public override int Width => Descriptor.Header.Width;

    internal JpegImageDescriptor Descriptor
    {
      get;
    }

    internal override void Accept( IImageSourceVisitor visitor )
    {
      if( visitor == null )
        throw new ArgumentNullException( "visitor" );

      visitor.VisitJpegImageSource( this );
    }
  }
}
