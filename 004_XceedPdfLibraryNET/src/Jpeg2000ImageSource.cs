/*
 * Wraps a JPEG 2000 descriptor as a Bitmap whose size comes from its header and whose format is
 * reported as "jp2". Accept routes visitors such as ImageImporter to VisitJpeg2000ImageSource, so
 * they can choose the JPEG 2000 path without type checks.
 */
using System;

namespace Xceed.PdfLibrary.NET
{
  internal sealed class Jpeg2000ImageSource : Bitmap
  {
    internal Jpeg2000ImageSource( Jpeg2000ImageDescriptor descriptor )
    {
      if( descriptor == null )
        throw new ArgumentNullException( "descriptor" );

      Descriptor = descriptor;
    }

    public override string Format => "jp2";

    public override int Height => Descriptor.Header.Height;

    public override int Width => Descriptor.Header.Width;

    internal Jpeg2000ImageDescriptor Descriptor
    {
      get;
    }

    internal override void Accept( IImageSourceVisitor visitor )
    {
      if( visitor == null )
        throw new ArgumentNullException( "visitor" );

      visitor.VisitJpeg2000ImageSource( this );
    }
  }
}
